/*
 * Popup for one buff: Init fills the icon, name, description and remaining turns, then Show scales
 * it in from 80% over 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class BuffDetail : MonoBehaviour
	{
		[SerializeField] RawImage icon;
		[SerializeField] Text buffName;
		[SerializeField] Text buffDescription;
		[SerializeField] Text validUntil;

		public void Init(Texture iconTex, string buffName, string buffDesc, int validUntil)
		{
			icon.texture = iconTex;
			this.buffName.text = buffName;
			buffDescription.text = buffDesc;
			// Example: validUntil 2 shows "残り2ターン".
			this.validUntil.text = "残り" + validUntil + "ターン";
			Show();
		}
		public void Show()
		{
			iTween.ScaleFrom(gameObject, new Vector3(0.8f, 0.8f, 1f), 0.2f);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
