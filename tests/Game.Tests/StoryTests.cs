/*
 * Checks story and episode loading from the server, and the StoryUtil and EpisodeUtil rules that
 * the story and episode views rely on. These rules decide which scenes or lines play together,
 * which asset names load, text and slide speeds, background placement and the speaker plate. They
 * also split an episode line into text and commands. Tests that call the server sign in first, and
 * the story test restores the player's story progress both in the server JSON and in App.core. The
 * rest build SceneVO values and GameObjects by hand and destroy the objects when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Example;
using Jalriren.Cri;
using Scenes.Episode;
using Scenes.Story;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Story and episodes, and the rules in StoryUtil and EpisodeUtil that the playback rests on.</summary>
    [Collection("game")]
    public class StoryTests
    {
        private readonly GameFixture game;

        public StoryTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AStoryIsShownAndAddingItShowsInTheNextPlayerInit()
        {
            game.SignIn();
            // The server's story node, or null when the player has none, and the local story
            // object are both saved so the finally block can put them back.
            var progress = game.User.player["story"]?.DeepClone();
            var story = App.core.player.story;
            try
            {
                var vo = GameFixture.Await(App.proxy.story.ShowStory(1));

                var sent = game.server.LastRequest("/api/stories/show_story.json");
                Assert.Equal("POST", sent.method);
                Assert.Equal(1, (int)sent.body["code"]);
                Assert.Equal("旅立ち", vo.story.title);
                Assert.False(vo.skip_flg);
                // As StoryView.Play steps through it: a scene alone, or a choice with the rest of its group.
                Assert.Equal(new[] { 4 }, vo.story.NextScenes(4).Select(s => s.position));
                Assert.Equal(new[] { 5, 6 }, vo.story.NextScenes(5).Select(s => s.position));
                // Position 10 has no scene, so the list comes back empty rather than failing.
                Assert.Empty(vo.story.NextScenes(10));
                // As StoryScene.LoadAssets loads them: each asset once.
                Assert.Equal(new[] { "story_bg/bg_village" }, vo.story.BgAssetNames);
                Assert.Equal(new[] { "illustration/c_101" }, vo.story.IllustrationAssetNames);

                AddStoryResVO added = null;
                Exception error = null;
                // AddStoryHistory reports through callbacks: added receives the reply, and error
                // would receive any failure.
                Assert.True(Player.Run(App.proxy.story.AddStoryHistory(1, true, v => added = v, e => error = e)));
                Assert.Null(error);
                var add = game.server.LastRequest("/api/stories/add_story.json").body;
                Assert.Equal(1, (int)add["code"]);
                Assert.True((bool)add["skipped"]);
                Assert.Equal(1, added.player.story.code);

                // Init reads the player again, so the story code and the button flags come from
                // the server after the add.
                Assert.Null(GameFixture.Run(p => App.proxy.player.Init(p)));
                Assert.Equal(1, App.core.player.story.code);
                Assert.True(App.core.player.story.dungeon_button);
                Assert.False(App.core.player.story.summon_button);
            }
            finally
            {
                game.User.player["story"] = progress;
                App.core.player.story = story;
            }
        }

        [Fact]
        public void AnUnknownStoryCodeReachesTheCallerAsAnError()
        {
            game.SignIn();

            var error = Assert.ThrowsAny<Exception>(() => GameFixture.Await(App.proxy.story.ShowStory(999)));

            // The request is sent with the unknown code, and the server's error text comes back as
            // the exception message.
            Assert.Equal(999, (int)game.server.LastRequest("/api/stories/show_story.json").body["code"]);
            Assert.Equal("ストーリーが見つかりません。", error.Message);
        }

        [Fact]
        public void AnEpisodeIsShown()
        {
            game.SignIn();

            var vo = GameFixture.Await(App.proxy.episode.ShowEpisode(501)).episode;

            var sent = game.server.LastRequest("/api/episodes/show_episode.json");
            Assert.Equal("POST", sent.method);
            Assert.Equal(501, (int)sent.body["code"]);
            Assert.Equal(101, vo.unit_code);
            Assert.Equal("はじめての出会い", vo.title);
            // As EpisodeView.Play steps through it: a line alone, or with every line of its sync label.
            Assert.True(Assert.Single(vo.CurrentLines(0)).IsBgLine);
            Assert.Equal(new[] { "101", "102" }, vo.CurrentLines(1).Select(l => l.target_code));
            Assert.Empty(vo.CurrentLines(5));
            // As EpisodeScene.LoadAssets loads them: each asset once; a body only for a unit out of its default avatar.
            Assert.Equal(new[] { "episode_bg/room" }, vo.BgAssetNames);
            Assert.Equal(new[] { "char_chip/c_101", "char_chip/c_102" }, vo.ChipNames);
            // Only c_102 is listed, so c_101 gets no body asset.
            Assert.Equal(new[] { "char_chip_body/c_102" }, vo.ChipBodyNames);
        }

        [Fact]
        public void TheSceneSpeedAndTheCharacterSlideFollowTheirTypes()
        {
            // Worked values: Normal gives 2/60, SoSlow 4/60, TooQuick 0.02/60. They are compared
            // to five decimal places because they are floats.
            Assert.Equal(2f / 60, StoryUtil.GetTextSpeed(new SceneVO { speed_type = SceneVO.SpeedType.Normal }), 5);
            Assert.Equal(4f / 60, StoryUtil.GetTextSpeed(new SceneVO { speed_type = SceneVO.SpeedType.SoSlow }), 5);
            Assert.Equal(0.02f / 60, StoryUtil.GetTextSpeed(new SceneVO { speed_type = SceneVO.SpeedType.TooQuick }), 5);
            Assert.Equal(3f, StoryUtil.GetBgSpeed(new SceneVO { speed_type = SceneVO.SpeedType.Slow }));
            Assert.Equal(1f, StoryUtil.GetCharSpeed(new SceneVO { speed_type = SceneVO.SpeedType.Quick }));

            // Left of centre slides left, right of centre right, the centre not at all.
            var left = new SceneVO { char_position_type = SceneVO.CharPositionType.Left2 };
            var right = new SceneVO { char_position_type = SceneVO.CharPositionType.Right1 };
            var centre = new SceneVO { char_position_type = SceneVO.CharPositionType.Center };
            // Left2 slides -20, Right1 slides +20 and Center slides 0; the x values below equal
            // 100 plus those distances, giving 80, 120 and 100.
            Assert.Equal(new[] { -20f, 20f, 0f }, new[] { left, right, centre }.Select(StoryUtil.GetCharSlideDist));
            Assert.Equal(new[] { 80f, 120f, 100f }, new[] { left, right, centre }.Select(s => StoryUtil.GetCharSlideX(s, 100f)));

            // Characters and backgrounds are told apart by their asset folder.
            var chara = new GameObject(new SceneVO { speaker_code = "c_101" }.illustration_path);
            var bg = new GameObject(new SceneVO { content = "bg_village" }.bg_path);
            try
            {
                Assert.True(StoryUtil.IsChar(chara));
                Assert.False(StoryUtil.IsChar(bg));
                Assert.True(StoryUtil.IsBg(bg));
                Assert.False(StoryUtil.IsBg(chara));
            }
            finally
            {
                Object.Destroy(chara);
                Object.Destroy(bg);
            }
        }

        [Fact]
        public void ARightBackgroundGoesOnTheRightHalfAndLookingAroundItMovesTheStoryOn()
        {
            // As StoryScene.Init joins them: a right-half background fades in, then is looked around, then the story ends.
            var go = GameFixture.Prefab(typeof(StoryView), typeof(StoryBgCharView));
            try
            {
                // The bases are looked up by name, so the prefab must hold children with these
                // three names; each gets a CanvasGroup before the views run.
                var bases = new[] { "wholeBgBase", "leftBgBase", "rightBgBase" }.Select(n => go.transform.Find(n).gameObject).ToList();
                bases.ForEach(b => b.AddComponent<CanvasGroup>());
                var bgAsset = new GameObject("bg");
                // The asset object's child is named "Bg", and the asset object sits under the
                // view's transform.
                new GameObject("Bg").transform.SetParent(bgAsset.transform);
                bgAsset.transform.SetParent(go.transform);
                SceneVO Bg(int position, SceneVO.BgType type, SceneVO.SpeedType speed) => new SceneVO
                {
                    position = position, scene_type = SceneVO.SceneType.Bg, content = "bg_right", bg_type = type, speed_type = speed,
                    bg_position_type = SceneVO.BgPositionType.Right, sound = new SceneCriMasterVO { cuesheet = "" },
                };
                var story = new StoryVO { scenes = new List<SceneVO> { Bg(1, SceneVO.BgType.FadeIn, SceneVO.SpeedType.Instantly), Bg(2, SceneVO.BgType.LookAround, SceneVO.SpeedType.TooQuick) } };
                // The key is the story_bg/ folder plus the scene content "bg_right", matching the
                // name the views ask for.
                var assets = new Scenes.SceneAssets { { "story_bg/bg_right", bgAsset } };
                var finished = false;

                // StoryView is initialised with the finish callback and played from index 0 before
                // StoryBgCharView is initialised with the same story and assets.
                go.GetComponent<StoryView>().Init(story, assets, () => finished = true, go.AddComponent<CriStorySceneHandler>());
                go.GetComponent<StoryView>().Play(0);
                go.GetComponent<StoryBgCharView>().Init(story, assets);

                // The pump stops at its limit of 5 if the finish callback never runs.
                Assert.True(Player.PumpUntil(() => finished, 5), "the story did not move on past the look-around scene");
                // The right-half base holds the background prefab, and the whole-screen base holds
                // none.
                Assert.Equal("story_bg/bg_right", StoryUtil.GetBgPrefab(bases[2])?.name);
                Assert.Null(StoryUtil.GetBgPrefab(bases[0]));
            }
            finally
            {
                Object.Destroy(go);
            }
        }

        [Fact]
        public void TheSpeakerPlateShowsForANamedCharacterOrEnemyAndNotForTheNarrator()
        {
            var area = new GameObject("TextArea");
            try
            {
                var plate = new GameObject("SpeakerBg", typeof(Image));
                plate.transform.SetParent(area.transform);
                var speaker = new GameObject("Text", typeof(Text));
                speaker.transform.SetParent(plate.transform);
                var text = new GameObject("Serif", typeof(Text));
                text.transform.SetParent(area.transform);
                var textBgs = new List<GameObject> { new GameObject("CharBg"), new GameObject("NarratorBg"), new GameObject("EnemyBg") };
                textBgs.ForEach(b => b.transform.SetParent(area.transform));
                // The sprite and background lists are indexed alike: 0 character, 1 narrator, 2
                // enemy, as the assertions below show.
                var plateSprites = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };

                var enemy = new SceneVO { text_bg_type = SceneVO.TextBgType.Enemy, name = "鬼火" };
                StoryUtil.PrepareSpeaker(enemy, area, plateSprites, textBgs);
                StoryUtil.SetTextY(enemy, 100f, text.GetComponent<Text>());
                Assert.True(plate.activeSelf);
                Assert.Same(plateSprites[2], plate.GetComponent<Image>().sprite);
                Assert.Equal("鬼火", speaker.GetComponent<Text>().text);
                Assert.Equal(new[] { false, false, true }, textBgs.Select(b => b.activeSelf));
                Assert.Equal(100f, text.GetComponent<RectTransform>().anchoredPosition.y);

                // The narrator has no plate, and the text sits higher.
                var narrator = new SceneVO { text_bg_type = SceneVO.TextBgType.Narrator, name = "" };
                StoryUtil.PrepareSpeaker(narrator, area, plateSprites, textBgs);
                StoryUtil.SetTextY(narrator, 100f, text.GetComponent<Text>());
                Assert.False(plate.activeSelf);
                Assert.Equal(new[] { false, true, false }, textBgs.Select(b => b.activeSelf));
                // Narrator text sits at the given y plus monologOffsetY, here 100 +
                // monologOffsetY.
                Assert.Equal(100f + StoryUtil.monologOffsetY, text.GetComponent<RectTransform>().anchoredPosition.y);
            }
            finally
            {
                Object.Destroy(area);
            }
        }

        [Fact]
        public void AnEpisodeLineSplitsIntoTextAndCommandsAndACommandIntoItsOptions()
        {
            var content = "{show:101, x:120}はじめまして、(player)さん。{emote:heart, times:2}";

            var parts = EpisodeUtil.ParseLineContent(content);

            // Commands keep their braces, and the text between them stays one part, placeholder
            // included.
            Assert.Equal(new[] { "{show:101, x:120}", "はじめまして、(player)さん。", "{emote:heart, times:2}" }, parts);
            Assert.Equal(new[] { true, false, true }, parts.Select(EpisodeUtil.IsCommandContent));

            // The first pair names the command; only the options the command knows take the values sent.
            var show = EpisodeUtil.ParseCommandContent(parts[0]);
            // Each comma-separated pair is split at its colon and trimmed: " x:120" gives x and
            // 120.
            Assert.Equal(new[] { "show:101", "x:120" }, show.Select(kv => kv.Key + ":" + kv.Value));
            // ParseArgs keeps only the keys of the defaults: x takes 120, y keeps 0, and the show
            // key itself is dropped.
            var options = EpisodeUtil.ParseArgs(new Dictionary<string, string> { { "x", "0" }, { "y", "0" } }, show);
            Assert.Equal(new Dictionary<string, string> { { "x", "120" }, { "y", "0" } }, options);

            // times 2 replaces the default 1, bg stays normal, and the emote key is dropped.
            var emote = EpisodeUtil.ParseArgs(new Dictionary<string, string> { { "times", "1" }, { "bg", "normal" } }, EpisodeUtil.ParseCommandContent(parts[2]));
            Assert.Equal(new Dictionary<string, string> { { "times", "2" }, { "bg", "normal" } }, emote);
        }

        [Fact]
        public void AnEpisodeLineShowsItsTextWithoutCommandsAndWithThePlayersName()
        {
            game.SignIn();
            var name = App.core.player.name;
            try
            {
                // NormalizeText puts App.core.player.name in place of (player), so the name is set
                // here and restored in finally.
                App.core.player.name = "ゆうしゃ";

                var text = EpisodeUtil.ExtractText("{show:101, x:120}はじめまして、(player)さん。{emote:heart, times:2}");

                Assert.Equal("はじめまして、(player)さん。", text);
                Assert.Equal("はじめまして、ゆうしゃさん。", EpisodeUtil.NormalizeText(text));
                // A line made only of a command yields an empty string.
                Assert.Equal(string.Empty, EpisodeUtil.ExtractText("{walk:102, x:-80}"));
            }
            finally
            {
                App.core.player.name = name;
            }
        }

        [Fact]
        public void ASlashBeforeTheRubyStaysInTheText()
        {
            var ruby = GameFixture.Prefab(typeof(Shared.Ruby)).GetComponent<Shared.Ruby>();

            // A bracketed [base/reading] pair is reduced to its base text, while a slash outside
            // the brackets, as in 1/2, stays in the text.
            Assert.Equal("1/2の漢字", ruby.Init("1/2の[漢字/かんじ]"));
            Object.Destroy(ruby.gameObject);
        }
    }
}
