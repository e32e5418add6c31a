/*
 * Holds the greeting list's data as GreetingInfo rows and builds every row with one shared
 * text-generation setting, so the measured heights match the rendered text. Deletion first asks
 * the scene and removes the row only in its callback. New greetings are prepended.
 */
using System.Collections.Generic;
using Core.VO;
using System.Linq;
using UnityEngine;
using Shared;
using UnityEngine.UI;

namespace Scenes.Profile
{
    public class GreetingListView : TableViewController<GreetingInfo>
    {
        ProfileScene scene;
        SceneAssets assets;
        [HideInInspector]
        public int profile_player_id;
        TextGenerationSettings setting;
        [SerializeField]
        private Text settingSampleText = null;

        public void Init(List<GreetingVO> greetings, SceneAssets assets, int profile_player_id)
        {
            scene = GetComponentInParent<ProfileScene>();
            this.assets = assets;
            // The settings come from a sample Text laid out 350 units wide, so line counts assume
            // that wrap width. The 1000 height only leaves room for measuring.
            setting = settingSampleText.GetGenerationSettings(new Vector2(350, 1000));
            this.profile_player_id = profile_player_id;
            this.tableData = greetings.Select(greeting => new GreetingInfo(greeting, assets, profile_player_id, DeleteGreeting, setting)).ToList();
            this.UpdateContents(true);
        }

        public void DeleteGreeting(GreetingInfo info)
        {
            scene.DeleteGreeting(info.greeting.id, () =>
            {
                // The row is removed only when the scene invokes this callback, so it stays listed
                // if the scene never calls back.
                tableData.Remove(info);
                UpdateContents(false);
            });
        }

        public void AddGreeting(GreetingVO greeting)
        {
            // AddGreeting uses the assets and setting stored by Init, so Init must run first.
            tableData.Insert(0, new GreetingInfo(greeting, assets, profile_player_id, DeleteGreeting, setting));
            UpdateContents(true);
        }

        protected override float CellHeightAtIndex(int index)
        {
            return tableData[index].height;
        }
    }
}
