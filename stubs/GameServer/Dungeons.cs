// Stand-in for the game's server: maps, dungeon tabs, regions and dungeons, supports, tips, solo battle and story starts, and multi-play rooms (changes published on /dungeon_entries/N).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        private const int PlayerStatusNormal = 1;
        private const int PlayerStatusBattle = 2;
        private const int PlayerStatusDungeonEntry = 3;
        private const int BattleTypeSolo = 0;
        private const int BattleTypeRaid = 1;

        /// <summary>The open rooms of all players, by id.</summary>
        private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        private int lastRoomId;
        private int lastBattleId;

        private class Room
        {
            public JsonObject entry;
            public DateTime created;
        }

        partial void MapDungeons()
        {
            // Maps: every region, and the dungeons of one region.
            UserGet("/api/maps.json", (ctx, user) => Ok(new JsonObject { ["regions"] = Seed("dungeons", "regions") }));

            UserGet("/api/maps/dungeons.json", (ctx, user) =>
            {
                var region = QueryInt(ctx, "region_code");
                var list = DungeonLists().FirstOrDefault(l => (int)l["region_code"] == region && region != 0);
                return list == null ? Error("地域が見つかりません。") : Ok(new JsonObject { ["dungeons"] = DungeonsOf(list) });
            });

            // The tab list, solo or (with multi) multi-play, with the first tab's regions or dungeons.
            UserGet("/api/dungeons", (ctx, user) =>
            {
                var multi = ctx.Request.Query.ContainsKey("multi");
                var tabs = DungeonTabs(multi);
                var first = (int)tabs[0]["code"];
                var body = new JsonObject
                {
                    ["dungeon_tabs"] = tabs,
                    ["regions"] = RegionsOf(first),
                    ["dungeons"] = DungeonsOf(DungeonLists().FirstOrDefault(l => (int)l["dungeon_tab_code"] == first && (int)l["region_code"] == 0))
                };
                return Ok(WithPlayerAndItems(body, user));
            });

            UserGet("/api/dungeons/{code:int}", (ctx, user) =>
            {
                var dungeon = FindDungeon(RouteInt(ctx, "code"));
                return dungeon == null ? Error("ダンジョンが見つかりません。") : Ok(dungeon);
            });

            UserGet("/api/dungeons/region_list", (ctx, user) =>
            {
                var tab = QueryInt(ctx, "dungeon_tab_code");
                if (!DungeonLists().Any(l => (int)l["dungeon_tab_code"] == tab))
                {
                    return Error("タブが見つかりません。");
                }
                return Ok(new JsonObject { ["regions"] = RegionsOf(tab), ["shikihime_dungeons_num"] = 0 });
            });

            UserGet("/api/dungeons/dungeon_list", (ctx, user) =>
            {
                var tab = QueryInt(ctx, "dungeon_tab_code");
                var region = QueryInt(ctx, "region_code");
                var list = DungeonLists().FirstOrDefault(l => (int)l["dungeon_tab_code"] == tab && (int)l["region_code"] == region);
                return list == null ? Error("ダンジョンが見つかりません。") : Ok(new JsonObject { ["dungeons"] = DungeonsOf(list) });
            });

            UserGet("/api/dungeons/{code:int}/detail", (ctx, user) =>
            {
                var code = RouteInt(ctx, "code");
                var dungeon = FindDungeon(code);
                if (dungeon == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["reward"] = dungeon["reward"].DeepClone(),
                    ["drops"] = seed["dungeons"]["drops"][code.ToString()]?.DeepClone() ?? new JsonArray(),
                    ["dungeon_achievements"] = dungeon["dungeon_achievements"].DeepClone(),
                    ["death_timer_turn"] = (int)dungeon["death_timer_turn"]
                });
            });

            // The list that a dungeon is in (show_dungeons) or the region list of its tab (show_regions).
            UserGet("/api/dungeons/show_dungeons", (ctx, user) => ShowDungeons(ctx, user, true));
            UserGet("/api/dungeons/show_regions", (ctx, user) => ShowDungeons(ctx, user, false));

            UserGet("/api/dungeons/{code:int}/supports", (ctx, user) =>
            {
                if (FindDungeon(RouteInt(ctx, "code")) == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                return Ok(new JsonObject { ["supports"] = Seed("dungeons", "supports"), ["npcs"] = Seed("dungeons", "npcs") });
            });

            UserGet("/api/dungeons/tips", (ctx, user) =>
            {
                if (ctx.Request.Query.ContainsKey("dungeon_code") && FindDungeon(QueryInt(ctx, "dungeon_code")) == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                return Ok(new JsonObject { ["tips"] = Seed("dungeons", "tips") });
            });

            UserPost("/api/dungeons/{code:int}/delegate_clear", (ctx, user, p) =>
            {
                var dungeon = FindDungeon(RouteInt(ctx, "code"));
                return dungeon == null ? Error("ダンジョンが見つかりません。") : Ok(Result(user, dungeon, (int?)p["deck_id"] ?? 0));
            });

            // A story dungeon: the result carries the story to play, the dungeon's before_story_code.
            UserPost("/api/dungeons/start_story", (ctx, user, p) =>
            {
                var dungeon = FindDungeon((int?)p["dungeon_code"] ?? 0);
                if (dungeon == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                var result = Result(user, dungeon, 0);
                result["story_code"] = (int)dungeon["before_story_code"];
                return Ok(result);
            });

            // Solo battles: the battle server to connect to is the battle stand-in on this server.
            UserPost("/api/solo_battles/start.json", (ctx, user, p) => StartSolo(user, p));
            UserPost("/api/dungeons/start_battle", (ctx, user, p) => StartSolo(user, p));

            // Stamina and raid points: the player's gauges and the items as they are (no recovery rules here).
            UserPost("/api/players/buy_stamina", (ctx, user, p) => Gauges(user, p));
            UserPost("/api/players/buy_raid_point", (ctx, user, p) => Gauges(user, p));

            MapRooms();
        }

        private void MapRooms()
        {
            UserGet("/api/dungeon_entries", (ctx, user) =>
            {
                lock (rooms)
                {
                    var open = rooms.Values.Where(r => (bool)r.entry["public_flg"] && FreeSeat(r) != null);
                    return Ok(new JsonObject { ["dungeon_entries"] = new JsonArray(open.Select(r => (JsonNode)EntryReply(r)).ToArray()) });
                }
            });

            UserPost("/api/dungeon_entries/{id:int}", (ctx, user, p) =>
            {
                lock (rooms)
                {
                    var room = rooms.GetValueOrDefault(RouteInt(ctx, "id"));
                    return room == null ? Error("部屋が見つかりません。") : Ok(new JsonObject { ["dungeon_entry"] = EntryReply(room) });
                }
            });

            UserGet("/api/dungeon_entries/new", (ctx, user) =>
            {
                var dungeon = FindDungeon(QueryInt(ctx, "dungeon_code"));
                if (dungeon == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                return Ok(new JsonObject { ["dungeon"] = dungeon, ["chat_groups"] = ChatGroupsOf(user) });
            });

            // A new room: the owner's seat taken, the settings as sent.
            UserPost("/api/dungeon_entries", (ctx, user, p) =>
            {
                var dungeon = FindDungeon((int?)p["dungeon_code"] ?? 0);
                if (dungeon == null)
                {
                    return Error("ダンジョンが見つかりません。");
                }
                lock (rooms)
                {
                    var id = ++lastRoomId;
                    var room = new Room
                    {
                        created = DateTime.UtcNow,
                        entry = new JsonObject
                        {
                            ["id"] = id,
                            ["dungeon"] = dungeon,
                            ["owner"] = Seat(user),
                            ["member1"] = Seed("dungeon_entries", "empty_seat"),
                            ["member2"] = Seed("dungeon_entries", "empty_seat"),
                            ["member3"] = Seed("dungeon_entries", "empty_seat"),
                            ["public_flg"] = (bool?)p["public_flg"] ?? false,
                            ["room_num"] = id.ToString("D6"),
                            ["chat_groups"] = ChatGroupsOf(user),
                            ["sent_chat_group_ids"] = p["chat_group_ids"]?.DeepClone() ?? new JsonArray()
                        }
                    };
                    rooms[id] = room;
                    return Ok(new JsonObject { ["dungeon_entry"] = EntryReply(room) });
                }
            });

            // Joins a public room of the dungeon, or the room of the number or id; the change is published.
            UserPost("/api/dungeon_entries/join", (ctx, user, p) =>
            {
                lock (rooms)
                {
                    Room room;
                    if (p["dungeon_code"] != null)
                    {
                        room = rooms.Values.FirstOrDefault(r => (int)r.entry["dungeon"]["code"] == (int)p["dungeon_code"] && (bool)r.entry["public_flg"] && FreeSeat(r) != null);
                        if (room == null)
                        {
                            return Error("参加できる部屋がありません。");
                        }
                    }
                    else
                    {
                        room = FindRoom(p);
                        if (room == null)
                        {
                            return Error("部屋が見つかりません。");
                        }
                        if (FreeSeat(room) == null)
                        {
                            return Error("部屋が満員です。");
                        }
                    }
                    room.entry[FreeSeat(room)] = Seat(user);
                    PublishRoom(room);
                    var reply = Ok(new JsonObject { ["dungeon_entry"] = EntryReply(room) });
                    if (FreeSeat(room) == null)
                    {
                        // Four players: the room's battle starts.
                        StartRoom(room);
                    }
                    return reply;
                }
            });

            UserGet("/api/dungeon_entries/check", (ctx, user) =>
            {
                var p = new JsonObject();
                foreach (var key in new[] { "room_num", "id" }.Where(k => ctx.Request.Query.ContainsKey(k)))
                {
                    p[key] = key == "id" ? QueryInt(ctx, key) : ctx.Request.Query[key].ToString();
                }
                lock (rooms)
                {
                    return FindRoom(p) == null ? Error("部屋が見つかりません。") : Ok(new JsonObject());
                }
            });

            UserPost("/api/dungeon_entries/make_public", (ctx, user, p) => InRoom(user, room =>
            {
                room.entry["public_flg"] = true;
                PublishRoom(room);
            }));

            UserPost("/api/dungeon_entries/notify_chat_groups", (ctx, user, p) => InRoom(user, room =>
            {
                var sent = room.entry["sent_chat_group_ids"].AsArray();
                foreach (var id in (p["chat_group_ids"]?.AsArray() ?? new JsonArray()).Select(i => (int)i).Where(i => !sent.Any(s => (int)s == i)))
                {
                    sent.Add(id);
                }
                PublishRoom(room);
            }));

            UserGet("/api/dungeon_entries/status", (ctx, user) =>
            {
                var player = user.player.DeepClone().AsObject();
                lock (rooms)
                {
                    var room = RoomOf(user);
                    if (room != null)
                    {
                        player["status"] = PlayerStatusDungeonEntry;
                        player["dungeon_entry"] = EntryReply(room);
                    }
                }
                return Ok(player);
            });

            // The player's seat is freed and the others move up; an empty room is closed.
            UserPost("/api/dungeon_entries/leave", (ctx, user, p) => InRoom(user, room =>
            {
                var seats = new[] { "owner", "member1", "member2", "member3" };
                var left = seats.Select(s => room.entry[s]).Where(s => (int)s["id"] != 0 && (int)s["id"] != (int)user.player["id"]).Select(s => s.DeepClone()).ToList();
                for (var i = 0; i < seats.Length; i++)
                {
                    room.entry[seats[i]] = i < left.Count ? left[i] : Seed("dungeon_entries", "empty_seat");
                }
                if (left.Count == 0)
                {
                    rooms.Remove((int)room.entry["id"]);
                }
                else
                {
                    PublishRoom(room);
                }
            }));

            UserPost("/api/dungeon_entries/start_battle", (ctx, user, p) => InRoom(user, StartRoom));
        }

        private static int QueryInt(HttpContext ctx, string key)
        {
            return int.TryParse(ctx.Request.Query[key].ToString(), out var value) ? value : 0;
        }

        private static int RouteInt(HttpContext ctx, string key)
        {
            return int.Parse(ctx.Request.RouteValues[key].ToString());
        }

        private IEnumerable<JsonNode> DungeonLists()
        {
            return seed["dungeons"]["lists"].AsArray();
        }

        private JsonObject FindDungeon(int code)
        {
            return seed["dungeons"]["dungeons"].AsArray().FirstOrDefault(d => (int)d["code"] == code)?.DeepClone().AsObject();
        }

        private JsonArray DungeonTabs(bool multi)
        {
            var codes = seed["dungeons"][multi ? "multi_dungeon_tab_codes" : "solo_dungeon_tab_codes"].AsArray().Select(c => (int)c).ToList();
            return new JsonArray(seed["dungeons"]["dungeon_tabs"].AsArray().Where(t => codes.Contains((int)t["code"])).Select(t => t.DeepClone()).ToArray());
        }

        private JsonArray RegionsOf(int tab)
        {
            var codes = DungeonLists().Where(l => (int)l["dungeon_tab_code"] == tab).Select(l => (int)l["region_code"]).ToList();
            return new JsonArray(seed["dungeons"]["regions"].AsArray().Where(r => codes.Contains((int)r["code"])).Select(r => r.DeepClone()).ToArray());
        }

        private JsonArray DungeonsOf(JsonNode list)
        {
            var codes = list == null ? new List<int>() : list["dungeon_codes"].AsArray().Select(c => (int)c).ToList();
            return new JsonArray(codes.Select(c => (JsonNode)FindDungeon(c)).ToArray());
        }

        private JsonObject WithPlayerAndItems(JsonObject body, User user)
        {
            body["items"] = StaminaItems(user);
            body["player"] = user.player.DeepClone();
            body["dungeon_skip_ticket"] = Seed("dungeons", "dungeon_skip_ticket");
            return body;
        }

        private string ShowDungeons(HttpContext ctx, User user, bool withDungeons)
        {
            var code = QueryInt(ctx, "dungeon_code");
            var list = DungeonLists().FirstOrDefault(l => l["dungeon_codes"].AsArray().Any(c => (int)c == code));
            if (list == null)
            {
                return Error("ダンジョンが見つかりません。");
            }
            var tab = (int)list["dungeon_tab_code"];
            var multi = seed["dungeons"]["multi_dungeon_tab_codes"].AsArray().Any(c => (int)c == tab);
            return Ok(WithPlayerAndItems(new JsonObject
            {
                ["multi_flg"] = multi,
                ["dungeon_tabs"] = DungeonTabs(multi),
                ["dungeon_tab_code"] = tab,
                ["regions"] = RegionsOf(tab),
                ["region_code"] = (int)list["region_code"],
                ["dungeons"] = withDungeons ? DungeonsOf(list) : new JsonArray()
            }, user));
        }

        /// <summary>A dungeon's result: the player as it is (before and after alike), the dungeon's reward.</summary>
        private JsonObject Result(User user, JsonObject dungeon, int deckId)
        {
            var result = Seed("dungeons", "result").AsObject();
            var player = user.player.DeepClone().AsObject();
            var status = new JsonObject
            {
                ["stamina"] = (int)player["stamina"]["stamina"],
                ["max_stamina"] = (int)player["stamina"]["max_stamina"],
                ["rank"] = (int)player["rank"]["rank"],
                ["exp"] = (int)player["rank"]["exp"],
                ["next_exp"] = (int)player["rank"]["next_exp"]
            };
            player["before"] = status;
            player["after"] = status.DeepClone();
            player["reward_exp"] = 0;
            result["player"] = player;
            result["clear_reward"] = dungeon["reward"].DeepClone();
            result["dungeon_code"] = (int)dungeon["code"];
            result["dungeon_achievements"] = dungeon["dungeon_achievements"].DeepClone();
            result["current_deck_id"] = deckId;
            result["dungeon_skip_ticket"] = Seed("dungeons", "dungeon_skip_ticket");
            return result;
        }

        private string StartSolo(User user, JsonObject p)
        {
            var dungeon = FindDungeon((int?)p["dungeon_code"] ?? 0);
            return dungeon == null ? Error("ダンジョンが見つかりません。") : Ok(JoinBattle(user, Battle(dungeon, BattleTypeSolo), dungeon));
        }

        /// <summary>The player is in the battle until its result is taken; the result names the battle's dungeon.</summary>
        private JsonObject JoinBattle(User user, JsonObject battle, JsonNode dungeon)
        {
            user.player["battle"] = battle.DeepClone();
            State(user, "battle_results")["battle_result"]["dungeon_code"] = (int)dungeon["code"];
            return battle;
        }

        /// <summary>A battle on the battle stand-in at ws://host/battle.</summary>
        private JsonObject Battle(JsonNode dungeon, int battleType)
        {
            return new JsonObject
            {
                ["id"] = Interlocked.Increment(ref lastBattleId),
                ["server"] = Url.Replace("http", "ws") + "/battle",
                ["battle_type"] = battleType,
                ["region_name"] = "",
                ["dungeon_name"] = (string)dungeon["name"]
            };
        }

        private string Gauges(User user, JsonObject p)
        {
            if (p["item_code"] != null && !StaminaItems(user).Any(i => (int)i["code"] == (int)p["item_code"]))
            {
                return Error("アイテムが見つかりません。");
            }
            return Ok(new JsonObject
            {
                ["items"] = StaminaItems(user),
                ["charge_point"] = user.player["charge_point"].DeepClone(),
                ["stamina"] = user.player["stamina"].DeepClone(),
                ["raid_point"] = user.player["raid_point"].DeepClone()
            });
        }

        /// <summary>The chat groups the player is a member of, as a room lists them.</summary>
        private JsonArray ChatGroupsOf(User user)
        {
            return new JsonArray(chatGroups.Where(g => SocialHas(g["member_ids"], user)).Select(g => (JsonNode)new JsonObject { ["id"] = (int)g["id"], ["name"] = (string)g["name"] }).ToArray());
        }

        private JsonObject Seat(User user)
        {
            return new JsonObject
            {
                ["id"] = (int)user.player["id"],
                ["rank"] = (int)user.player["rank"]["rank"],
                ["title"] = user.player["title"]?.DeepClone() ?? Seed("dungeon_entries", "no_title"),
                ["name"] = (string)user.player["name"]
            };
        }

        private static string FreeSeat(Room room)
        {
            return new[] { "member1", "member2", "member3" }.FirstOrDefault(s => (int)room.entry[s]["id"] == 0);
        }

        private Room FindRoom(JsonObject p)
        {
            if (p["room_num"] != null)
            {
                return rooms.Values.FirstOrDefault(r => (string)r.entry["room_num"] == (string)p["room_num"]);
            }
            return p["id"] != null ? rooms.GetValueOrDefault((int)p["id"]) : null;
        }

        private Room RoomOf(User user)
        {
            return rooms.Values.FirstOrDefault(r => new[] { "owner", "member1", "member2", "member3" }.Any(s => (int)r.entry[s]["id"] == (int)user.player["id"]));
        }

        private string InRoom(User user, Action<Room> action)
        {
            lock (rooms)
            {
                var room = RoomOf(user);
                if (room == null)
                {
                    return Error("部屋に参加していません。");
                }
                action(room);
                return Ok(new JsonObject());
            }
        }

        private JsonObject EntryReply(Room room)
        {
            var entry = room.entry.DeepClone().AsObject();
            entry["elapsed_seconds"] = (int)(DateTime.UtcNow - room.created).TotalSeconds;
            return entry;
        }

        private void PublishRoom(Room room)
        {
            Publish("/dungeon_entries/" + room.entry["id"], new JsonObject { ["type"] = "change_dungeon_entry", ["dungeon_entry"] = EntryReply(room) });
        }

        /// <summary>The room's battle starts: its players' status is that battle, it is published to them, and the room is closed.</summary>
        private void StartRoom(Room room)
        {
            var battle = Battle(room.entry["dungeon"], BattleTypeRaid);
            foreach (var member in new[] { "owner", "member1", "member2", "member3" }.Select(s => SocialUser((int)room.entry[s]["id"])).Where(u => u != null))
            {
                member.player["status"] = PlayerStatusBattle;
                JoinBattle(member, battle, room.entry["dungeon"]);
            }
            Publish("/dungeon_entries/" + room.entry["id"], new JsonObject { ["type"] = "dungeon_entry_start_battle", ["battle"] = battle });
            rooms.Remove((int)room.entry["id"]);
        }
    }
}
