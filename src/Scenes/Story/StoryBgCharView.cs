/*
 * Stages a story scene's background images and character illustrations inside a UI canvas and
 * animates them with iTween. Init instantiates every background and illustration the story needs
 * into two pools; the Play methods move objects from a pool under one of three background bases or
 * the move base, tween their alpha, color or x position, then call the owning StoryView's
 * FinishScene. Objects are matched by GameObject name against the current SceneVO's bg_path and
 * illustration_path, so lookups only work because Init renames each instance to its asset name.
 * The scene being played is always read live from StoryView through sceneVO and sceneVOs.
 */
namespace Scenes.Story
{
    using Core;
    using Core.VO;
    using Shared;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Pools illustration and background instances and runs the character and background
    /// transitions for the scene StoryView currently holds; it must share a GameObject with a
    /// StoryView.
    /// </summary>
    public class StoryBgCharView : BaseScript
    {
        /// <summary>
        /// Anchored x of the seven character slots, indexed by char_position_type minus one: type 1
        /// is -399, type 4 is the centre 0, type 7 is 399. A type of 0 or above 7 makes the List
        /// indexer throw.
        /// </summary>
        private readonly List<int> CharPositionXs = new List<int>() { -399, -269, -133, 0, 133, 269, 399 };

        [SerializeField]
        private GameObject wholeBgBase;
        [SerializeField]
        private GameObject leftBgBase;
        [SerializeField]
        private GameObject rightBgBase;
        [SerializeField]
        private GameObject moveCharBase;
        [SerializeField]
        private Material grayScaleMat;

        /// <summary>
        /// Illustration instances not currently placed in the scene; a Pop removes one and a Return
        /// puts it back, so an instance lives either here or under a base. Dispose destroys only
        /// what is in the pool at that time.
        /// </summary>
        private List<GameObject> charPool = new List<GameObject>();
        /// <summary>
        /// Background instances not currently placed; handled the same way as charPool.
        /// </summary>
        private List<GameObject> bgPool = new List<GameObject>();

        private StoryView view;

        /// <summary>
        /// Both accessors return null until Init has set view, so every member that reads them
        /// needs Init to have run first.
        /// </summary>
        private SceneVO sceneVO { get { return view == null ? null : view.sceneVO; } }
        private List<SceneVO> sceneVOs { get { return view == null ? null : view.sceneVOs; } }

        /// <summary>
        /// Slot x for the single current sceneVO; for example a char_position_type of 2 gives -269.
        /// </summary>
        private int CharPositionX
        {
            get { return CharPositionXs[(int)sceneVO.char_position_type - 1]; }
        }
        /// <summary>
        /// Slot x for each entry of sceneVOs, in the same order; PreparePlayChar tests placed
        /// characters against these.
        /// </summary>
        private List<int> CharPositions
        {
            get { return sceneVOs.Select((sceneVO) => { return CharPositionXs[(int)sceneVO.char_position_type - 1]; }).ToList(); }
        }
        private int GetCharPosition(SceneVO sceneVO)
        {
            return CharPositionXs[(int)sceneVO.char_position_type - 1];
        }

