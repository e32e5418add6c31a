/*
 * Lets a ScrollRect sit inside another scrollable parent and pass along drags it cannot scroll.
 * OnBeginDrag chooses the direction once per drag and stores it in routeToParent. OnDrag and
 * OnEndDrag then send events either to parent handlers through FindInterface or to the base
 * ScrollRect. OnEndDrag clears the flag again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Shared
{
  public class NestedScrollRect : ScrollRect
  {
    /// <summary>
    /// Set only in OnBeginDrag and read by OnDrag and OnEndDrag, so one drag is never split between
    /// this view and its parent.
    /// </summary>
    private bool routeToParent;

    public NestedScrollRect() : base()
    {
    }

    public override void OnInitializePotentialDrag(PointerEventData e)
    {
      // Parents get the potential-drag event too, and so does this view, because at this point it
      // is not yet known which of them will take the drag.
      FindInterface.DoParentEventSystemHandler<IInitializePotentialDragHandler>(
        transform,
        delegate(IInitializePotentialDragHandler p)
      {
        p.OnInitializePotentialDrag(e);
      }
      );
      base.OnInitializePotentialDrag(e);
    }

    public override void OnDrag(PointerEventData e)
    {
      if (routeToParent)
      {
        FindInterface.DoParentEventSystemHandler<IDragHandler>(
          transform,
          delegate(IDragHandler p)
        {
          p.OnDrag(e);
        }
        );
      }
      else
      {
        base.OnDrag(e);
      }
    }

    public override void OnBeginDrag(PointerEventData e)
    {
      // The first drag delta picks the route; for example delta (12, 3) on a vertical-only view
      // has xDelta > yDelta with horizontal off, so the drag goes to the parent.
      float xDelta = Math.Abs(e.delta.x);
      float yDelta = Math.Abs(e.delta.y);

      if (!horizontal && xDelta > yDelta)
      {
        routeToParent = true;
      }
      else if (!vertical && xDelta < yDelta)
      {
        routeToParent = true;
      }
      else
      {
        // Equal deltas, or motion along an axis this view scrolls, keep the drag here.
        routeToParent = false;
      }

      if (routeToParent)
      {
        FindInterface.DoParentEventSystemHandler<IBeginDragHandler>(
          transform,
          delegate(IBeginDragHandler p)
        {
          p.OnBeginDrag(e);
        }
        );
      }
      else
      {
        base.OnBeginDrag(e);
      }
    }

    public override void OnEndDrag(PointerEventData e)
    {
      if (routeToParent)
      {
        FindInterface.DoParentEventSystemHandler<IEndDragHandler>(
          transform,
          delegate(IEndDragHandler p)
        {
          p.OnEndDrag(e);
        }
        );
      }
      else
      {
        base.OnEndDrag(e);
      }
      // Reset after every drag so a stale route cannot carry into the next drag.
      routeToParent = false;
    }
  }
}
