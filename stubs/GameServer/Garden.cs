// Stand-in for the game's server: the garden (rooms, objects and units with their places, background, floor, wall, name; visits).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public partial class Server
    {
        partial void MapGarden()
        {
            UserGet("/api/gardens", (ctx, user) =>
            {
                var garden = Garden(user);
                return Ok(GardenReply(garden, CurrentRoom(garden)));
            });

            // A room of any player, by its id: a visit.
            UserGet("/api/gardens/{id:int}", (ctx, user) =>
            {
                var id = int.Parse((string)ctx.Request.RouteValues["id"]);
                foreach (var owner in users.Values.ToList())
                {
                    var garden = Garden(owner);
                    var room = FindById(garden["gardens"], id);
                    if (room != null)
                    {
                        return Ok(GardenReply(garden, room));
                    }
                }
                return Error("庭が見つかりません。");
            });

            GardenPost("/api/gardens/put_object", (garden, room, p) =>
            {
                var obj = FindById(garden["garden_objects"], p["garden_object_id"]);
                if (obj == null)
                {
                    return Error("置物が見つかりません。");
                }
                PlaceObject(garden, room, obj, p);
                return Ok(obj.DeepClone());
            });

            GardenPost("/api/gardens/remove_object", (garden, room, p) =>
            {
                var obj = FindById(garden["garden_objects"], p["garden_object_id"]);
                if (obj == null)
                {
                    return Error("置物が見つかりません。");
                }
                Unplace(garden, "garden_object_ids", (int)obj["id"]);
                return Ok(new JsonObject { ["removed_object_id"] = (int)obj["id"] });
            });

            GardenPost("/api/gardens/put_unit", (garden, room, p) =>
            {
                var unit = FindById(garden["units"], p["unit_id"]);
                if (unit == null)
                {
                    return Error("式姫が見つかりません。");
                }
                PlaceUnit(garden, room, unit, p);
                return Ok(unit.DeepClone());
            });

            GardenPost("/api/gardens/remove_unit", (garden, room, p) =>
            {
                var unit = FindById(garden["units"], p["unit_id"]);
                if (unit == null)
                {
                    return Error("式姫が見つかりません。");
                }
                Unplace(garden, "unit_ids", (int)unit["id"]);
                return Ok(new JsonObject { ["removed_unit_id"] = (int)unit["id"] });
            });

            // Only rooms and items the player holds: the new positions of each, placed in the current room.
            GardenPost("/api/gardens/put_objects", (garden, room, p) =>
            {
                var units = (p["units"]?.AsArray() ?? new JsonArray()).Select(u => (param: u, vo: FindById(garden["units"], u["unit_id"]))).ToList();
                var objs = (p["garden_objects"]?.AsArray() ?? new JsonArray()).Select(o => (param: o, vo: FindById(garden["garden_objects"], o["garden_object_id"]))).ToList();
                if (units.Any(u => u.vo == null) || objs.Any(o => o.vo == null))
                {
                    return Error("置物が見つかりません。");
                }
                units.ForEach(u => PlaceUnit(garden, room, u.vo, u.param));
                objs.ForEach(o => PlaceObject(garden, room, o.vo, o.param));
                return Ok(CurrentGarden(garden, room));
            });

            GardenPost("/api/gardens/change_garden", (garden, room, p) =>
            {
                var next = FindById(garden["gardens"], p["garden_id"]);
                if (next == null)
                {
                    return Error("庭が見つかりません。");
                }
                garden["current_garden_id"] = (int)next["id"];
                return Ok(GardenReply(garden, next));
            });

            GardenChange("/api/gardens/change_background", "garden_backgrounds", "garden_background_id", "背景が見つかりません。");
            GardenChange("/api/gardens/change_floor", "garden_floors", "garden_floor_id", "床が見つかりません。");
            GardenChange("/api/gardens/change_wall", "garden_walls", "garden_wall_id", "壁紙が見つかりません。");

            GardenPost("/api/gardens/change_name", (garden, room, p) =>
            {
                room["name"] = (string)p["new_name"];
                return Ok(new JsonObject { ["new_name"] = (string)p["new_name"] });
            });

            // The current room is emptied of its objects and units.
            GardenPost("/api/gardens/reset_garden", (garden, room, p) =>
            {
                room["garden_object_ids"] = new JsonArray();
                room["unit_ids"] = new JsonArray();
                return Ok(CurrentGarden(garden, room));
            });

            // No level rules: the objects, currencies and items come back as they are.
            GardenPost("/api/gardens/level_up_object", (garden, room, p) =>
            {
                if (FindById(garden["garden_objects"], p["garden_object_id"]) == null)
                {
                    return Error("置物が見つかりません。");
                }
                return Ok(new JsonObject
                {
                    ["garden_objects"] = garden["garden_objects"].DeepClone(),
                    ["currencies"] = garden["currencies"].DeepClone(),
                    ["upgradable_items"] = garden["upgradable_items"].DeepClone()
                });
            });

            // What the seed says the object gives; an object with nothing to give is an error.
            GardenPost("/api/gardens/get_products_from_object", (garden, room, p) =>
            {
                var obj = FindById(garden["garden_objects"], p["garden_object_id"]);
                var product = obj == null ? null : seed["gardens"]["products"][((int)obj["id"]).ToString()];
                if (product == null)
                {
                    return Error("収穫できるものがありません。");
                }
                return Ok(new JsonObject
                {
                    ["product_name"] = (string)product["product_name"],
                    ["num"] = (int)product["num"],
                    ["garden_object"] = obj.DeepClone(),
                    ["currency"] = garden["currencies"].DeepClone()
                });
            });
        }

        /// <summary>
        /// The user's garden, made from the seed on first use; its rooms get ids of their own
        /// (player id * 100 + the seed's id), as a real server's rows would, so that a visit finds them.
        /// </summary>
        private JsonNode Garden(User user)
        {
            if (!user.state.ContainsKey("gardens"))
            {
                var garden = State(user, "gardens");
                var offset = (int)user.player["id"] * 100;
                foreach (var room in garden["gardens"].AsArray())
                {
                    room["id"] = offset + (int)room["id"];
                }
                garden["current_garden_id"] = offset + (int)garden["current_garden_id"];
                garden.AsObject().Remove("products");
            }
            return user.state["gardens"];
        }

        private static JsonNode CurrentRoom(JsonNode garden)
        {
            return FindById(garden["gardens"], garden["current_garden_id"]);
        }

        /// <summary>The whole garden, as GardenVO reads it, with this room as the current one.</summary>
        private static JsonObject GardenReply(JsonNode garden, JsonNode room)
        {
            var body = garden.DeepClone().AsObject();
            body.Remove("current_garden_id");
            body["current_garden"] = CurrentGarden(garden, room);
            return body;
        }

        private static JsonObject CurrentGarden(JsonNode garden, JsonNode room)
        {
            Func<string, string, JsonArray> placed = (list, ids) => new JsonArray(garden[list].AsArray()
                .Where(i => room[ids].AsArray().Any(id => (int)id == (int)i["id"])).Select(i => i.DeepClone()).ToArray());
            return new JsonObject
            {
                ["id"] = (int)room["id"],
                ["name"] = (string)room["name"],
                ["max_units_num"] = (int)room["max_units_num"],
                ["max_objects_num"] = (int)room["max_objects_num"],
                ["garden_type"] = (int)room["garden_type"],
                ["garden_code"] = (int)room["garden_code"],
                ["units"] = placed("units", "unit_ids"),
                ["garden_objects"] = placed("garden_objects", "garden_object_ids"),
                ["garden_background"] = FindById(garden["garden_backgrounds"], room["garden_background_id"])?.DeepClone(),
                ["garden_floor"] = FindById(garden["garden_floors"], room["garden_floor_id"])?.DeepClone(),
                ["garden_wall"] = FindById(garden["garden_walls"], room["garden_wall_id"])?.DeepClone()
            };
        }

        private static JsonNode FindById(JsonNode list, JsonNode id)
        {
            return id == null ? null : list.AsArray().FirstOrDefault(i => (int)i["id"] == (int)id);
        }

        /// <summary>An object or unit stands in one room at a time, at the place sent.</summary>
        private static void PlaceObject(JsonNode garden, JsonNode room, JsonNode obj, JsonNode p)
        {
            obj["x"] = p["x"].DeepClone();
            obj["y"] = p["y"].DeepClone();
            obj["flip"] = (bool)p["flip"];
            obj["garden_code"] = (int)room["garden_code"];
            Unplace(garden, "garden_object_ids", (int)obj["id"]);
            room["garden_object_ids"].AsArray().Add((int)obj["id"]);
        }

        private static void PlaceUnit(JsonNode garden, JsonNode room, JsonNode unit, JsonNode p)
        {
            unit["x"] = p["x"].DeepClone();
            unit["y"] = p["y"].DeepClone();
            Unplace(garden, "unit_ids", (int)unit["id"]);
            room["unit_ids"].AsArray().Add((int)unit["id"]);
        }

        private static void Unplace(JsonNode garden, string ids, int id)
        {
            foreach (var room in garden["gardens"].AsArray())
            {
                var node = room[ids].AsArray().FirstOrDefault(i => (int)i == id);
                if (node != null)
                {
                    room[ids].AsArray().Remove(node);
                }
            }
        }

        /// <summary>A garden path that posts: the user's garden and current room, and the posted JSON.</summary>
        private void GardenPost(string path, Func<JsonNode, JsonNode, JsonObject, string> handler)
        {
            UserPost(path, (ctx, user, p) =>
            {
                var garden = Garden(user);
                return handler(garden, CurrentRoom(garden), p);
            });
        }

        /// <summary>The current room takes one of the player's backgrounds, floors or walls; the reply is that one.</summary>
        private void GardenChange(string path, string list, string key, string notFound)
        {
            GardenPost(path, (garden, room, p) =>
            {
                var item = FindById(garden[list], p[key]);
                if (item == null)
                {
                    return Error(notFound);
                }
                room[key] = (int)item["id"];
                return Ok(item.DeepClone());
            });
        }
    }
}