        /// <summary>
        /// Picks the character container for the current sceneVO: a negative slot x uses the left
        /// base's background and a positive one the right base's, but only when that side holds a
        /// background; otherwise, and for the centre slot 0, it uses the whole base's background.
        /// For example type 6 gives x 269 and uses the right background if there is one.
        /// </summary>
        private GameObject CurrentCharBase
        {
            get
            {
                GameObject bgPrefab = StoryUtil.GetBgPrefab(wholeBgBase);
                GameObject leftBgPrefab = StoryUtil.GetBgPrefab(leftBgBase);
                GameObject rightBgPrefab = StoryUtil.GetBgPrefab(rightBgBase);
                if (CharPositionX < 0)
                {
                    if (leftBgPrefab != null)
                    {
                        bgPrefab = leftBgPrefab;
                    }
                }
                else if (CharPositionX > 0)
                {
                    if (rightBgPrefab != null)
                    {
                        bgPrefab = rightBgPrefab;
                    }
                }
                return StoryUtil.GetCharBase(bgPrefab);
            }
        }
        /// <summary>
        /// Same choice as CurrentCharBase, but for a given SceneVO, so PutCharPrefabs can place
        /// each entry of a multi-character scene under its own side.
        /// </summary>
        private GameObject GetCharBase(SceneVO vo)
        {
            GameObject bgPrefab = StoryUtil.GetBgPrefab(wholeBgBase);
            GameObject leftBgPrefab = StoryUtil.GetBgPrefab(leftBgBase);
            GameObject rightBgPrefab = StoryUtil.GetBgPrefab(rightBgBase);
            int charPositionX = CharPositionXs[((int)vo.char_position_type) - 1];
            if (charPositionX < 0)
            {
                if (leftBgPrefab != null)
                {
                    bgPrefab = leftBgPrefab;
                }
            }
            else if (charPositionX > 0)
            {
                if (rightBgPrefab != null)
                {
                    bgPrefab = rightBgPrefab;
                }
            }
            return StoryUtil.GetCharBase(bgPrefab);
        }
        /// <summary>
        /// Gathers every character object under every placed background by walking each
        /// background's char base. Contains keeps an object from being added twice, and the list is
        /// built fresh on each read, so callers may reparent the objects it returns while looping
        /// over it.
        /// </summary>
        private List<GameObject> AddedChars
        {
            get
            {
                List<GameObject> addedChars = new List<GameObject>();
                foreach (GameObject bgPrefab in AddedBgs)
                {
                    GameObject charBase = StoryUtil.GetCharBase(bgPrefab);
                    // GetComponentsInChildren with its default arguments leaves out inactive
                    // objects, so characters are only found here once they have been set active.
                    Transform[] children = charBase.GetComponentsInChildren<Transform>();
                    foreach (Transform child in children)
                    {
                        GameObject childObject = child.gameObject;
                        if (!addedChars.Contains(childObject))
                        {
                            if (StoryUtil.IsChar(childObject))
                            {
                                addedChars.Add(childObject);
                            }
                        }
                    }
                }
                return addedChars;
            }
        }
        /// <summary>
        /// Finds the placed character whose name equals the current illustration_path, or null if
        /// none is placed, which PlayCharBlack and PlayCharColor use to choose between placing a
        /// character and recoloring it.
        /// </summary>
        private GameObject CurrentChar
        {
            get
            {
                return AddedChars.Find(c => c.name == sceneVO.illustration_path);
            }
        }

        /// <summary>
        /// One entry per sceneVOs element, in the same order, with null where that illustration is
        /// not placed; the tween callbacks rely on this index alignment.
        /// </summary>
        private List<GameObject> CurrentChars
        {
            get
            {
                return sceneVOs.Select((sceneVO) =>
                {
                    return AddedChars.Find(c => c.name == sceneVO.illustration_path);
                }).ToList();
            }
        }

        /// <summary>
        /// Looks the current illustration up under moveCharBase, where PlayCharMove parks it.
        /// AddedChars only searches the background bases and so cannot find it there.
        /// </summary>
        private GameObject MovingChar
        {
            get
            {
                return moveCharBase.FindDeep(sceneVO.illustration_path, false);
            }
        }

