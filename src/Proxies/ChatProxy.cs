/*
 * Wraps the chat-group endpoints. Each method builds a path under /api/chat_groups, builds a
 * parameter object and sends its json if the endpoint needs one, and returns the loader's promise
 * of the typed reply. Listing, fetching, creating, inviting and renaming answer with group data.
 * Leaving, marking read and sending answer with a bare BaseVO. The private parameter classes hold
 * the body fields that their json property serializes.
 */
using System;
using System.Collections.Generic;

using Shared;

using Core;
using Core.VO;

namespace Proxies
{
    /// <summary>
    /// チャット関連のAPIを処理します. The group id goes in the path of every call on one group.
    /// </summary>
    public class ChatProxy : BaseProxy
    {
        public ChatProxy()
        {
        }

        /// <summary>
        /// [GET] チャットグループ一覧の取得
        /// </summary>
        public Promise<ChatGroupListVO> ChatGroupList()
        {
            return loader.GetJsonPromise<ChatGroupListVO>("/api/chat_groups");
        }

        /// <summary>
        /// [GET] チャットグループの取得
        /// </summary>
        public Promise<ChatGroupResVO> ChatGroup(int id)
        {
            // The id is interpolated as given, so any integer forms a path and only the server
            // rejects one that is unknown.
            return loader.GetJsonPromise<ChatGroupResVO>($"/api/chat_groups/{id}");
        }

        /// <summary>
        /// [POST] チャットグループ作成; posts no body.
        /// </summary>
        public Promise<ChatGroupResVO> CreateChatGroup()
        {
            return loader.PostJsonPromise<ChatGroupResVO>("/api/chat_groups");
        }

        /// <summary>
        /// [POST] プレイヤー招待
        /// </summary>
        public Promise<ChatGroupResVO> InvitePlayers(int id, List<int> playerIds)
        {
            var param = new InvitePlayersParam(playerIds);
            // All invitees go in one request; an empty or null list is still posted as it stands.
            return loader.PostJsonPromise<ChatGroupResVO>($"/api/chat_groups/{id}/invite_players", param.json);
        }

        /// <summary>
        /// [POST] グループ名変更
        /// </summary>
        public Promise<ChatGroupResVO> ChangeGroupName(int id, string newName)
        {
            var param = new ChangeNameParam(newName);
            // The name is sent unchanged, with no trimming or length check on the client side.
            return loader.PostJsonPromise<ChatGroupResVO>($"/api/chat_groups/{id}/change_name", param.json);
        }

        /// <summary>
        /// [POST] グループ退出
        /// </summary>
        public Promise<BaseVO> LeaveChatGroup(int id)
        {
            // Only a bare BaseVO comes back, so the caller receives no updated group data from
            // leaving.
            return loader.PostJsonPromise<BaseVO>($"/api/chat_groups/{id}/leave");
        }

        /// <summary>
        /// [POST] 既読にする
        /// </summary>
        public Promise<BaseVO> ReadChatGroup(int id)
        {
            // Also answers with a bare BaseVO, so no group state returns from marking the group
            // read.
            return loader.PostJsonPromise<BaseVO>($"/api/chat_groups/{id}/read");
        }

        /// <summary>
        /// [POST] メッセージ送信
        /// </summary>
        public Promise<BaseVO> SendMessage(int id, string message)
        {
            var param = new SendMessageParam(message);
            // The text travels under the key body, not under a key named message.
            return loader.PostJsonPromise<BaseVO>($"/api/chat_groups/{id}/send_message", param.json);
        }

        /// <summary>
        /// [POST] スタンプ送信
        /// </summary>
        public Promise<BaseVO> SenStamp(int id, int stampCode)
        {
            var param = new SendStampParam(stampCode);
            // Sends only the stamp's code, as a number under stamp_code.
            return loader.PostJsonPromise<BaseVO>($"/api/chat_groups/{id}/send_stamp", param.json);
        }

        [Serializable]
        private class InvitePlayersParam : BaseParam
        {
            public List<int> player_ids;

            public InvitePlayersParam(List<int> playerIds)
            {
                player_ids = playerIds;
            }
        }

        [Serializable]
        private class ChangeNameParam : BaseParam
        {
            public string new_name;

            public ChangeNameParam(string newName)
            {
                new_name = newName;
            }
        }

        [Serializable]
        private class SendMessageParam : BaseParam
        {
            public string body;

            public SendMessageParam(string body)
            {
                // The this. qualifier is needed because the parameter has the same name as the
                // field.
                this.body = body;
            }
        }

        [Serializable]
        private class SendStampParam : BaseParam
        {
            public int stamp_code;

            public SendStampParam(int stampCode)
            {
                stamp_code = stampCode;
            }
        }
    }
}
