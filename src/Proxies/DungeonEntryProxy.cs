/*
 * Client calls for multiplayer dungeon rooms: listing, creating, joining, checking, publishing and
 * leaving rooms, and notifying chat groups. Each method builds one request through App.loader and
 * returns its promise without keeping local state, so calls can be made in whatever order the game
 * flow needs. Reads send query values in a string dictionary. Writes send a nested BaseParam
 * subclass serialized through its json property. The three join methods hit the same join endpoint
 * and differ only in which body field they fill.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;

namespace Proxies
{
    public class DungeonEntryProxy : BaseProxy
    {
        public DungeonEntryProxy() { }
        public Promise<RoomListVO> RoomList()
        {
            return App.loader.GetJsonPromise<RoomListVO>("/api/dungeon_entries", null);
        }

        /// <summary>
        /// Posts with no body, so the room is picked only by the id in the path; for example, 42
        /// gives /api/dungeon_entries/42.
        /// </summary>
        public Promise<RoomInfoVO> RoomInfo(int dungeon_entry_id)
        {
            return App.loader.PostJsonPromise<RoomInfoVO>("/api/dungeon_entries/" + dungeon_entry_id, null);
        }

        /// <summary>
        /// Fetches data for creating a room in the given dungeon, passing dungeon_code as a query
        /// value.
        /// </summary>
        public Promise<NewRoomVO> NewRoom(int dungeon_code)
        {
            string url = "/api/dungeon_entries/new";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("dungeon_code", dungeon_code.ToString());
            return App.loader.GetJsonPromise<NewRoomVO>(url, dic);
        }

        [Serializable]
        class CreateParam : BaseParam
        {
            public int dungeon_code;
            public bool public_flg;
            public List<int> chat_group_ids;

            public CreateParam(int dungeon_code, bool public_flg, List<int> chat_group_ids)
            {
                this.dungeon_code = dungeon_code;
                this.public_flg = public_flg;
                this.chat_group_ids = chat_group_ids;
            }
        }

        /// <summary>
        /// chat_group_ids goes into the body as given, alongside the dungeon code and the public
        /// flag.
        /// </summary>
        public Promise<RoomInfoVO> CreateRoom(int dungeon_code, bool public_flg, List<int> chat_group_ids)
        {
            return App.loader.PostJsonPromise<RoomInfoVO>("/api/dungeon_entries",
                new CreateParam(dungeon_code, public_flg, chat_group_ids).json);
        }

        [Serializable]
        class JoinParam : BaseParam
        {
            public int dungeon_code;

            public JoinParam(int dungeon_code)
            {
                this.dungeon_code = dungeon_code;
            }
        }

        /// <summary>
        /// Sends only dungeon_code, so no specific room is named in the request.
        /// </summary>
        public Promise<RoomInfoVO> Join(int dungeon_code)
        {
            return App.loader.PostJsonPromise<RoomInfoVO>("/api/dungeon_entries/join", new JoinParam(dungeon_code).json);
        }
        
        [Serializable]
        class JoinWithRoomNumParam : BaseParam
        {
            public string room_num;

            public JoinWithRoomNumParam(string room_num)
            {
                this.room_num = room_num;
            }
        }

        /// <summary>
        /// Joins by room number; the body carries room_num instead of dungeon_code.
        /// </summary>
        public Promise<RoomInfoVO> JoinRoom(string room_num)
        {
            return App.loader.PostJsonPromise<RoomInfoVO>("/api/dungeon_entries/join",
                new JoinWithRoomNumParam(room_num).json);
        }

        [Serializable]
        class JoinWithEntryIdParam : BaseParam
        {
            public int id;

            public JoinWithEntryIdParam(int entry_id)
            {
                this.id = entry_id;
            }
        }

        /// <summary>
        /// Joins by entry id, sent in the body as id, to the same endpoint as the other joins.
        /// </summary>
        public Promise<RoomInfoVO> JoinRoom(int entry_id)
        {
            return App.loader.PostJsonPromise<RoomInfoVO>("/api/dungeon_entries/join",
                new JoinWithEntryIdParam(entry_id).json);
        }

        /// <summary>
        /// Both CheckRoomExists overloads use the same endpoint and return a bare BaseVO; they
        /// differ only in sending room_num or id as the query value.
        /// </summary>
        public Promise<BaseVO> CheckRoomExists(string room_num)
        {
            string url = "/api/dungeon_entries/check";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("room_num", room_num);
            return App.loader.GetJsonPromise<BaseVO>(url, dic);
        }

        public Promise<BaseVO> CheckRoomExists(int entry_id)
        {
            string url = "/api/dungeon_entries/check";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("id", entry_id.ToString());
            return App.loader.GetJsonPromise<BaseVO>(url, dic);
        }

        public Promise<BaseVO> MakePublic()
        {
            string url = "/api/dungeon_entries/make_public";
            return App.loader.PostJsonPromise<BaseVO>(url, null);
        }

        [Serializable]
        class NotifyChatGroupsParam : BaseParam
        {
            public List<int> chat_group_ids;

            public NotifyChatGroupsParam(List<int> chat_group_ids)
            {
                this.chat_group_ids = chat_group_ids;
            }
        }

        /// <summary>
        /// Sends only the chat group ids; the room is not named in the request.
        /// </summary>
        public Promise<BaseVO> NotifyChatGroups(List<int> chat_group_ids)
        {
            string url = "/api/dungeon_entries/notify_chat_groups";
            return App.loader.PostJsonPromise<BaseVO>(url, new NotifyChatGroupsParam(chat_group_ids).json);
        }

        /// <summary>
        /// Reads the status endpoint into a PlayerVO rather than a room type.
        /// </summary>
        public Promise<PlayerVO> CheckStatus()
        {
            string url = "/api/dungeon_entries/status";
            return App.loader.GetJsonPromise<PlayerVO>(url, null);
        }

        public Promise<BaseVO> Leave()
        {
            return App.loader.PostJsonPromise<BaseVO>("/api/dungeon_entries/leave", null);
        }

        public Promise<BaseVO> DebugStartMultiBattle()
        {
            return App.loader.PostJsonPromise<BaseVO>("/api/dungeon_entries/start_battle", null);
        }
    }
}
