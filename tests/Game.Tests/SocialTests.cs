/*
 * Drives the game's friend, chat-group, profile and greeting calls through App.proxy against the
 * fixture's test server. Each test checks both the request the server recorded, through
 * LastRequest, and the value object the client parsed back. Every test signs in first, so
 * App.core.player is the signed-in player. Tests that need a second party make one with NewPlayer
 * and remove it from server.users in a finally block. The profile test restores the player's JSON
 * fields the same way, so the server state stays as the next test in the "game" collection expects
 * it. GameFixture.Await turns each proxy promise into its value, or throws its error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using Core.Faye.Message;
using Core.VO;
using Example;
using Xunit;

namespace Game.Tests
{
    /// <summary>Friends, chat and profile.</summary>
    [Collection("game")]
    public class SocialTests
    {
        /// <summary>
        /// The collection fixture is injected by xUnit and shared by every class in the "game"
        /// collection, so its server state outlives each test; tests undo whatever they add to it.
        /// </summary>
        private readonly GameFixture game;

        public SocialTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AFriendIsSearchedByProfileIdAppliedToAcceptedAndRemoved()
        {
            game.SignIn();
            // The signed-in player's id, used below as the target when the other player accepts
            // the application.
            var me = App.core.player.id;
            var other = game.NewPlayer("フレンド");
            var otherId = (int)other.player["id"];
            // The profile id is written straight into the other player's server-side JSON, so the
            // search can find it without a profile-id API call.
            other.player["profile_id"] = "123456789";
            try
            {
                var found = GameFixture.Await(App.proxy.friend.Search("123456789"));
                // Pins the request form: the id travels as a profile_id query parameter on the
                // path, not in a body.
                Assert.Equal("/api/friends/search_by_profile_id?profile_id=123456789", game.server.LastRequest("/api/friends/search_by_profile_id").path);
                Assert.Equal(otherId, found.id);
                Assert.Equal("フレンド", found.name);

                // The application uses found.id, taken from the search result, so this also proves
                // that the search's id is the one the application needs.
                var applied = GameFixture.Await(App.proxy.friend.AddApplication(found.id));
                Assert.Equal(otherId, (int)game.server.LastRequest("/api/friends/add_application").body["target_player_id"]);
                Assert.Contains(applied.application_players, f => f.id == otherId);

                // The acceptance is made from the other side with PostAs, which returns 0 here.
                // Accepting moves the applicant from application_players into friends, as the Get
                // below checks.
                Assert.Equal(0, game.PostAs(other, "/api/friends/accept_approval", new JsonObject { ["target_player_id"] = me }));
                var lists = GameFixture.Await(App.proxy.friend.Get());
                Assert.Contains(lists.friends, f => f.id == otherId);
                Assert.DoesNotContain(lists.application_players, f => f.id == otherId);

                // RemoveFriend answers with the updated lists themselves, so no further Get is
                // needed to see the removal.
                var removed = GameFixture.Await(App.proxy.friend.RemoveFriend(otherId));
                Assert.Equal(otherId, (int)game.server.LastRequest("/api/friends/remove_friend").body["target_player_id"]);
                Assert.DoesNotContain(removed.friends, f => f.id == otherId);
            }
            finally
            {
                // Removing the extra user by uuid keeps server.users at the count that other
                // tests, such as the uuid count check in StartTests, start from.
                game.server.users.Remove(other.uuid);
            }
        }

        [Fact]
        public void ASearchForAnUnknownProfileIdAnswersNone()
        {
            game.SignIn();

            // An unknown profile id comes back from Await as an exception whose Message is the
            // server's error text, compared literally below.
            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.friend.Search("000000000")));

            Assert.Equal("/api/friends/search_by_profile_id?profile_id=000000000", game.server.LastRequest("/api/friends/search_by_profile_id").path);
            Assert.Equal("プレイヤーが見つかりません。", error.Message);
        }

        [Fact]
        public void AMessageSentInAChatGroupReachesTheOtherMembersSubscription()
        {
            game.SignIn();
            var me = App.core.player.id;
            var other = game.NewPlayer("メンバー");
            var otherId = (int)other.player["id"];
            try
            {
                var group = GameFixture.Await(App.proxy.chat.CreateChatGroup()).chat_group;
                Assert.Equal("POST", game.server.LastRequest("/api/chat_groups").method);
                // A new group holds only its creator, so the member ids are exactly [me].
                Assert.Equal(new[] { me }, group.members.Select(m => m.id));

                var invited = GameFixture.Await(App.proxy.chat.InvitePlayers(group.id, new List<int> { otherId })).chat_group;
                // player_ids is sent as a JSON array even for one player; for an otherId of 7 the
                // body reads [7].
                Assert.Equal("[" + otherId + "]", game.server.LastRequest("/api/chat_groups/" + group.id + "/invite_players").body["player_ids"].ToJsonString());
                Assert.Contains(invited.members, m => m.id == otherId);

                // The other member listens on the group's channel, as its ChatScene would; the game sends.
                var channel = "/chat/group/" + group.id;
                // The subscription is opened before SendMessage so that the published message
                // arrives on it; the using declaration closes the socket when the try block ends.
                using var socket = game.Subscribe(channel);
                GameFixture.Await(App.proxy.chat.SendMessage(group.id, "こんにちは"));
                Assert.Equal("こんにちは", (string)game.server.LastRequest("/api/chat_groups/" + group.id + "/send_message").body["body"]);

                // The Faye envelope's data field holds the chat payload. It is serialised again
                // and parsed as ChatMessage to check its type, message type, body and sender.
                var message = GameFixture.Receive(socket, channel)["data"].ToJsonString().From<ChatMessage>();
                Assert.Equal("message", message.type);
                Assert.Equal(ChatMessageVO.MessageType.Text, message.chat_message.message_type);
                Assert.Equal("こんにちは", message.chat_message.body);
                Assert.Equal(me, message.chat_message.player.id);
            }
            finally
            {
                game.server.users.Remove(other.uuid);
            }
        }

        [Fact]
        public void ALeftChatGroupIsGoneFromTheList()
        {
            game.SignIn();
            var group = GameFixture.Await(App.proxy.chat.CreateChatGroup()).chat_group;
            // Seeing the group in the list before leaving proves that the leave removes it, rather
            // than the list never showing it.
            Assert.Contains(GameFixture.Await(App.proxy.chat.ChatGroupList()).chat_groups, g => g.id == group.id);

            GameFixture.Await(App.proxy.chat.LeaveChatGroup(group.id));

            Assert.Equal("POST", game.server.LastRequest("/api/chat_groups/" + group.id + "/leave").method);
            Assert.DoesNotContain(GameFixture.Await(App.proxy.chat.ChatGroupList()).chat_groups, g => g.id == group.id);
        }

        [Fact]
        public void ThePlayersNameCommentAndTitleChangeAndComeBackInTheProfile()
        {
            game.SignIn();
            var player = game.User.player;
            // A deep copy of the server-side player JSON, taken before the changes; the finally
            // block restores name, comment and title from it for later tests.
            var saved = player.DeepClone().AsObject();
            try
            {
                var name = GameFixture.Await(App.proxy.profile.ChangeName("新しい名前"));
                Assert.Equal("新しい名前", (string)game.server.LastRequest("/api/players/change_name").body["new_name"]);
                Assert.Equal("新しい名前", name.new_name);

                var comment = GameFixture.Await(App.proxy.profile.ChangeComment("よろしくお願いします"));
                Assert.Equal("よろしくお願いします", (string)game.server.LastRequest("/api/players/change_comment").body["comment"]);
                Assert.Equal("よろしくお願いします", comment.comment);

                var titles = GameFixture.Await(App.proxy.profile.Titles());
                // Picks a title other than the current one, or the first one when none is set, so
                // that the change is visible in the profile.
                var title = titles.titles.First(t => titles.title == null || t.id != titles.title.id);
                GameFixture.Await(App.proxy.profile.ChangeTitle(title.id));
                Assert.Equal(title.id, (int)game.server.LastRequest("/api/titles/change").body["id"]);

                var profile = GameFixture.Await(App.proxy.profile.Profile(App.core.player.id));
                Assert.Equal("/api/players/" + App.core.player.id + "/profile", game.server.LastRequest("/api/players/" + App.core.player.id + "/profile").path);
                // IsMine holds because the profile asked for has the signed-in player's own id.
                Assert.True(profile.IsMine);
                Assert.Equal("新しい名前", profile.player.name);
                Assert.Equal("よろしくお願いします", profile.comment);
                Assert.Equal(title.id, profile.player.title.id);
                Assert.Equal(title.name, profile.player.title.name);
            }
            finally
            {
                foreach (var key in new[] { "name", "comment", "title" })
                {
                    // A key that was absent before the test is removed, not set to null, so the
                    // player JSON returns to its exact former shape.
                    if (saved.ContainsKey(key))
                    {
                        // Cloned again because a JsonNode can have only one parent, and the saved
                        // node still belongs to saved.
                        player[key] = saved[key]?.DeepClone();
                    }
                    else
                    {
                        player.Remove(key);
                    }
                }
            }
        }

        [Fact]
        public void AGreetingStampIsSentAndDeleted()
        {
            game.SignIn();
            var me = App.core.player.id;
            var other = game.NewPlayer("あいさつ相手");
            var otherId = (int)other.player["id"];
            try
            {
                // Index 1 is the second stamp, so the server's stamp list must hold at least two.
                var stamp = GameFixture.Await(App.proxy.profile.Stamps()).stamps[1];
                var greeting = GameFixture.Await(App.proxy.profile.SendStampGreeting(otherId, stamp.stamp_code));
                var sent = game.server.LastRequest("/api/greetings/send_stamp").body;
                Assert.Equal(otherId, (int)sent["target_id"]);
                Assert.Equal(stamp.stamp_code, (int)sent["stamp_code"]);
                Assert.True(greeting.isStamp);
                Assert.Equal(stamp.graphic_code, greeting.stamp.graphic_code);
                Assert.Equal(me, greeting.sender.id);
                // The greeting shows on the receiver's profile, otherId, not on the sender's.
                Assert.Contains(GameFixture.Await(App.proxy.profile.Profile(otherId)).greetings, g => g.id == greeting.id);

                GameFixture.Await(App.proxy.profile.DeleteGreeting(greeting.id));

                Assert.Equal(greeting.id, (int)game.server.LastRequest("/api/greetings/delete").body["greeting_id"]);
                Assert.DoesNotContain(GameFixture.Await(App.proxy.profile.Profile(otherId)).greetings, g => g.id == greeting.id);
            }
            finally
            {
                game.server.users.Remove(other.uuid);
            }
        }
    }
}
