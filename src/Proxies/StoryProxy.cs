/*
 * Fetches a story by code and records when it has been seen. `ShowStory` returns a promise.
 * `AddStoryHistory` is a coroutine that the caller must run, and it reports through callbacks.
 */
using System.Collections;
using System;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{

	public class StoryProxy : BaseProxy
	{
		/// <summary>
		/// [POST]  ストーリー詳細
		/// </summary>
		public Promise<StoryResVO> ShowStory(int code)
		{
			var param = new ShowStoryParam(code).json;
			// show_story.json
			var promise = App.loader.PostJsonPromise<StoryResVO>($"/api/stories/show_story.json", param);
			return promise;
		}

		/// <summary>
		/// [POST]  ストーリー終了
		/// </summary>
		public IEnumerator AddStoryHistory(int code, bool skipped, Action<AddStoryResVO> onFinish, Action<Exception> onError)
		{
			var param = new AddStoryParam(code, skipped).json;
			// add_story.json
			yield return App.loader.PostJson<AddStoryResVO>($"/api/stories/add_story.json", param, vo=>
			{
            // プレイヤー情報の更新
            App.core.player.tutorial = vo.player.tutorial;
            // Runs only after the `tutorial` field of `App.core.player` has been replaced with the
            // server's value, so `onFinish` sees the updated player. On failure only `onError`
            // runs, and the player is left as it was.
            onFinish(vo);
			}, onError);
		}


		[Serializable]
		private class ShowStoryParam : BaseParam
		{
			public int code;

			public ShowStoryParam(int code) {
				this.code = code;
			}
		}

		[Serializable]
		private class AddStoryParam : BaseParam
		{
			public int code;
			public bool skipped;
			public AddStoryParam(int code, bool skipped) {
				this.code = code;
				this.skipped = skipped;
			}
		}
	}
}
