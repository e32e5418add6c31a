/*
 * Finds the shared UI layers by GameObject name under App.Instance the first time each is
 * requested. Each result is cached in a static field, so every AppLayer instance shares one
 * reference per layer. The header and menu layers also get Init once, right after they are first
 * found.
 */
using Core;
using UnityEngine;

namespace Core
{
  public class AppLayer : BaseScript
  {
    public Camera foregroundCamera;

    /// <summary>
    /// Static, so one cached lookup is shared by all instances and persists for the lifetime of the
    /// app domain.
    /// </summary>
    private static BackgroundLayer _back;
    public BackgroundLayer background
    {
      get
      {
        // The lookup depends on the scene object being named "BackgroundCanvas"; renaming it
        // breaks this property.
        return _back ?? (_back = App.Instance.FindDeep<BackgroundLayer>("BackgroundCanvas"));
      }
    }

    private static GlobalHeaderLayer _header;
    public GlobalHeaderLayer header
    {
      get
      {
        // An explicit null check is used instead of ?? so that Init runs once, immediately after
        // the first successful lookup.
        if (_header == null)
        {
          _header = App.Instance.FindDeep<GlobalHeaderLayer>("GlobalHeader");
          _header.Init();
        }
        return _header;
      }
    }

    private static GlobalMenuLayer _menu;
    public GlobalMenuLayer menu
    {
      get
      {
        if (_menu == null)
        {
          _menu = App.Instance.FindDeep<GlobalMenuLayer>("GlobalMenu");
          _menu.Init();
        }
        return _menu;
      }
    }

    private static ModalLayer _modal;
    public ModalLayer modal
    {
      get
      {
        return _modal ?? (_modal = App.Instance.FindDeep<ModalLayer>("Modal"));
      }
    }

    private static TutorialView _tutorial;
    public TutorialView tutorial
    {
      get
      {
        return _tutorial ?? (_tutorial = App.Instance.FindDeep<TutorialView>("TutorialView"));
      }
    }


    private static OutSideAreaView _outSideView;
    public OutSideAreaView outSideArea
    {
      get
      {
        return _outSideView ?? (_outSideView = App.Instance.FindDeep<OutSideAreaView>("OutSideArea"));
      }
    }
  }
}
