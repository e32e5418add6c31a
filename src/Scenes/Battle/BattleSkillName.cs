/*
 * Shows a skill name label, either with the acting ally's face card or as text alone, and Show and
 * Hide toggle the whole object.
 */
using Core.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class BattleSkillName : MonoBehaviour
	{
		[SerializeField]
		private GameObject card;

		[SerializeField]
		private Image face;

		[SerializeField]
		private Image frame;

		[SerializeField]
		private Text skillName;

		/// <summary>
		/// The face sprite is looked up in the scene assets by the unit's face_icon_path, and the
		/// card is made visible.
		/// </summary>
		public void SetData(AllyUnit unit, string skillName, SceneAssets sceneAssets, IconAssets iconAssets)
		{
			face.sprite = sceneAssets.Find<Sprite>(unit.face_icon_path);
			this.skillName.text = skillName;
			card.SetActive(true);
		}

		/// <summary>
		/// The text-only form hides the card, so no face is shown from an earlier call.
		/// </summary>
		public void SetData(string str)
		{
			skillName.text = str;
			card.SetActive(false);
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}
	}
}
