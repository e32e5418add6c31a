/*
 * Forwards Unity select and deselect events on its object to AppEventHandler, with its cursor
 * type, its diameter and the transform the cursor should frame; Start sets that transform to the
 * object's own.
 */
using Core;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	public class SelectCursorHandler : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField]
		private SelectCursorType cursorType;

		private Transform cursorTransform;

		/// <summary>
		/// Stays 0 unless SetDiameter is called, and at 0 FixCircle sizes the cursor the same way
		/// Circle does.
		/// </summary>
		private int diameter;

		private void Start()
		{
			cursorTransform = transform;
		}

		public void SetCursorType(SelectCursorType t)
		{
			cursorType = t;
		}

		public void SetCursorTransform(Transform t)
		{
			cursorTransform = t;
		}

		public void SetDiameter(int d)
		{
			diameter = d;
		}

		public void OnSelect(BaseEventData eventData)
		{
			AppEventHandler.OnSelect(cursorType, eventData, (transform as Transform), cursorTransform, diameter);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			AppEventHandler.OnDeselect(cursorType, eventData, (transform as Transform));
		}
	}
}
