/*
 * Fetches the home screen data and writes the player's status fields into the shared player record
 * before handing the response on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;


namespace Proxies
{
	public class HomeProxy : BaseProxy
	{
		public HomeProxy ()
		{
		}

        public IEnumerator Home(Action<HomeResVO> onFinish, Action<Exception> onError)
		{
            // The copies run before onFinish, so its handler already sees the refreshed player;
            // game_alert goes through UpdateGameAlertVO instead of a plain assignment. vo.player
            // must be present, or the first copy throws.
            yield return App.loader.GetJson<HomeResVO>("/api/home.json", null, (HomeResVO vo) => {
                App.core.player.charge_point = vo.player.charge_point;
                App.core.player.currency = vo.player.currency;
                App.core.player.rank = vo.player.rank;
                App.core.player.stamina = vo.player.stamina;
                App.core.player.raid_point = vo.player.raid_point;
                App.core.player.story = vo.player.story;
                App.core.player.notification = vo.player.notification;
                App.core.player.UpdateGameAlertVO(vo.game_alert);
                onFinish(vo); }, onError, true);
		}
	}
}
