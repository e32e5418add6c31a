/*
 * A UI image that shows the garden background and, while movable is true, turns drags on it into
 * camera movement.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Garden
{
	public class GardenBackground : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private GardenCamera gardenCamera;

		public bool movable { get; set; }

		public void SetSprite(Sprite sprite, Action callback = null)
		{
			var image = GetComponent<Image>();
			image.sprite = sprite;
			// White tint so the sprite shows in its own colors. The callback runs right after the
			// sprite is set.
			image.color = Color.white;
			if(callback != null)
			{
				callback();
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
		}

		public void OnDrag(PointerEventData eventData)
		{
			// The pointer delta is forwarded as is, and drags are ignored while movable is false.
			if(movable)
			{
				gardenCamera.MoveCamera(eventData.delta);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