        /// <summary>
        /// Left and Right select their half's base; every other position type uses wholeBgBase.
        /// </summary>
        private GameObject CurrentBgBase
        {
            get
            {
                GameObject result;
                switch (sceneVO.bg_position_type)
                {
                    case SceneVO.BgPositionType.Whole:
                        result = wholeBgBase;
                        break;
                    case SceneVO.BgPositionType.Left:
                        result = leftBgBase;
                        break;
                    case SceneVO.BgPositionType.Right:
                        result = rightBgBase;
                        break;
                    default:
                        result = wholeBgBase;
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Collects every background object under the three bases, without duplicates, as a fresh
        /// list on each read.
        /// </summary>
        private List<GameObject> AddedBgs
        {
            get
            {
                List<GameObject> addedBgs = new List<GameObject>();
                List<GameObject> bgBases = new List<GameObject>() { wholeBgBase, leftBgBase, rightBgBase };
                foreach (GameObject bgBase in bgBases)
                {
                    Transform[] children = bgBase.GetComponentsInChildren<Transform>();
                    foreach (Transform child in children)
                    {
                        GameObject childObject = child.gameObject;
                        if (!addedBgs.Contains(childObject))
                        {
                            if (StoryUtil.IsBg(childObject))
                            {
                                addedBgs.Add(childObject);
                            }
                        }
                    }
                }
                return addedBgs;
            }
        }

        /// <summary>
        /// The placed background whose name equals the current bg_path, or null when it is not
        /// placed.
        /// </summary>
        private GameObject CurrentBg
        {
            get
            {
                return AddedBgs.Find(b => b.name == sceneVO.bg_path);
            }
        }

        // ----------------------------------
        //  Public
        // ----------------------------------

        public void Init(StoryVO storyVO, SceneAssets assets)
        {
            // StoryView must be on this same GameObject; without it every sceneVO read returns
            // null.
            this.view = GetComponent<StoryView>();
            foreach (string illustrationAssetName in storyVO.IllustrationAssetNames)
            {
                // Each instance is renamed to its asset name because all later pool and scene
                // lookups compare GameObject names with illustration_path and bg_path.
                GameObject prefab = Instantiate(assets.Find<GameObject>(illustrationAssetName));
                prefab.name = illustrationAssetName;
                IllustrationView illustrationView = prefab.AddComponent<IllustrationView>();
                illustrationView.Init();
                // Characters enter the pool with FaceType.None; the Play methods set the real face
                // from emotion_type when they place them.
                illustrationView.ShowStory(IllustrationView.FaceType.None);
                charPool.Add(prefab);
            }
            foreach (string bgAssetName in storyVO.BgAssetNames)
            {
                GameObject prefab = Instantiate(assets.Find<GameObject>(bgAssetName));
                // The char base is added before the background is pooled so that GetCharBase can
                // later find a place for characters on it.
                StoryUtil.AddCharBase(prefab);
                prefab.name = bgAssetName;
                bgPool.Add(prefab);
            }
        }

        /// <summary>
        /// Destroys only pooled instances; objects still placed under a base are not touched here.
        /// The pools are then set to null, so no pool method may run after Dispose.
        /// </summary>
        public override void Dispose()
        {
            foreach (GameObject prefab in charPool)
            {
                Destroy(prefab);
            }
            charPool.Clear();
            charPool = null;
            foreach (GameObject prefab in bgPool)
            {
                Destroy(prefab);
            }
            bgPool.Clear();
            bgPool = null;
        }

        /// <summary>
        /// テキストの話者になるキャラの影だけ残して他のキャラは隠す
        /// </summary>
        public void PlayText()
        {
            // The speaker is prepared first and the sibling order second, and both work on the
            // same set of placed characters.
            StoryUtil.PrepareTextSpeaker(AddedChars, sceneVO);
            StoryUtil.PrepareSpeakerSibling(AddedChars);
        }

        /// <summary>
        /// 再生準備
        /// </summary>
        public void PreparePlayChar()
        {
            // Returns to the pool each placed character that is not named in this scene but stands
            // on a slot this scene uses, so the new character does not overlap it. For example, if
            // the scene puts A at type 2 (-269) while B stands at -269 and C at 399, B is returned
            // and C stays. Matching uses exact float equality on anchored x.
            List<string> paths = sceneVOs.Select((sceneVO) => { return sceneVO.illustration_path; }).ToList();
            foreach (GameObject prefab in AddedChars)
            {
                if (!paths.Contains(prefab.name))
                {
                    if (CharPositions.Any(pos => pos == prefab.GetComponent<RectTransform>().anchoredPosition.x))
                    {
                        ReturnCharPrefabToPool(prefab.name);
                    }
                }
            }
        }

        /// <summary>
        /// キャラフェードイン
        /// </summary>
        public IEnumerator PlayCharFadeIn()
        {
            PreparePlayChar();

            // One placed, still inactive prefab per sceneVOs entry, in the same order; every
            // illustration_path must still be in the pool, because a missing one comes back as
            // null.
            List<GameObject> prefabs = PutCharPrefabs();

            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                for (int i = 0; i < prefabs.Count; i++)
                {
                    GameObject prefab = prefabs[i];
                    IllustrationView illustrationView = prefab.GetComponent<IllustrationView>();
                    illustrationView.ChangeFace(sceneVOs[i].emotion_type);
                    illustrationView.ChangeAlpha(1f);
                    prefab.SetActive(true);
                }
                OnComplete();
            }
            else
            {
                // Starting alpha at 0 before SetActive avoids a frame at full opacity, and
                // activating before the tween lets OnUpdateCharAlpha find the characters through
                // AddedChars.
                for (int i = 0; i < prefabs.Count; i++)
                {
                    GameObject prefab = prefabs[i];
                    Vector2 originalPosition = prefab.GetComponent<RectTransform>().anchoredPosition;
                    IllustrationView illustrationView = prefab.GetComponent<IllustrationView>();
                    illustrationView.ChangeAlpha(0f);
                    illustrationView.ChangeFace(sceneVOs[i].emotion_type);
                    prefab.SetActive(true);
                }
                float speed = StoryUtil.GetCharSpeed(view.sceneVO);
                // iTween sends each value from 0 to 1 to OnUpdateCharAlpha on this GameObject by
                // method name; renaming that method breaks the tween without any compile error.
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharAlpha"
                ));
                // Skipping one frame and then waiting speed seconds lets the tween run to its end
                // before the scene is reported finished.
                yield return null;
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        /// <summary>
        /// キャラフェードアウト
        /// </summary>
        public IEnumerator PlayCharFadeOut()
        {
            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                // Instant fade-out skips the tween, returns every character of sceneVOs to the
                // pool, and finishes the scene.
                yield return OnCompleteRemoveChar();
            }
            else
            {
                float speed = StoryUtil.GetCharSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharAlpha"
                ));
                yield return new WaitForSeconds(speed);
                yield return OnCompleteRemoveChar();
            }
        }

