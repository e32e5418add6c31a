// Stand-in for the game's server: friends, chat groups (messages published on their Faye channels) and profiles (name, comment, title, greetings, stamps).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Chat groups of all players: id, name, member_ids, unread_ids and chat_messages (newest first).</summary>
        private readonly List<JsonObject> chatGroups = new List<JsonObject>();
        private int lastChatGroupId;

        partial void MapSocial()
        {
            // Friends: each player's state holds the player ids of its three lists; replies show the players.
            UserGet("/api/friends", (ctx, user) => Ok(FriendsReply(user)));

            UserGet("/api/friends/search_by_profile_id", (ctx, user) =>
            {
                var profileId = ctx.Request.Query["profile_id"].ToString();
                var found = users.Values.FirstOrDefault(u => (string)u.player["profile_id"] == profileId);
                return found == null ? Error("プレイヤーが見つかりません。") : Ok(SocialCard(found));
            });

            FriendAction("/api/friends/add_application", (user, target) =>
            {
                FriendLink(user, "application_players", target);
                FriendLink(target, "approval_players", user);
                return null;
            });

            FriendAction("/api/friends/remove_application", (user, target) =>
            {
                if (!FriendUnlink(user, "application_players", target))
                {
                    return "申請が見つかりません。";
                }
                FriendUnlink(target, "approval_players", user);
                return null;
            });

            FriendAction("/api/friends/accept_approval", (user, target) =>
            {
                if (!FriendUnlink(user, "approval_players", target))
                {
                    return "申請が見つかりません。";
                }
                FriendUnlink(target, "application_players", user);
                FriendLink(user, "friends", target);
                FriendLink(target, "friends", user);
                return null;
            });

            FriendAction("/api/friends/reject_approval", (user, target) =>
            {
                if (!FriendUnlink(user, "approval_players", target))
                {
                    return "申請が見つかりません。";
                }
                FriendUnlink(target, "application_players", user);
                return null;
            });

            FriendAction("/api/friends/remove_friend", (user, target) =>
            {
                if (!FriendUnlink(user, "friends", target))
                {
                    return "フレンドが見つかりません。";
                }
                FriendUnlink(target, "friends", user);
                return null;
            });

            // Chat groups.
            UserGet("/api/chat_groups", (ctx, user) =>
            {
                var body = Seed("chat").AsObject();
                body.Remove("new_group_name");
                var stamps = State(user, "stamps");
                var friends = State(user, "friends")["friends"].AsArray().Select(id => SocialUser((int)id)).Where(u => u != null);
                body["chat_groups"] = new JsonArray(chatGroups.Where(g => SocialHas(g["member_ids"], user)).Select(g => (JsonNode)ChatGroupReply(user, g)).ToArray());
                body["friends"] = new JsonArray(friends.Select(u => (JsonNode)SocialCard(u)).ToArray());
                body["stamps"] = stamps["stamps"].DeepClone();
                body["recent_stamps"] = stamps["recent_stamps"].DeepClone();
                body["all_stamps"] = Seed("stamps", "stamps");
                return Ok(body);
            });

            UserGet("/api/chat_groups/{id:int}", (ctx, user) =>
            {
                var group = MemberGroup(ctx, user);
                return group == null ? Error("チャットグループが見つかりません。") : Ok(new JsonObject { ["chat_group"] = ChatGroupReply(user, group) });
            });

            UserPost("/api/chat_groups", (ctx, user, p) =>
            {
                var group = new JsonObject
                {
                    ["id"] = ++lastChatGroupId,
                    ["name"] = (string)seed["chat"]["new_group_name"],
                    ["member_ids"] = new JsonArray((int)user.player["id"]),
                    ["unread_ids"] = new JsonArray(),
                    ["chat_messages"] = new JsonArray()
                };
                chatGroups.Add(group);
                return Ok(new JsonObject { ["chat_group"] = ChatGroupReply(user, group) });
            });

            UserPost("/api/chat_groups/{id:int}/invite_players", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                var invited = p["player_ids"]?.AsArray().Select(id => SocialUser((int)id)).ToList() ?? new List<User>();
                if (group == null || invited.Contains(null))
                {
                    return Error(group == null ? "チャットグループが見つかりません。" : "プレイヤーが見つかりません。");
                }
                foreach (var member in invited.Where(u => !SocialHas(group["member_ids"], u)))
                {
                    group["member_ids"].AsArray().Add((int)member.player["id"]);
                }
                return Ok(new JsonObject { ["chat_group"] = ChatGroupReply(user, group) });
            });

            UserPost("/api/chat_groups/{id:int}/change_name", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                if (group == null)
                {
                    return Error("チャットグループが見つかりません。");
                }
                group["name"] = (string)p["new_name"];
                return Ok(new JsonObject { ["chat_group"] = ChatGroupReply(user, group) });
            });

            UserPost("/api/chat_groups/{id:int}/leave", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                if (group == null)
                {
                    return Error("チャットグループが見つかりません。");
                }
                SocialRemove(group["member_ids"], user);
                SocialRemove(group["unread_ids"], user);
                return Ok(new JsonObject());
            });

            // ChatScene marks group 0 read when it closes with no group selected.
            UserPost("/api/chat_groups/{id:int}/read", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                if (group == null && ctx.Request.RouteValues["id"].ToString() != "0")
                {
                    return Error("チャットグループが見つかりません。");
                }
                if (group != null)
                {
                    SocialRemove(group["unread_ids"], user);
                }
                return Ok(new JsonObject());
            });

            UserPost("/api/chat_groups/{id:int}/send_message", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                if (group == null)
                {
                    return Error("チャットグループが見つかりません。");
                }
                return SendChatMessage(user, group, new JsonObject { ["message_type"] = 0, ["body"] = (string)p["body"], ["stamp"] = null });
            });

            UserPost("/api/chat_groups/{id:int}/send_stamp", (ctx, user, p) =>
            {
                var group = MemberGroup(ctx, user);
                var stamp = SocialStamp((int?)p["stamp_code"] ?? 0);
                if (group == null || stamp == null)
                {
                    return Error(group == null ? "チャットグループが見つかりません。" : "スタンプが見つかりません。");
                }
                return SendChatMessage(user, group, new JsonObject { ["message_type"] = 1, ["body"] = "", ["stamp"] = stamp });
            });

            // Profiles: name, comment and title are kept in the player; greetings in the profile owner's state.
            UserGet("/api/players/{id:int}/profile", (ctx, user) =>
            {
                var target = SocialUser(int.Parse(ctx.Request.RouteValues["id"].ToString()));
                if (target == null)
                {
                    return Error("プレイヤーが見つかりません。");
                }
                var profile = State(target, "profile");
                var friends = State(user, "friends");
                return Ok(new JsonObject
                {
                    ["player"] = SocialPlayer(target),
                    ["last_accessed_seconds"] = 0,
                    ["comment"] = (string)target.player["comment"] ?? "",
                    ["friend_flg"] = SocialHas(friends["friends"], target),
                    ["applied_flg"] = SocialHas(friends["application_players"], target),
                    ["profile_id"] = ProfileId(target),
                    ["deck"] = profile["deck"].DeepClone(),
                    ["greetings"] = profile["greetings"].DeepClone(),
                    ["catalog_nums"] = profile["catalog_nums"].DeepClone()
                });
            });

            UserPost("/api/players/change_name", (ctx, user, p) =>
            {
                user.player["name"] = (string)p["new_name"];
                return Ok(new JsonObject { ["new_name"] = (string)p["new_name"] });
            });

            UserPost("/api/players/change_comment", (ctx, user, p) =>
            {
                user.player["comment"] = (string)p["comment"];
                return Ok(new JsonObject { ["comment"] = (string)p["comment"] });
            });

            UserPost("/api/greetings/send_text", (ctx, user, p) =>
            {
                return SendGreeting(user, p, new JsonObject { ["message_type"] = 1, ["body"] = (string)p["body"], ["stamp"] = null });
            });

            UserPost("/api/greetings/send_stamp", (ctx, user, p) =>
            {
                var stamp = SocialStamp((int?)p["stamp_code"] ?? 0);
                if (stamp == null)
                {
                    return Error("スタンプが見つかりません。");
                }
                return SendGreeting(user, p, new JsonObject { ["message_type"] = 2, ["body"] = null, ["stamp"] = stamp });
            });

            // The profile owner or the sender may delete a greeting.
            UserPost("/api/greetings/delete", (ctx, user, p) =>
            {
                var id = (int?)p["greeting_id"] ?? 0;
                foreach (var owner in users.Values.Where(u => u.state.ContainsKey("profile")))
                {
                    var greetings = owner.state["profile"]["greetings"].AsArray();
                    var greeting = greetings.FirstOrDefault(g => (int)g["id"] == id);
                    if (greeting != null && (owner == user || (int)greeting["sender"]["id"] == (int)user.player["id"]))
                    {
                        greetings.Remove(greeting);
                        return Ok(new JsonObject());
                    }
                }
                return Error("あいさつが見つかりません。");
            });

            UserGet("/api/titles", (ctx, user) =>
            {
                return Ok(new JsonObject { ["title"] = user.player["title"]?.DeepClone(), ["titles"] = Seed("titles", "titles") });
            });

            UserPost("/api/titles/change", (ctx, user, p) =>
            {
                var title = seed["titles"]["titles"].AsArray().FirstOrDefault(t => (int)t["id"] == ((int?)p["id"] ?? 0));
                if (title == null)
                {
                    return Error("称号が見つかりません。");
                }
                user.player["title"] = title.DeepClone();
                return Ok(new JsonObject { ["id"] = (int)title["id"] });
            });

            UserGet("/api/stamps", (ctx, user) => Ok(State(user, "stamps").DeepClone()));

            // The two set stamps change places.
            UserPost("/api/stamps/{id:int}/swap_stamps", (ctx, user, p) =>
            {
                var stamps = State(user, "stamps")["stamps"].AsArray();
                var a = stamps.FirstOrDefault(s => (int)s["id"] == int.Parse(ctx.Request.RouteValues["id"].ToString()));
                var b = stamps.FirstOrDefault(s => (int)s["id"] == ((int?)p["swap_stamp_id"] ?? 0));
                if (a == null || b == null)
                {
                    return Error("スタンプが見つかりません。");
                }
                int ia = stamps.IndexOf(a), ib = stamps.IndexOf(b);
                var location = (int)a["location"];
                a["location"] = (int)b["location"];
                b["location"] = location;
                stamps[ia] = null;
                stamps[ib] = null;
                stamps[ia] = b;
                stamps[ib] = a;
                return Ok(State(user, "stamps").DeepClone());
            });
        }

        /// <summary>A friend action on target_player_id; the action answers an error message or null, the reply the caller's lists.</summary>
        private void FriendAction(string path, Func<User, User, string> action)
        {
            UserPost(path, (ctx, user, p) =>
            {
                var target = SocialUser((int?)p["target_player_id"] ?? 0);
                var error = target == null ? "プレイヤーが見つかりません。" : action(user, target);
                return error != null ? Error(error) : Ok(FriendsReply(user));
            });
        }

        private JsonObject FriendsReply(User user)
        {
            var body = State(user, "friends").DeepClone().AsObject();
            foreach (var list in new[] { "friends", "application_players", "approval_players" })
            {
                var players = body[list].AsArray().Select(id => SocialUser((int)id)).Where(u => u != null);
                body[list] = new JsonArray(players.Select(u => (JsonNode)SocialCard(u)).ToArray());
            }
            return body;
        }

        private void FriendLink(User owner, string list, User other)
        {
            var ids = State(owner, "friends")[list];
            if (!SocialHas(ids, other))
            {
                ids.AsArray().Add((int)other.player["id"]);
            }
        }

        private bool FriendUnlink(User owner, string list, User other)
        {
            return SocialRemove(State(owner, "friends")[list], other);
        }

        private User SocialUser(int playerId)
        {
            return users.Values.FirstOrDefault(u => (int)u.player["id"] == playerId);
        }

        private static bool SocialHas(JsonNode ids, User user)
        {
            return ids.AsArray().Any(id => (int)id == (int)user.player["id"]);
        }

        private static bool SocialRemove(JsonNode ids, User user)
        {
            var node = ids.AsArray().FirstOrDefault(id => (int)id == (int)user.player["id"]);
            return node != null && ids.AsArray().Remove(node);
        }

        /// <summary>A player as a friend or chat member shows it.</summary>
        private JsonObject SocialCard(User user)
        {
            var id = (int)user.player["id"];
            return new JsonObject
            {
                ["id"] = id,
                ["name"] = (string)user.player["name"],
                ["rank"] = (int?)user.player["rank"]?["rank"] ?? 0,
                ["comment"] = (string)user.player["comment"] ?? "",
                ["title"] = user.player["title"]?.DeepClone(),
                ["chat_group_num"] = chatGroups.Count(g => SocialHas(g["member_ids"], user))
            };
        }

        /// <summary>A player as a profile or a greeting's sender shows it.</summary>
        private static JsonObject SocialPlayer(User user)
        {
            return new JsonObject
            {
                ["id"] = (int)user.player["id"],
                ["name"] = (string)user.player["name"],
                ["title"] = user.player["title"]?.DeepClone(),
                ["rank"] = user.player["rank"]?.DeepClone()
            };
        }

        /// <summary>The player's profile id, given on first use; a search looks it up.</summary>
        private static string ProfileId(User user)
        {
            if (user.player["profile_id"] == null)
            {
                user.player["profile_id"] = Random.Shared.Next(100000000, 1000000000).ToString();
            }
            return (string)user.player["profile_id"];
        }

        private JsonNode SocialStamp(int stampCode)
        {
            return seed["stamps"]["stamps"].AsArray().FirstOrDefault(s => (int)s["stamp_code"] == stampCode)?.DeepClone();
        }

        /// <summary>The group of the path's id, when the user is one of its members.</summary>
        private JsonObject MemberGroup(HttpContext ctx, User user)
        {
            var id = int.Parse(ctx.Request.RouteValues["id"].ToString());
            return chatGroups.FirstOrDefault(g => (int)g["id"] == id && SocialHas(g["member_ids"], user));
        }

        private JsonObject ChatGroupReply(User user, JsonObject group)
        {
            var members = group["member_ids"].AsArray().Select(id => SocialUser((int)id)).Where(u => u != null);
            return new JsonObject
            {
                ["id"] = (int)group["id"],
                ["name"] = (string)group["name"],
                ["members"] = new JsonArray(members.Select(u => (JsonNode)SocialCard(u)).ToArray()),
                ["chat_messages"] = group["chat_messages"].DeepClone(),
                ["unread_flg"] = SocialHas(group["unread_ids"], user)
            };
        }

        /// <summary>Keeps the message, marks it unread for the other members and publishes it on the group's channel.</summary>
        private string SendChatMessage(User user, JsonObject group, JsonObject message)
        {
            var now = DateTime.Now;
            var channel = "/chat/group/" + (int)group["id"];
            message["player"] = SocialCard(user);
            message["dungeon_entry"] = null;
            message["created_date"] = now.ToString("yyyy/MM/dd");
            message["created_time"] = now.ToString("HH:mm");
            group["chat_messages"].AsArray().Insert(0, message);
            foreach (var id in group["member_ids"].AsArray().Select(id => (int)id).Where(id => id != (int)user.player["id"]))
            {
                if (!group["unread_ids"].AsArray().Any(u => (int)u == id))
                {
                    group["unread_ids"].AsArray().Add(id);
                }
            }
            Publish(channel, new JsonObject { ["type"] = "message", ["channel"] = channel, ["chat_message"] = message.DeepClone() });
            return Ok(new JsonObject());
        }

        /// <summary>Adds the greeting, newest first, to the profile of target_id.</summary>
        private string SendGreeting(User user, JsonObject p, JsonObject greeting)
        {
            var target = SocialUser((int?)p["target_id"] ?? 0);
            if (target == null)
            {
                return Error("プレイヤーが見つかりません。");
            }
            // Greetings are kept with the users, so the next id follows the highest one kept.
            greeting["id"] = users.Values.Where(u => u.state.ContainsKey("profile"))
                .SelectMany(u => u.state["profile"]["greetings"].AsArray())
                .Select(g => (int)g["id"])
                .DefaultIfEmpty(0)
                .Max() + 1;
            greeting["sender"] = SocialPlayer(user);
            greeting["send_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            State(target, "profile")["greetings"].AsArray().Insert(0, greeting);
            return Ok(greeting.DeepClone());
        }
    }
}
