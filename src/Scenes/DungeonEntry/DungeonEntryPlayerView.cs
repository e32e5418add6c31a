/*
 * Shows one player slot in the entry room, filled from either of two player types, or a "wanted"
 * placeholder when the slot is empty.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.DungeonEntry
{
    public class DungeonEntryPlayerView : BaseScript
    {
        // status
        [SerializeField] Image titleIcon;

        // new room
        [SerializeField] GameObject wanted;

        // entry
        [SerializeField] Shared.Number rank;
        [SerializeField] Text playerName;

        public void Init(DungeonEntryPlayer player, SceneAssets assets)
        {
            // A null player or an id of 0 marks an empty slot and shows the placeholder.
            if (player == null || player.id == 0)
            {
                Reset();
            }
            else
            {
                Show(player, assets);
            }
        }

        /// <summary>
        /// The same empty-slot rule as the other overload, applied to PlayerVO.
        /// </summary>
        public void Init(PlayerVO player, SceneAssets assets)
        {
            if (player == null || player.id == 0)
            {
                Reset();
            }
            else
            {
                Show(player, assets);
            }
        }

        public void Show(DungeonEntryPlayer player, SceneAssets assets)
        {
            wanted.SetActive(false);

            titleIcon.SetActive(true);
            // The title icon sprite has to be in the scene assets already. The scene loads it
            // before calling Init.
            titleIcon.sprite = assets.Find<Sprite>(player.title.icon_path);

            rank.SetNum(player.rank, uint.MaxValue);
            playerName.text = player.name;
        }

        public void Show(PlayerVO player, SceneAssets assets)
        {
            wanted.SetActive(false);

            titleIcon.SetActive(true);
            titleIcon.sprite = assets.Find<Sprite>(player.title.icon_path);

            // Here the rank is read from the nested rank object, unlike the DungeonEntryPlayer
            // overload.
            rank.SetNum(player.rank.rank, uint.MaxValue);
            playerName.text = player.name;
        }

        /// <summary>
        /// Hides the player details and shows the placeholder, so the slot reads as open.
        /// </summary>
        public void Reset()
        {
            titleIcon.SetActive(false);

            wanted.SetActive(true);

            rank.Reset();
            playerName.text = string.Empty;
        }
    }
}