        /// <summary>
        /// キャラスライドイン
        /// </summary>
        public IEnumerator PlayCharSlideIn()
        {
            PreparePlayChar();

            List<GameObject> prefabs = PutCharPrefabs();

            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                for (int i = 0; i < prefabs.Count; i++)
                {
                    GameObject prefab = prefabs[i];
                    IllustrationView illustrationView = prefab.GetComponent<IllustrationView>();
                    illustrationView.ChangeFace(sceneVOs[i].emotion_type);
                    illustrationView.ChangeAlpha(1f);
                    prefab.SetActive(true);
                }
                OnComplete();
            }
            else
            {
                // The start offset comes from GetCharSlideX, but once the tween starts
                // OnUpdateCharX sets x to slot plus value, so each character travels from slot
                // plus dist back to its own slot.
                float dist = StoryUtil.GetCharSlideDist(sceneVO);
                for (int i = 0; i < prefabs.Count; i++)
                {
                    GameObject prefab = prefabs[i];
                    RectTransform rect = prefab.GetComponent<RectTransform>();
                    Vector2 originalPosition = rect.anchoredPosition;
                    float charX = StoryUtil.GetCharSlideX(view.sceneVO, originalPosition.x);
                    IllustrationView illustrationView = prefab.GetComponent<IllustrationView>();
                    // Characters start at alpha 0.3, which matches the start of the alpha tween
                    // below.
                    illustrationView.ChangeAlpha(0.3f);
                    illustrationView.ChangeFace(sceneVOs[i].emotion_type);
                    rect.anchoredPosition = new Vector2(charX, 0f);
                    prefab.SetActive(true);
                }
                float speed = StoryUtil.GetCharSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", dist, "to", 0f,
                    "time", speed,
                    "onupdate", "OnUpdateCharX"
                ));
                // The position and alpha tweens run at the same time, the alpha one starting a
                // frame later; the final wait covers the common duration.
                yield return null;
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0.3f, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharAlpha"
                ));
                yield return null;
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        /// <summary>
        /// キャラスライドアウト
        /// </summary>
        public IEnumerator PlayCharSlideOut()
        {
            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                yield return OnCompleteRemoveChar();
            }
            else
            {
                // Mirror of the slide-in: x goes from the slot to slot plus dist while alpha falls
                // to 0, then the characters go back to the pool.
                float dist = StoryUtil.GetCharSlideDist(sceneVO);
                float speed = StoryUtil.GetCharSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", dist,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharX"
                ));
                yield return null;
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharAlpha"
                ));
                yield return null;
                yield return new WaitForSeconds(speed);
                yield return OnCompleteRemoveChar();
            }
        }

        /// <summary>
        /// キャラを移動する
        /// </summary>
        public IEnumerator PlayCharMove()
        {
            PreparePlayChar();

            // CurrentChar only searches the background bases, so the face has to be set and the
            // character reparented before it is read through MovingChar. SetParent keeps the world
            // position, so the character stays where it is on screen while moving to moveCharBase.
            CurrentChar.GetComponent<IllustrationView>().ChangeFace(sceneVO.emotion_type);
            CurrentChar.transform.SetParent(moveCharBase.transform);
            RectTransform rect = MovingChar.GetComponent<RectTransform>();
            // Only y is reset to 0; x stays at the reparented value and becomes the start point of
            // the tween.
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 0f);
            Vector2 originalPosition = MovingChar.GetComponent<RectTransform>().anchoredPosition;
            float speed = StoryUtil.GetCharSpeed(view.sceneVO);
            // Tweens x from where the character now stands to the slot of the current sceneVO; for
            // example, moving to type 7 ends at 399.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", originalPosition.x, "to", CharPositionX,
                "time", speed,
                "easetype", "easeOutExpo",
                "onupdate", "OnUpdateMovingCharX"
            ));
            yield return null;
            yield return new WaitForSeconds(speed);
            OnCompleteMoveChar();
        }

        /// <summary>
        /// Tween callback: applies one alpha value to every character in CurrentChars and skips
        /// entries that are not placed.
        /// </summary>
        private void OnUpdateCharAlpha(float value)
        {
            List<GameObject> prefabs = CurrentChars;
            foreach (GameObject prefab in prefabs)
            {
                if (prefab != null)
                {
                    prefab.GetComponent<IllustrationView>().ChangeAlpha(value);
                }
            }
        }

        private void OnUpdateCharColor(float value)
        {
            List<GameObject> prefabs = CurrentChars;
            foreach (GameObject prefab in prefabs)
            {
                if (prefab != null)
                {
                    prefab.GetComponent<IllustrationView>().ChangeColor(value);
                }
            }
        }

        /// <summary>
        /// Sets each character to its own slot plus the tween offset, indexing prefabs by the
        /// sceneVOs index. Unlike the alpha callback there is no null check, so every character
        /// must be placed for the whole tween. The property is copied to a local once so the list
        /// is not rebuilt on every pass of the loop.
        /// </summary>
        private void OnUpdateCharX(float value)
        {
            List<GameObject> prefabs = CurrentChars;
            List<SceneVO> sceneVOs = this.sceneVOs;
            for (int i = 0; i < sceneVOs.Count; i++)
            {
                RectTransform rect = prefabs[i].GetComponent<RectTransform>();
                int charX = GetCharPosition(sceneVOs[i]);
                rect.anchoredPosition = new Vector2(charX + value, 0f);
            }
        }

        private void OnUpdateMovingCharX(float value)
        {
            RectTransform rect = MovingChar.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(value, 0f);
        }

        /// <summary>
        /// Reparents with worldPositionStays false, so the anchored x reached by the tween becomes
        /// the local position under the target char base, then finishes the scene.
        /// </summary>
        private void OnCompleteMoveChar()
        {
            MovingChar.transform.SetParent(CurrentCharBase.transform, false);
            this.view.FinishScene();
        }

        private IEnumerator OnCompleteRemoveChar()
        {
            yield return ReturnCharPrefabsToPool(this.view.FinishScene);
        }


        /// <summary>
        /// キャラを黒くフェードイン/アウト
        /// </summary>
        public IEnumerator PlayCharBlack()
        {
            // With no current character placed, the characters are placed with color 0 and fade in
            // with that color kept; otherwise the placed character's color goes from 1 to 0 and
            // alpha is left as it is.
            float speed = StoryUtil.GetCharSpeed(view.sceneVO);
            if (CurrentChar == null)
            {
                PreparePlayChar();

                List<GameObject> prefabs = PutCharPrefabs();
                foreach (GameObject prefab in prefabs)
                {
                    // IndexOf gives the loop position, so the face is taken from the sceneVOs
                    // entry that this prefab was placed for.
                    prefab.GetComponent<IllustrationView>().ChangeFace(sceneVOs[prefabs.IndexOf(prefab)].emotion_type);
                    Vector2 originalPosition = prefab.GetComponent<RectTransform>().anchoredPosition;
                    prefab.GetComponent<IllustrationView>().ChangeAlpha(0f);
                    prefab.GetComponent<IllustrationView>().ChangeColor(0f);
                    prefab.SetActive(true);
                }
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharAlpha"
                ));
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharColor"
                ));
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        /// <summary>
        /// キャラを白に
        /// </summary>
        public IEnumerator PlayCharColor()
        {
            // An illustration that is not yet placed falls back to the full fade-in; a placed one
            // has its color tweened from 0 to 1, reversing PlayCharBlack.
            if (CurrentChar == null)
            {
                yield return PlayCharFadeIn();
            }
            else
            {
                CurrentChar.GetComponent<IllustrationView>().ChangeFace(sceneVO.emotion_type);
                float speed = StoryUtil.GetCharSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateCharColor"
                ));
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        /// <summary>
        /// Single-character form of PutCharPrefabs for the current sceneVO. The object is left
        /// inactive with scale reset to 1 so the caller can set face and alpha before showing it.
        /// </summary>
        private GameObject PutCharPrefab()
        {
            var prefab = PopCharPrefabFromPool();
            prefab.SetActive(false);
            prefab.transform.SetParent(CurrentCharBase.transform, false);
            var rect = prefab.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(CharPositionX, 0);
            rect.localScale = new Vector3(1f, 1f, 1f);
            return prefab;
        }
        /// <summary>
        /// Pops, parents and positions one prefab per sceneVOs entry, each under the side that its
        /// own slot selects, and returns them in sceneVOs order.
        /// </summary>
        private List<GameObject> PutCharPrefabs()
        {
            var prefabs = new List<GameObject>();
            foreach (SceneVO sceneVO in sceneVOs)
            {
                var prefab = PopCharPrefabFromPool(sceneVO.illustration_path);
                prefab.SetActive(false);
                prefab.transform.SetParent(GetCharBase(sceneVO).transform, false);
                var rect = prefab.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(GetCharPosition(sceneVO), 0);
                rect.localScale = new Vector3(1f, 1f, 1f);
                prefabs.Add(prefab);
            }
            return prefabs;
        }

        /// <summary>
        /// An empty path means the current illustration_path. It returns null when no pooled
        /// instance has that name. The break after Remove is required: continuing the foreach over
        /// the changed list would throw.
        /// </summary>
        private GameObject PopCharPrefabFromPool(string path = "")
        {
            if (path == string.Empty)
            {
                path = sceneVO.illustration_path;
            }
            GameObject targetPrefab = null;
            foreach (GameObject prefab in charPool)
            {
                if (prefab.name == path)
                {
                    targetPrefab = prefab;
                    charPool.Remove(prefab);
                    break;
                }
            }
            return targetPrefab;
        }

        /// <summary>
        /// Every placed character with the given name is hidden, reset to color 1 so a later
        /// PlayCharBlack starts clean, moved to the scene root and added to the pool. An empty name
        /// means the current illustration_path.
        /// </summary>
        private void ReturnCharPrefabToPool(string prefabName = "")
        {
            if (prefabName == string.Empty)
            {
                prefabName = sceneVO.illustration_path;
            }
            foreach (GameObject prefab in AddedChars)
            {
                if (prefab.name == prefabName)
                {
                    prefab.SetActive(false);
                    var illustrationView = prefab.GetComponent<IllustrationView>();
                    if (illustrationView != null)
                    {
                        illustrationView.ChangeColor(1f);
                    }
                    prefab.transform.SetParent(null);
                    charPool.Add(prefab);
                }
            }
        }
        /// <summary>
        /// Waits a frame before starting and one more after each character, then calls onFinish
        /// after all the characters of sceneVOs are back in the pool.
        /// </summary>
        private IEnumerator ReturnCharPrefabsToPool(Action onFinish = null)
        {
            yield return null;
            List<string> paths = sceneVOs.Select((sceneVO) => { return sceneVO.illustration_path; }).ToList();
            foreach (GameObject prefab in AddedChars)
            {
                if (paths.Contains(prefab.name))
                {
                    prefab.SetActive(false);
                    var illustrationView = prefab.GetComponent<IllustrationView>();
                    if (illustrationView != null)
                    {
                        illustrationView.ChangeColor(1f);
                    }
                    prefab.transform.SetParent(null);
                    charPool.Add(prefab);
                    yield return null;
                }
            }
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Clears the base that the current scene's background will use. The walk covers the base
        /// itself and every descendant, so characters are found several times, but once a character
        /// is returned it is no longer under any base and later matches do nothing.
        /// </summary>
        public void PreparePlayBg()
        {
            var children = CurrentBgBase.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                var bg = child.gameObject;
                var subChildren = bg.GetComponentsInChildren<Transform>();
                foreach (Transform subChild in subChildren)
                {
                    var illustration = subChild.gameObject;
                    if (StoryUtil.IsChar(illustration))
                    {
                        ReturnCharPrefabToPool(illustration.name);
                    }
                }
                // Backgrounds are only returned when they are not the one this scene wants. Names
                // that belong to no background match nothing inside the coroutine, and each return
                // runs a frame later.
                if (bg.name != sceneVO.bg_path)
                {
                    StartCoroutine(ReturnBgPrefabToPool(bg.name));
                }
            }
        }

        public void ShowBgInstantly()
        {
            // The gray material is set before activation so the background never shows in color
            // for a frame.
            var prefab = PutBgPrefab();
            if (sceneVO.bg_type == SceneVO.BgType.Gray)
            {
                BgGray();
            }
            prefab.SetActive(true);
            CurrentBgBase.GetComponent<CanvasGroup>().alpha = 1f;
        }

        public void BgGray()
        {
            // Swaps the material of the Image that FindDeep returns for "Bg" under the current
            // base; BgColor puts the default material back.
            CurrentBgBase.FindDeep<Image>("Bg", true).material = grayScaleMat;
        }

        public void BgColor()
        {
            CurrentBgBase.FindDeep<Image>("Bg", true).material = null;
        }

        public IEnumerator PlayBgFadeIn()
        {
            PreparePlayBg();

            var prefab = PutBgPrefab();

            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                prefab.SetActive(true);
                CurrentBgBase.GetComponent<CanvasGroup>().alpha = 1f;
                OnComplete();
            }
            else
            {
                // The fade runs on the base's CanvasGroup rather than on the background, so
                // characters standing on that base fade with it.
                CurrentBgBase.GetComponent<CanvasGroup>().alpha = 0f;
                prefab.SetActive(true);
                float speed = StoryUtil.GetBgSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgAlpha"
                ));
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        public IEnumerator PlayBgFadeOut()
        {
            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                yield return OnCompleteRemoveBg();
            }
            else
            {
                float speed = StoryUtil.GetBgSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgAlpha"
                ));
                yield return new WaitForSeconds(speed);
                yield return OnCompleteRemoveBg();
            }
        }

        public IEnumerator PlayBgSlideIn()
        {
            PreparePlayBg();

            var prefab = PutBgPrefab();

            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                prefab.SetActive(true);
                CurrentBgBase.GetComponent<CanvasGroup>().alpha = 1f;
                OnComplete();
            }
            else
            {
                // The background starts 200 units to the left at alpha 0.3, and both values tween
                // to their resting state at the same time.
                float startX = -200;
                float startAlpha = 0.3f;
                RectTransform rect = prefab.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(startX, 0f);
                CurrentBgBase.GetComponent<CanvasGroup>().alpha = startAlpha;
                prefab.SetActive(true);
                float speed = StoryUtil.GetBgSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", startAlpha, "to", 1f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgAlpha"
                ));
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", startX, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgX"
                ));
                yield return new WaitForSeconds(speed);
                OnComplete();
            }
        }

        public IEnumerator PlayBgSlideOut()
        {
            if (sceneVO.speed_type == SceneVO.SpeedType.Instantly)
            {
                yield return OnCompleteRemoveBg();
            }
            else
            {
                // Alpha falls to 0 while the background slides to -200, after which it and its
                // characters go back to the pool.
                float endX = -200;
                float speed = StoryUtil.GetBgSpeed(view.sceneVO);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 1f, "to", 0f,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgAlpha"
                ));
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f, "to", endX,
                    "time", speed,
                    "easetype", "easeOutExpo",
                    "onupdate", "OnUpdateBgX"
                ));
                yield return new WaitForSeconds(speed);
                yield return OnCompleteRemoveBg();
            }
        }

        public IEnumerator PlayBgLookAround()
        {
            // Pans the current background right to 200, across to -200, then back to 0. Each leg
            // waits the speed read at the start, so the whole pan takes about three times speed.
            PreparePlayBg();
            float speed = StoryUtil.GetBgSpeed(view.sceneVO);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f, "to", 200f,
                "time", speed,
                "easetype", "easeOutExpo",
                "onupdate", "OnUpdateBgX"
            ));
            yield return new WaitForSeconds(speed);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 200f, "to", -200f,
                "time", StoryUtil.GetBgSpeed(view.sceneVO),
                "easetype", "easeOutExpo",
                "onupdate", "OnUpdateBgX"
            ));
            yield return new WaitForSeconds(speed);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", -200f, "to", 0f,
                "time", StoryUtil.GetBgSpeed(view.sceneVO),
                "easetype", "easeOutExpo",
                "onupdate", "OnUpdateBgX"
            ));
            yield return new WaitForSeconds(speed);
            OnComplete();
        }

        private void OnUpdateBgAlpha(float value)
        {
            CurrentBgBase.GetComponent<CanvasGroup>().alpha = value;
        }
        /// <summary>
        /// Only x is driven; y is forced to 0. The lookup runs every frame and is skipped while the
        /// background is not placed.
        /// </summary>
        private void OnUpdateBgX(float value)
        {
            if (CurrentBg != null)
            {
                RectTransform rect = CurrentBg.GetComponent<RectTransform>();
                Vector2 originalPosition = rect.anchoredPosition;
                rect.anchoredPosition = new Vector2(value, 0f);
            }
        }

        /// <summary>
        /// Characters standing on the background are returned first, because once the background
        /// leaves the bases AddedChars can no longer reach them.
        /// </summary>
        private IEnumerator OnCompleteRemoveBg()
        {
            if (CurrentBg != null)
            {
                var illustrations = CurrentBg.GetComponentsInChildren<Transform>();
                foreach (Transform illustration in illustrations)
                {
                    GameObject illustrationObj = illustration.gameObject;
                    if (StoryUtil.IsChar(illustrationObj))
                    {
                        ReturnCharPrefabToPool(illustrationObj.name);
                    }
                }
            }
            yield return ReturnBgPrefabToPool(string.Empty, view.FinishScene);
        }

        /// <summary>
        /// SetAsFirstSibling puts the background behind the base's other children, since later UI
        /// siblings draw on top. Position and scale are reset so earlier slides do not carry over.
        /// </summary>
        private GameObject PutBgPrefab()
        {
            var prefab = PopBgPrefabFromPool();
            prefab.SetActive(false);
            prefab.transform.SetParent(CurrentBgBase.transform, false);
            prefab.transform.SetAsFirstSibling();
            var rect = prefab.GetComponent<RectTransform>();
            rect.localScale = new Vector3(1f, 1f, 1f);
            rect.localPosition = new Vector3(0f, 0f, 0f);
            return prefab;
        }

        /// <summary>
        /// Works like PopCharPrefabFromPool: an empty path means the current bg_path, the result is
        /// null if nothing matches, and the break keeps the foreach valid after Remove.
        /// </summary>
        private GameObject PopBgPrefabFromPool(string path = "")
        {
            if (path == string.Empty)
            {
                path = sceneVO.bg_path;
            }
            GameObject targetPrefab = null;
            foreach (GameObject prefab in bgPool)
            {
                if (prefab.name == path)
                {
                    targetPrefab = prefab;
                    bgPool.Remove(prefab);
                    break;
                }
            }
            return targetPrefab;
        }

        /// <summary>
        /// The default name is resolved after the first frame's wait, so it follows whatever
        /// sceneVO is current at that point. Each matching background is hidden, moved to the scene
        /// root and pooled, then onFinish runs.
        /// </summary>
        private IEnumerator ReturnBgPrefabToPool(string prefabName = "", Action onFinish = null)
        {
            yield return null;
            if (prefabName == string.Empty)
            {
                prefabName = sceneVO.bg_path;
            }
            foreach (GameObject prefab in AddedBgs)
            {
                if (prefab.name == prefabName)
                {
                    prefab.SetActive(false);
                    prefab.transform.SetParent(null);
                    bgPool.Add(prefab);
                    yield return null;
                }
            }
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Every transition that does not return objects to the pool ends the scene through this
        /// single call.
        /// </summary>
        private void OnComplete()
        {
            view.FinishScene();
        }

        public void Finish()
        {

        }
    }
}
