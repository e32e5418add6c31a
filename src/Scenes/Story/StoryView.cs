/*
 * Plays a story as a sequence of scene records, driving text, choices, title cards, characters,
 * backgrounds, effects, animations, cut-ins, screen covers, voice and BGM. Init must run first to
 * store the story, assets, finish callback and audio handler. Play then fetches the next scenes
 * from the story and starts a coroutine for them, and each stage ends in FinishScene. FinishScene
 * either chains straight into Play for scene types that advance on their own or waits for the next
 * button. The coroutine in co and the playing flag are shared across these paths, and Finish runs
 * once the story returns no more scenes.
 */
using Jalriren.Cri;
using Core;
using Core.VO;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
    public class StoryView : Core.BaseScript
    {
        [SerializeField]
        private GameObject animBase;

        [SerializeField]
        private GameObject textArea;

        [SerializeField]
        private Ruby ruby;

        [SerializeField]
        private UnityEngine.UI.Text text;

        [SerializeField]
        private List<Sprite> textSpeakerBgs;

        [SerializeField]
        private List<GameObject> textBgObjects;

        [SerializeField]
        private GameObject effectBase;

        [SerializeField]
        private List<GameObject> effects;

        [SerializeField]
        private Image cover;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Button textSkipButton;

        [SerializeField]
        private GameObject choice;

        [SerializeField]
        private List<Button> choiceButtons;

        [SerializeField]
        private Image nextArrow;

        [SerializeField]
        private StoryTitleView titleView;

        [SerializeField]
        public Button logButton;

        [SerializeField]
        private StoryLogView logView;

        /// <summary>
        /// Taken from this same GameObject in Init rather than assigned in the Inspector;
        /// background and character transitions go through it.
        /// </summary>
        private StoryBgCharView bgCharView;

        private CriStorySceneHandler _criStorySceneHandler;

        private SceneAssets assets;
        private Action onFinish;
        private StoryVO storyVO;
        /// <summary>
        /// Position of the last scene played; Play either jumps to a given position or advances
        /// from this one.
        /// </summary>
        private int currentPosition;

        /// <summary>
        /// Scenes returned for the current position; for a choice they are the options, otherwise
        /// only the first one is played.
        /// </summary>
        [HideInInspector]
        public List<SceneVO> sceneVOs;

        /// <summary>
        /// Scene being played; most methods read it, and IsAutoPlay and IsShowArrow decide from it
        /// how FinishScene continues.
        /// </summary>
        [HideInInspector]
        public SceneVO sceneVO;

        /// <summary>
        /// True from Play until FinishScene; OnClickNext ignores clicks while it is true and
        /// OnClickTextSkip only acts while it is true.
        /// </summary>
        private bool playing;
        /// <summary>
        /// Coroutine that FinishScene and Dispose stop; PlayScene replaces it with the typing
        /// coroutine for text scenes.
        /// </summary>
        private System.Collections.IEnumerator co;

        /// <summary>
        /// Cut-in instance that stays on screen after its scene finishes, until the next click or
        /// Dispose destroys it.
        /// </summary>
        private GameObject cutInEffect;

        /// <summary>
        /// The text's original anchored Y, captured in Init so StoryUtil.SetTextY can position the
        /// text relative to it for each scene.
        /// </summary>
        private float defaultTextY;

        /// <summary>
        /// Must run before Play: stores the story and callbacks and wires the next, skip and log
        /// buttons.
        /// </summary>
        public void Init(StoryVO storyVO, SceneAssets assets, Action onFinish, CriStorySceneHandler criStorySceneHandler)
        {
            bgCharView = GetComponent<StoryBgCharView>();
            _criStorySceneHandler = criStorySceneHandler;

            this.storyVO = storyVO;
            this.assets = assets;
            this.onFinish = onFinish;

            nextButton.SetListener(OnClickNext);
            textSkipButton.SetListener(OnClickTextSkip);

            logButton.SetListener(() => {
                logView.Show();
            });
            logView.Init();

            cutInEffect = null;
            defaultTextY = this.text.GetComponent<RectTransform>().anchoredPosition.y;
        }

        /// <summary>
        /// Stops any running scene coroutine and destroys a lingering cut-in so nothing keeps
        /// running after the view is released.
        /// </summary>
        public override void Dispose()
        {
            assets = null;
            onFinish = null;
            if (co != null)
            {
                StopCoroutine(co);
                co = null;
            }
            if (cutInEffect != null)
            {
                Destroy(cutInEffect);
                cutInEffect = null;
            }
        }

        /// <summary>
        /// A positive nextPosition jumps there; zero or less advances by one. Example: at position
        /// 5, Play() asks the story for scenes at 6; if it returns scenes at positions 6, 7 and 8,
        /// currentPosition becomes 8, so the next plain Play() asks for 9.
        /// </summary>
        public void Play(int nextPosition = 0)
        {
            this.playing = true;

            // Hidden while the scene plays; FinishScene shows it again.
            nextButton.SetActive(false);

            if (nextPosition > 0)
            {
                this.currentPosition = nextPosition;
            }
            else
            {
                this.currentPosition++;
            }

            this.sceneVOs = storyVO.NextScenes(currentPosition);
            this.sceneVO = sceneVOs.FirstOrDefault();

            nextArrow.SetActive(false);

            // No scenes at this position ends the story through Finish.
            if (sceneVOs.Count == 0)
            {
                Finish();
                return;
            }

            currentPosition = sceneVOs.Last().position;

            // The first scene decides the whole group: a choice scene offers every returned scene
            // as an option, while any other type plays only the first.
            if (sceneVOs.First().IsChoiceScene)
            {
                co = PlayChoice();
            }
            else
            {
                co = PlayScene();
            }
            StartCoroutine(co);
        }

        /// <summary>
        /// Voice is skipped when the scene's sound names no cue sheet.
        /// </summary>
        private void PlayVoice()
        {
            if (this.sceneVO.sound.cuesheet != string.Empty)
            {
                _criStorySceneHandler.PlayVoice(sceneVO.sound);
            }
        }

        /// <summary>
        /// End stops the current BGM; any other play type starts the cue sheet named by content.
        /// One frame passes before FinishScene, which auto-advances for BGM scenes.
        /// </summary>
        private System.Collections.IEnumerator PlayBGM()
        {
            if (sceneVO.effect_play_type == SceneVO.EffectPlayType.End)
            {
                App.cri.bgm.Stop();

                yield return null;
            }
            else
            {
                App.cri.bgm.CueSheetPlay(this.sceneVO.content, autoPlay: true);
                yield return null;
            }

            FinishScene();
        }

        /// <summary>
        /// Fills up to choiceButtons.Count buttons from sceneVOs and hides the unused ones; scenes
        /// beyond the button count get no button. The coroutine then ends, and playback waits for
        /// OnClickChoice.
        /// </summary>
        private System.Collections.IEnumerator PlayChoice()
        {
            yield return new WaitForSeconds(sceneVOs.First().wait_sec_before);

            PlayVoice();

            this.choice.SetActive(true);

            for (int i = 0; i < choiceButtons.Count; i++)
            {
                // Clears listeners left from an earlier choice so a button cannot jump to an old
                // target.
                choiceButtons[i].onClick.RemoveAllListeners();
                if (sceneVOs.Count > i)
                {
                    // vo and choiceText are declared inside the loop body, so each listener
                    // captures its own option rather than the last one.
                    SceneVO vo = this.sceneVOs[i];
                    // (player) placeholders are replaced with the player's name before the text is
                    // displayed and logged.
                    string choiceText = vo.content.Replace("(player)", App.core.player.name);

                    choiceButtons[i].SetActive(true);
                    choiceButtons[i].gameObject.FindDeep<Text>("Text").text = choiceText;

                    choiceButtons[i].onClick.AddListener(() => {
                        OnClickChoice(choiceText, vo.next_position);
                    });
                }
                else
                {
                    choiceButtons[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Logs the chosen text under the choice scene's name, then closes the choice. FinishScene
        /// resets state before Play jumps to the option's next_position; a value of zero or less
        /// just advances by one.
        /// </summary>
        private void OnClickChoice(string choiceText, int nextPosition)
        {
            logView.AddChoice(choiceText, sceneVO.name);

            this.choice.SetActive(false);
            FinishScene();

            Play(nextPosition);
        }

        /// <summary>
        /// Text typing runs as a separate coroutine alongside the other stages, which are yielded
        /// one after another in this fixed order. A scene with several flags runs each matching
        /// stage in that order.
        /// </summary>
        private System.Collections.IEnumerator PlayScene()
        {
            yield return new WaitForSeconds(sceneVO.wait_sec_before);

            this.PlayVoice();

            if (sceneVO.IsTextScene == false)
            {
                this.textArea.SetActive(false);
                this.logButton.SetActive(false);
            }
            else
            {
                // After this, co refers to the typing coroutine, so FinishScene and the skip
                // button stop the typing rather than this coroutine.
                co = PlayText();

                StartCoroutine(co);

                // The shake is started without being stored, so it runs all its frames even if the
                // scene finishes first.
                if (sceneVO.extra_effect_type == SceneVO.ExtraEffectType.TextShake)
                {
                    StartCoroutine(PlayTextShake());
                }
            }

            if (sceneVO.IsTitleScene)
            {
                yield return PlayTitle();
            }

            if (sceneVO.IsCharScene)
            {
                yield return PlayChar();
            }

            if (sceneVO.IsBgScene)
            {
                yield return PlayBg();
            }

            if (sceneVO.IsEffectScene)
            {
                yield return PlayEffect();
            }

            if (sceneVO.IsAnimScene)
            {
                yield return PlayAnim();
            }

            if (sceneVO.IsCutInScene)
            {
                yield return PlayCutIn();
            }

            if (sceneVO.IsCoverScene)
            {
                yield return PlayCover();
            }

            if (sceneVO.scene_type == SceneVO.SceneType.BGM)
            {
                yield return PlayBGM();
            }
        }

        /// <summary>
        /// Ends the current scene: it stops co and re-enables next. For auto-play scene types it
        /// then plays the next scene at once; otherwise it shows the arrow and waits for a click.
        /// Several stages call it, and each call for an auto-play scene starts Play again.
        /// </summary>
        public void FinishScene()
        {
            this.playing = false;

            textSkipButton.SetActive(false);
            nextButton.SetActive(true);

            if (co != null)
            {
                StopCoroutine(co);
                co = null;
            }

            // next_position is passed as is; a value of zero or less makes Play move to the
            // position after the current one.
            if (IsAutoPlay())
            {
                Play(sceneVO.next_position);
            }
            else if (IsShowArrow())
            {
                nextArrow.SetActive(true);
            }
        }

        private System.Collections.IEnumerator PlayTitle()
        {
            // Both sprites are looked up in the preloaded assets using the scene's paths for the
            // story's chapter.
            Sprite chapterSprite = assets.Find<Sprite>(sceneVO.chapter_path(storyVO.chapter));
            Sprite titleSprite = assets.Find<Sprite>(sceneVO.title_path(storyVO.chapter));

            // The callback handed to titleView shows the background instantly; titleView decides
            // when to invoke it.
            yield return titleView.Show(chapterSprite, titleSprite, () => {
                bgCharView.ShowBgInstantly();
            });

            FinishScene();
        }

        private System.Collections.IEnumerator PlayText()
        {
            textSkipButton.SetActive(true);

            this.textArea.SetActive(true);
            this.logButton.SetActive(true);
            this.textSkipButton.SetActive(true);

            StoryUtil.PrepareSpeaker(sceneVO, textArea, textSpeakerBgs, textBgObjects);
            StoryUtil.SetTextY(sceneVO, defaultTextY, this.text);

            // Placeholder replacement and ruby.Init rewrite sceneVO.content in place, and the
            // rewritten text is what gets logged and typed.
            sceneVO.content = sceneVO.content.Replace("(player)", App.core.player.name);
            sceneVO.content = ruby.Init(sceneVO.content);

            logView.AddText(sceneVO.content, sceneVO.name);

            // Instantly shows the full text and finishes without typing.
            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                this.text.text = sceneVO.content;
                FinishScene();
                yield break;
            }

            bgCharView.PlayText();

            // Types one character per step, waiting StoryUtil.GetTextSpeed seconds after each, and
            // re-places the ruby after every character so annotations follow the growing text.
            // Example: content "abc" shows "a", "ab", then "abc" over three waits, then calls
            // FinishScene.
            char[] chars = sceneVO.content.ToCharArray();
            int textLength = chars.Count();
            string displayText = string.Empty;
            for (int i = 0; i < textLength; i++)
            {
                displayText += chars[i];
                this.text.text = displayText;
                ruby.PlaceRuby(this.text);
                yield return new WaitForSeconds(StoryUtil.GetTextSpeed(sceneVO));
            }

            FinishScene();
        }

        /// <summary>
        /// Nudges the text area 20 units right, left, up and down, returning to the start between
        /// moves, one frame per step. Two passes make 16 frames and end at the original position.
        /// </summary>
        private System.Collections.IEnumerator PlayTextShake()
        {
            var rect = textArea.GetComponent<RectTransform>();
            Vector2 size = rect.anchoredPosition;

            for (int i = 0; i < 2; i++)
            {
                rect.anchoredPosition = new Vector2(size.x + 20, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x - 20, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y + 20); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y - 20); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
            }
        }

        /// <summary>
        /// The same 16-frame shake as PlayTextShake, applied to this view's own RectTransform.
        /// </summary>
        private System.Collections.IEnumerator PlayWholeShake()
        {
            var rect = gameObject.GetComponent<RectTransform>();
            Vector2 size = rect.anchoredPosition;

            for (int i = 0; i < 2; i++)
            {
                rect.anchoredPosition = new Vector2(size.x + 20, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x - 20, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y + 20); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y - 20); yield return null;
                rect.anchoredPosition = new Vector2(size.x, size.y); yield return null;
            }
        }

        /// <summary>
        /// Runs the character transition for char_type and waits for it; unknown types only log a
        /// warning.
        /// </summary>
        private System.Collections.IEnumerator PlayChar()
        {
            switch (sceneVO.char_type)
            {
                case SceneVO.CharType.FadeIn:
                    yield return bgCharView.PlayCharFadeIn();
                    break;
                case SceneVO.CharType.FadeOut:
                    yield return bgCharView.PlayCharFadeOut();
                    break;
                case SceneVO.CharType.SlideIn:
                    yield return bgCharView.PlayCharSlideIn();
                    break;
                case SceneVO.CharType.SlideOut:
                    yield return bgCharView.PlayCharSlideOut();
                    break;
                case SceneVO.CharType.Move:
                    yield return bgCharView.PlayCharMove();
                    break;
                case SceneVO.CharType.Black:
                    yield return bgCharView.PlayCharBlack();
                    break;
                case SceneVO.CharType.Color:
                    yield return bgCharView.PlayCharColor();
                    break;
                default:
                    Debug.LogWarning(string.Format("unknown char_type: {0}", sceneVO.char_type));
                    break;
            }
        }

        /// <summary>
        /// Animated types wait on bgCharView; Gray and Color apply immediately and call FinishScene
        /// themselves.
        /// </summary>
        private System.Collections.IEnumerator PlayBg()
        {
            switch (sceneVO.bg_type)
            {
                case SceneVO.BgType.FadeIn:
                    yield return bgCharView.PlayBgFadeIn();
                    break;
                case SceneVO.BgType.FadeOut:
                    yield return bgCharView.PlayBgFadeOut();
                    break;
                case SceneVO.BgType.SlideIn:
                    yield return bgCharView.PlayBgSlideIn();
                    break;
                case SceneVO.BgType.SlideOut:
                    yield return bgCharView.PlayBgSlideOut();
                    break;
                case SceneVO.BgType.LookAround:
                    yield return bgCharView.PlayBgLookAround();
                    break;
                case SceneVO.BgType.Gray:
                    bgCharView.BgGray();
                    FinishScene();
                    break;
                case SceneVO.BgType.Color:
                    bgCharView.BgColor();
                    FinishScene();
                    break;
                default:
                    Debug.LogWarning(string.Format("unknown bg_type: {0}", sceneVO.bg_type));
                    break;
            }
        }

        private System.Collections.IEnumerator PlayEffect()
        {
            // effects is indexed by the integer value of effect_type, so the list order must match
            // the enum order.
            GameObject effect = effects[(int)sceneVO.effect_type];
            Animator anim = effect.GetComponent<Animator>();

            effect.SetActive(true);

            // One frame lets the Animator start before WaitForAnimation begins waiting on it.
            yield return null;
            yield return new WaitForAnimation(anim, 0, 1.0f);
            yield return new WaitForSeconds(sceneVO.wait_sec_after);

            effect.SetActive(false);

            FinishScene();
        }

        /// <summary>
        /// End finds an instance spawned by an earlier anim scene, plays its End state from the
        /// start, then destroys it. Other play types spawn the anim_path prefab under animBase.
        /// </summary>
        private System.Collections.IEnumerator PlayAnim()
        {
            animBase.SetActive(true);
            if (sceneVO.effect_play_type == SceneVO.EffectPlayType.End)
            {
                GameObject prefab = animBase;
                // Unity appends (Clone) to instantiated objects' names, so content plus that
                // suffix must match the earlier instance's name.
                Animator anim = prefab.FindDeep(sceneVO.content + "(Clone)", true).GetComponent<Animator>();

                if (anim != null)
                {
                    anim.Play("End", 0, 0f);

                    yield return null;
                    yield return new WaitForAnimation(anim, 0, 1.0f);
                    yield return new WaitForSeconds(sceneVO.wait_sec_after);

                    anim.gameObject.SetActive(false);
                    Destroy(anim.gameObject);
                }
                else
                {
                    Debug.LogWarning("Not Found: " + sceneVO.content + "(Clone)");
                }
                animBase.SetActive(false);
            }
            else
            {
                GameObject prefab = animBase.AddPrefab(assets.Find<GameObject>(sceneVO.anim_path));
                prefab.SetActive(true);
                Animator anim = prefab.GetComponent<Animator>();

                yield return null;

                // Only NormalPlay waits for the animation and then destroys the instance; other
                // play types leave it under animBase, where the End branch can later look it up.
                if (sceneVO.effect_play_type == SceneVO.EffectPlayType.NormalPlay)
                {
                    yield return new WaitForAnimation(anim, 0, 1.0f);
                }

                yield return new WaitForSeconds(sceneVO.wait_sec_after);

                if (sceneVO.effect_play_type == SceneVO.EffectPlayType.NormalPlay)
                {
                    prefab.SetActive(false);
                    Destroy(prefab);
                    animBase.SetActive(false);
                }
            }
            FinishScene();
        }

        /// <summary>
        /// The instance is kept in cutInEffect after FinishScene. Cut-in scenes don't auto-play, so
        /// it stays until the next click or Dispose removes it.
        /// </summary>
        private System.Collections.IEnumerator PlayCutIn()
        {
            cutInEffect = effectBase.AddPrefab(assets.Find<GameObject>(sceneVO.char_cut_in_path));
            cutInEffect.SetActive(true);

            Animator anim = cutInEffect.GetComponent<Animator>();

            yield return null;
            yield return new WaitForAnimation(anim, 0, 1.0f);
            yield return new WaitForSeconds(sceneVO.wait_sec_after);
            FinishScene();
        }

        /// <summary>
        /// Each case sets the cover colour and starting alpha, then tweens the CanvasGroup alpha
        /// linearly between 0 and 1 over speed seconds. Waiting speed plus wait_sec_after covers
        /// the tween before finishing; an unlisted cover_type starts no tween but still waits.
        /// </summary>
        private System.Collections.IEnumerator PlayCover()
        {
            float speed = StoryUtil.GetCharSpeed(sceneVO);

            switch (sceneVO.cover_type)
            {
                case SceneVO.CoverType.TransToBlack:
                    cover.GetComponent<CanvasGroup>().alpha = 0;
                    cover.color = 0x000000FFu.ToColor();
                    // iTween calls OnUpdateCoverAlpha by name on this GameObject at each update,
                    // so that method must keep its name and float parameter.
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0f,
                        "to", 1f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
                case SceneVO.CoverType.BlackToTrans:
                    cover.GetComponent<CanvasGroup>().alpha = 1;
                    cover.color = 0x000000FFu.ToColor();
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 1f,
                        "to", 0f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
                case SceneVO.CoverType.TransToWhite:
                    cover.GetComponent<CanvasGroup>().alpha = 0;
                    cover.color = 0xFFFFFFFFu.ToColor();
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0f,
                        "to", 1f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
                case SceneVO.CoverType.WhiteToTrans:
                    cover.GetComponent<CanvasGroup>().alpha = 1;
                    cover.color = 0xFFFFFFFFu.ToColor();
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 1f,
                        "to", 0f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
                case SceneVO.CoverType.TransToRed:
                    cover.GetComponent<CanvasGroup>().alpha = 0;
                    cover.color = 0x800000FFu.ToColor();
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0f,
                        "to", 1f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
                case SceneVO.CoverType.RedToTrans:
                    cover.GetComponent<CanvasGroup>().alpha = 1;
                    cover.color = 0x800000FFu.ToColor();
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 1f,
                        "to", 0f,
                        "time", speed,
                        "easetype", "linear",
                        "onupdate", "OnUpdateCoverAlpha"
                    ));
                    break;
            }

            yield return new WaitForSeconds(speed);
            yield return new WaitForSeconds(sceneVO.wait_sec_after);
            FinishScene();
        }

        /// <summary>
        /// Receives each tweened value from iTween; applying it to the CanvasGroup rather than the
        /// Image colour keeps the colour PlayCover set.
        /// </summary>
        private void OnUpdateCoverAlpha(float value)
        {
            cover.GetComponent<CanvasGroup>().alpha = value;
        }

        /// <summary>
        /// Ignored before any scene is loaded. During a cut-in scene, every click destroys a
        /// lingering cut-in. Playback only advances once the scene has finished and is not an
        /// auto-play type, since those advance by themselves.
        /// </summary>
        private void OnClickNext()
        {
            if (sceneVOs.Count == 0)
            {
                return;
            }
            if (sceneVO == null)
            {
                return;
            }

            if (sceneVO.IsCutInScene && cutInEffect != null)
            {
                cutInEffect.SetActive(false);
                Destroy(cutInEffect);
            }

            if (!playing && !IsAutoPlay())
            {
                Play(sceneVO.next_position);
            }
        }

        /// <summary>
        /// Only acts while a text scene is still typing: it writes the full content, places the
        /// ruby and calls FinishScene, which stops the typing coroutine held in co.
        /// </summary>
        private void OnClickTextSkip()
        {
            if (this.playing && sceneVO.IsTextScene)
            {
                Text text = this.textArea.FindDeep<Text>("Text");
                sceneVO.content = sceneVO.content.Replace("(player)", App.core.player.name);
                text.text = sceneVO.content;
                ruby.PlaceRuby(text);
                FinishScene();
            }
        }

        /// <summary>
        /// Scene types whose stages call FinishScene themselves advance without input; text, cut-in
        /// and choice scenes are absent and wait for the player.
        /// </summary>
        private bool IsAutoPlay()
        {
            if (sceneVO.IsTitleScene || sceneVO.IsCharScene || sceneVO.IsBgScene || sceneVO.IsEffectScene || sceneVO.IsAnimScene || sceneVO.IsCoverScene || sceneVO.IsBgmScene)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Choice scenes wait on their buttons, so no arrow is shown for them.
        /// </summary>
        private bool IsShowArrow()
        {
            if (sceneVO.IsChoiceScene)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unloads story audio through the handler, then returns control through onFinish.
        /// </summary>
        public void Finish()
        {
            this._criStorySceneHandler.Unload();
            onFinish.Invoke();
        }
    }
}
