/*
 * Player-level calls: loading and creating the player, tutorial and title lookups, scene help, and
 * settings updates. Init and Create replace App.core.player wholesale, and Init also passes the
 * faye URL to App.proxy.faye.Init and applies the saved volumes. Each of the three settings
 * updaters posts one param object, stores the returned player_setting on App.core.player when the
 * request succeeds, and returns the same promise to the caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using Jalriren.Cri;


namespace Proxies
{
	public class PlayerProxy : BaseProxy
	{
		public PlayerProxy ()
		{
		}
        
		[System.Serializable]
		class CreateParam : BaseParam
		{
			public string name;
			public int title_code;

			public CreateParam(string name, int title_code)
			{
				this.name = name;
				this.title_code = title_code;
			}
		}

        [System.Serializable]
        private class NextTutorialParam : BaseParam
        {
            public int tutorial_code;

            public NextTutorialParam(int tutorial_code)
            {
                this.tutorial_code = tutorial_code;
            }
        }

        /// <summary>
        /// The numeric values are 1 and 3, with nothing defined for 2.
        /// </summary>
        public enum BattleSpeedType
        {
            Normal = 1, //等倍
            Fastest = 3 //3倍速
        }
        [System.Serializable]
        class BattleSettingParam : BaseParam
        {
            public bool auto_flg;
            public BattleSpeedType speed_type;
            public bool long_tap_detail;

            public BattleSettingParam(bool auto_flg, BattleSpeedType speed_type, bool long_tap_detail)
            {
                this.auto_flg = auto_flg;
                this.speed_type = speed_type;
                this.long_tap_detail = long_tap_detail;
            }
        }


        /// <summary>
        /// Shared response for all three settings updates; only player_setting is read from it.
        /// </summary>
        [System.Serializable]
        public class PlayerSettingResVO : BaseVO
        {
            public PlayerSettingVO player_setting;
        }

        [System.Serializable]
        class VolumeSettingParam : BaseParam
        {
            public float master;
            public float bgm;
            public float se;
            public float voice;

            /// <summary>
            /// Takes the four channel volumes in the same order that CriUtil.SetVolume receives
            /// them in Init.
            /// </summary>
            public VolumeSettingParam(float master, float bgm, float se, float voice)
            {
                this.master = master;
                this.bgm = bgm;
                this.se = se;
                this.voice = voice;
            }
        }

        public IEnumerator Init(SPromise promise) {
			yield return App.loader.GetJson<PlayerInitResVO> (
				 "/api/players/init.json", null,
			     (PlayerInitResVO vo) => {
				// The whole player is replaced, so references held to the previous player object
				// no longer track App.core.player.
				App.core.player = vo.player;
				App.proxy.faye.Init(vo.faye_url);

                // player_setting must be non-null here; its four saved volumes are applied at once
                // so the sound matches the stored settings.
                PlayerSettingVO setting = App.core.player.player_setting;
                CriUtil.SetVolume(setting.sound_master_volume, setting.sound_bgm_volume, 
                                  setting.sound_se_volume, setting.sound_voice_volume);

            }, promise.Reject, true);
		}

        public IEnumerator Create(string name, int title_code, Action onFinish, Action<Exception> onError)
        {
            string param = (new CreateParam(name, title_code)).json;
			// On success the created player replaces App.core.player before onFinish runs, so
			// onFinish sees it.
			yield return App.loader.PostJson<PlayerCreateResVO>("/api/players.json", param,
               (PlayerCreateResVO vo) => {
                App.core.player = vo.player;
                onFinish();
            }, onError, true);
        }

        // キャラクター進行中Battleの有無
        public Promise<ExistBattleResVO> ExistBattle() {
            return App.loader.GetJsonPromise<ExistBattleResVO>("/api/players/battle_exists.json", null, true);
        }

        // 初期称号一覧
        public Promise<TitlesVO> InitialTitles()
        {
            return App.loader.GetJsonPromise<TitlesVO>("/api/titles/initial_titles", null, true);
        }

        // 現在のチュートリアル情報
        public Promise<TutorialVO> CurrentTutorial()
        {
            return App.loader.GetJsonPromise<TutorialVO>("/api/players/current_tutorial.json", null, true);
        }

        // 次のチュートリアルへ進む
        public Promise<TutorialVO> GoNextTutorial(int tutorial_code)
        {
            // Posts the given tutorial_code and returns the TutorialVO the server sends back.
            return App.loader.PostJsonPromise<TutorialVO>("/api/players/go_next_tutorial", (new NextTutorialParam(tutorial_code)).json, true);
        }

        // 戦闘設定の更新
        public Promise<PlayerSettingResVO> UpdatePlayerSettingForBattle(bool auto_flg, BattleSpeedType speed_type, bool long_tap_detail)
        {
            var p = new BattleSettingParam(auto_flg, speed_type, long_tap_detail);
            var s = p.json;
            var promise = App.loader.PostJsonPromise<PlayerSettingResVO>("/api/player_settings/update_for_battle.json", s, true);
            // The handler is attached to the same promise that is returned, so callers chaining
            // Done also get the response, and App.core.player.player_setting is overwritten with
            // the server's copy.
            promise.Done((vo) =>
            {
                App.core.player.player_setting = vo.player_setting;
            });
            return promise;
        }

        // 音量設定の更新
        public Promise<PlayerSettingResVO> UpdateSoundVolume(float master, float bgm, float se, float voice)
        {
            var p = new VolumeSettingParam(master, bgm, se, voice);
            var s = p.json;
            var promise = App.loader.PostJsonPromise<PlayerSettingResVO>(
                "/api/player_settings/update_for_volume.json", s, true);
            // Same pattern as the battle update: the stored setting is replaced from the response,
            // not from the arguments sent.
            promise.Done((vo) =>
            {
                App.core.player.player_setting = vo.player_setting;
            });
            return promise;
        }

        [System.Serializable]
        class ShowHelpParam : BaseParam
        {
            public int scene_code;

            public ShowHelpParam(AppConst.SceneType scene_code)
            {
                // The scene enum is stored as its int value, so the request carries the numeric
                // scene code.
                this.scene_code = (int)scene_code;
            }
        }

        // シーン初回表示時ヘルプ取得
        public Promise<SceneHelpsVO> ShowHelp(AppConst.SceneType scene_code)
        {
            string path = "/api/scene_helps/show_help";
            // The server returns help image names, which SceneHelpsVO.graphic_paths turns into
            // full paths.
            return App.loader.PostJsonPromise<SceneHelpsVO>(path, (new ShowHelpParam(scene_code)).json, true);
        }

        [System.Serializable]
        class UpdateIgnoreChargePointReceiveNoticeParam : BaseParam
        {
            public bool ignore;
            public UpdateIgnoreChargePointReceiveNoticeParam(bool ignore)
            {
                this.ignore = ignore;
            }
        }

        // チャージマナ受け取り通知の無視設定の更新
        public Promise<PlayerSettingResVO> UpdateIgnoreChargePointReceiveNotice(bool ignore)
        {
            var p = new UpdateIgnoreChargePointReceiveNoticeParam(ignore);
            // Uses the BaseProxy loader rather than App.loader, and stores the returned setting
            // like the other two updaters.
            var promise = loader.PostJsonPromise<PlayerSettingResVO>(
                "/api/player_settings/update_ignore_charge_point_receive_notice.json", p.json, true);
            promise.Done((vo) =>
            {
                App.core.player.player_setting = vo.player_setting;
            });
            return promise;
        }
    }
}
