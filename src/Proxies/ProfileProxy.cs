/*
 * Wraps the profile endpoints: reading a player's profile, renaming, changing the comment, sending
 * and deleting greetings, listing and changing titles, and listing and swapping stamps. Each
 * method builds a URL and, for POSTs, wraps its arguments in a private `BaseParam` subclass. It
 * then returns the loader's promise unresolved, so callers handle results and errors. Reads use
 * GET and carry ids in the path, while changes use POST.
 */
using System;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
	public class ProfileProxy : BaseProxy
	{
		public Promise<ProfileVO> Profile(int id)
        {
			// The player id goes into the path. For example, id 42 requests
			// /api/players/42/profile.
			string url = "/api/players/" + id.ToString() + "/profile";

			var promise = App.loader.GetJsonPromise<ProfileVO>(url);
            
            return promise;
		}

		public Promise<ChangeNameResVO> ChangeName(string new_name)
        {
			string url = "/api/players/change_name";

			// change_name:ChangeNameParam
			var param = new ChangeNameParam(new_name).json;

			// change_name
			var promise = App.loader.PostJsonPromise<ChangeNameResVO>(url, param);
            
            return promise;
		}

		public Promise<ChangeCommentResVO> ChangeComment(string comment)
        {
			string url = "/api/players/change_comment";

			// change_comment:ChangeCommentParam
			var param = new ChangeCommentParam(comment).json;

			// change_comment
			var promise = App.loader.PostJsonPromise<ChangeCommentResVO>(url, param);
            
            return promise;
		}

		/// <summary>
		/// Uses the text constructor of `SendGreetingParam`, so `stamp_code` stays at its default
		/// of 0.
		/// </summary>
		public Promise<GreetingVO> SendTextGreeting(int target_id, string greeting_text)
        {
			string url = "/api/greetings/send_text";

			// send_text:SendGreetingParam
			var param = new SendGreetingParam(target_id, greeting_text).json;

			// send_text
			var promise = App.loader.PostJsonPromise<GreetingVO>(url, param);

            return promise;
		}

		/// <summary>
		/// Uses the stamp constructor, so `body` stays null and only `target_id` and `stamp_code`
		/// are set.
		/// </summary>
		public Promise<GreetingVO> SendStampGreeting(int target_id, int stamp_code)
        {
			string url = "/api/greetings/send_stamp";

			// send_stamp:SendGreetingParam
			var param = new SendGreetingParam(target_id, stamp_code).json;

			// send_stamp
			var promise = App.loader.PostJsonPromise<GreetingVO>(url, param);

            return promise;
		}

		/// <summary>
		/// The reply is typed as plain `BaseVO`, so the caller gets no greeting data back.
		/// </summary>
		public Promise<BaseVO> DeleteGreeting(int greeting_id)
        {
			string url = "/api/greetings/delete";

			// delete:GreetingDeleteParam
			var param = new GreetingDeleteParam(greeting_id).json;

			// delete
			var promise = App.loader.PostJsonPromise<BaseVO>(url, param);

            return promise;
		}

		/// <summary>
		/// Lists titles through a GET with no parameters. The reply holds the current title and the
		/// full list.
		/// </summary>
		public Promise<TitlesVO> Titles()
        {
			string url = "/api/titles";

			// titles
			var promise = App.loader.GetJsonPromise<TitlesVO>(url);
            
            return promise;
		}

		/// <summary>
		/// The body is a `TitleChangeParam`, and the reply carries only an id.
		/// </summary>
		public Promise<TitleResVO> ChangeTitle(int id)
        {
			string url = "/api/titles/change";

			// change:TitleChangeParam
			var param = new TitleChangeParam(id).json;

			// change
			var promise = App.loader.PostJsonPromise<TitleResVO>(url, param);
            
            return promise;
		}

		public Promise<StampsVO> Stamps()
        {
			string url = "/api/stamps";

			// stamps
			var promise = App.loader.GetJsonPromise<StampsVO>(url);
            
            return promise;
		}

		public Promise<StampsVO> SwapStamps(int stamp_id, int swap_stamp_id)
        {
			// The stamp being replaced goes in the path and its replacement goes in the body. For
			// example, swapping 3 for 7 posts `swap_stamp_id` 7 to /api/stamps/3/swap_stamps. The
			// reply contains both stamp lists.
			string url = "/api/stamps/" + stamp_id.ToString() + "/swap_stamps";

			// swap_stamps:StampSwapParam
			var param = new StampSwapParam(swap_stamp_id).json;

			// swap_stamps
			var promise = App.loader.PostJsonPromise<StampsVO>(url, param);
            
            return promise;
		}

		[Serializable]
		private class ChangeNameParam : BaseParam
		{
			public string new_name;

			public ChangeNameParam( string new_name ) {
				this.new_name = new_name;
			}
		}

		[Serializable]
		private class ChangeCommentParam : BaseParam
		{
			public string comment;

			public ChangeCommentParam( string comment ) {
				this.comment = comment;
			}
		}

		/// <summary>
		/// One type serves both kinds of greeting. Each constructor sets `target_id` and one
		/// payload, and leaves the other payload field at its default.
		/// </summary>
		[Serializable]
		private class SendGreetingParam : BaseParam
		{
			public int target_id;
			public string body;
			public int stamp_code;

			public SendGreetingParam( int target_id, string body ) {
				this.target_id = target_id;
				this.body = body;
			}

			public SendGreetingParam( int target_id, int stamp_code ) {
				this.target_id = target_id;
				this.stamp_code = stamp_code;
			}
		}

		[Serializable]
		private class GreetingDeleteParam : BaseParam
		{
			public int greeting_id;

			public GreetingDeleteParam( int greeting_id ) {
				this.greeting_id = greeting_id;
			}
		}

		[Serializable]
		private class TitleChangeParam : BaseParam
		{
			public int id;

			/// <summary>
			/// The constructor's `title_id` is stored in the field named `id`.
			/// </summary>
			public TitleChangeParam( int title_id ) {
				this.id = title_id;
			}
		}

		[Serializable]
		private class StampSwapParam : BaseParam
		{
			public int swap_stamp_id;

			public StampSwapParam( int swap_stamp_id ) {
				this.swap_stamp_id = swap_stamp_id;
			}
		}
    }
}
