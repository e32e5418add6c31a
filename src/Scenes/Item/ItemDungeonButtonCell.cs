/*
 * Fills one dungeon row: it resets the texts and AP number, binds the button to the row's click
 * callback, and sets the dungeon name, stamina cost and enemy attribute icon. Then it enables the
 * button or shows a locked reason. The unavailable flag is checked before the player's current
 * stamina, so a locked dungeon shows its lock text even when stamina is also short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Shared;

namespace Scenes.Item
{
    public class ItemDungeonButtonCell : TableViewCell<ItemDungeonInfo>
    {
        [SerializeField] Number soloAp;
        [SerializeField] Image soloAttrType;
        [SerializeField] Text dungeonName;
        [SerializeField] Button button;
        [SerializeField] Text lockedText;
        [SerializeField] List<Sprite> attrIcons;

        public override void UpdateContent(ItemDungeonInfo info)
        {
            // リセット
            ResetDungeonInfo();

            button.SetListener(() => info.onClickCell(info.vo));

            //ダンジョン通常単
            SetSoloNormalDungeonCell(info, attrIcons);

            if (!info.vo.available_flg)
            {
                // 挑戦出来なかったら使用不可表示
                button.SetInteractable(false);
                lockedText.text = "現在挑戦することが出来ません";
                lockedText.SetActive(true);
            }
            else if (Core.App.core.player.stamina.stamina < info.vo.stamina)
            {
                // AP不足を表示
                button.SetInteractable(false);
                lockedText.text = "APが不足しています";
                lockedText.SetActive(true);
            }
            else
            {
                // 挑戦できたらボタンをActive状態
                button.SetInteractable(true);
                lockedText.SetActive(false);
            }
        }

        void ResetDungeonInfo()
        {
            dungeonName.text = string.Empty;
            lockedText.text = string.Empty;
            soloAp.Reset();
        }

        void SetSoloNormalDungeonCell(ItemDungeonInfo info, List<Sprite> attrIcons)
        {
            dungeonName.text = info.vo.name;
            soloAp.SetNum(info.vo.stamina);
            // attrIcons is indexed by the enemy attribute's integer value, so its order must
            // follow that enum.
            soloAttrType.sprite = attrIcons[(int)info.vo.enemy_attribute_type];
        }
    }
}

public class NewBehaviourScript : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
