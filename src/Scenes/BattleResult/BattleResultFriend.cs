/*
 * Shows a fellow player's result panel: name, rank, title icon, leader unit card with rarity
 * stars, comment, power figures and a friend request button. Set fills everything from one
 * BattleResultFriendVO and reads sprites from the passed SceneAssets and the parent
 * UnitIconAssets. The button sends a request through App.proxy.friend, and the reply either swaps
 * the button label or restores the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core.VO;
using Scenes.Unit;
using Core;

namespace Scenes.BattleResult
{
	public class BattleResultFriend : MonoBehaviour
	{
		[SerializeField] private Image title;
		[SerializeField] private Text playerName;
		[SerializeField] private Number rank;
		[SerializeField] private Image friendIcon;
		//フレンド申請ボタン
		[SerializeField] private Button button;
		[SerializeField] private Image buttonLabel;
		[SerializeField] private Image completeButtonLabel;

		//リーダーユニット
		[SerializeField] private Image frame;
		[SerializeField] private Image face;
		[SerializeField] private Image bg;
		[SerializeField] private Number level;
		[SerializeField] private Image weaponAttr;
		[SerializeField] private List<Image> rarities;
		[SerializeField] private List<Image> emptyRarities;
		[SerializeField] private List<Image> glows;
		//ゲストコメント
		[SerializeField] private Text comment;
		////ユニット詳細情報
		[SerializeField] private Number power;
		[SerializeField] private Number hp;
		[SerializeField] private Number attack;

		public void Set(BattleResultFriendVO vo, SceneAssets assets)
		{
			// たたカードのセット
			friendIcon.SetActive (vo.friend_flg);
			button.SetActive (!vo.friend_flg);

			button.SetListener (() => {
				SendApplication(vo.id);
			});

			playerName.text = vo.name;
			rank.SetNum (vo.rank);

			title.sprite = assets.Find<Sprite> (vo.title.icon_path);

			var unit = vo.unit;
			var unitAssets = this.GetComponentInParent<UnitIconAssets> ();

			face.sprite = assets.Find<Sprite> (unit.face_icon_path);
			weaponAttr.sprite = unitAssets.GetWeaponAttrIcon (unit.attribute_type, unit.weapon_type);

			level.SetNum (unit.level);
			frame.sprite = unitAssets.GetFrame (unit.rarity_type);
			bg.sprite = unitAssets.GetBg (unit.rarity_type);

			//星をセット
			for(var i = 0; i < rarities.Count; i++)
			{
				emptyRarities [i].SetActive (false);
				glows [i].SetActive (false);

				// Star i is shown while i is below the rarity value. A rarity value of 3 with 5
				// slots shows stars 0 to 2 and hides 3 and 4. Empty-star and glow images are
				// hidden for every slot, so those lists need at least as many entries as rarities.
				if((int)unit.rarity_type > i)
				{
					rarities [i].SetActive (true);
				}
				else
				{
					rarities [i].SetActive (false);
				}
			}

			comment.text = vo.comment;
			power.SetNum (vo.powers.deck_power);
			hp.SetNum (vo.powers.hp);
			attack.SetNum (vo.powers.power);
		}

		// フレンド申請
		private void SendApplication(int player_id) {
			// The button is disabled while the request is pending. It is re-enabled only on error;
			// on success it stays disabled and shows the completed label.
			button.interactable = false;
			App.proxy.friend.AddApplication(player_id).Done (resVO => {
				App.layer.modal.ShowSuccessMessage ("申請しました。");

				buttonLabel.SetActive(false);
				completeButtonLabel.SetActive(true);

			}).Catch (ex => {
				button.interactable = true;

				BaseScene.ShowError (ex);
			});
		}
	}
}
