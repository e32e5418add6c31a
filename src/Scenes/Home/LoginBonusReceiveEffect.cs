/*
 * Plays the full-screen login bonus reception. LoadAssets must finish before Init, which places
 * the reception NPC, info bar and background. Show then opens the window, plays its intro and
 * voice, and goes through the bonuses one board at a time. Each board waits for the next button
 * before it animates out and is destroyed, and the hide animation starts after the last board.
 */
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core.VO;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Home
{
    /// <summary>
    /// PlayVoice in Show uses the CriVoiceHandler on the same object, so the component is required.
    /// </summary>
    [RequireComponent(typeof(CriVoiceHandler))]
    public class LoginBonusReceiveEffect : BaseWindow
    {
        [SerializeField]
        Animator _animator;

        [SerializeField]
        GameObject _content;

        [SerializeField]
        GameObject _boardPrefab;

        [SerializeField]
        GameObject _boardRoot;

        [SerializeField]
        Animator _boardRootAnimator;

        [SerializeField]
        GameObject _npcRoot;

        [SerializeField]
        Image _bg;

        [SerializeField]
        Button _nextButton;

        [SerializeField]
        GameObject _infobarPrefab;

        [SerializeField]
        GameObject _infoBarRoot;

        LoginBonusRewardInfoBar _infoBar;

        NpcVO _npcVO;

        List<LoginBonusVO> _loginBonusVOs;

        SceneAssets _sceneAssets;

        public IEnumerator LoadAssets(LoginBonusReceiveResVO vo, SceneAssets sceneAssets)
        {
            yield return LoginBonusBoard.LoadAssets(vo.login_bonuses, sceneAssets);
            yield return sceneAssets.Load(new List<string> { vo.reception.bg_path }, typeof(Sprite));
            yield return sceneAssets.Load(new List<string> { vo.reception.npc.illustration_path }, typeof(GameObject));
        }

        public void Init(LoginBonusReceiveResVO vo, SceneAssets sceneAssets)
        {
            _npcVO = vo.reception.npc;
            _loginBonusVOs = vo.login_bonuses;
            _sceneAssets = sceneAssets;

            // The next button and content stay hidden until Show and each board reach the point
            // where they are needed.
            _nextButton.SetActive(false);
            _content.SetActive(false);

            var npcPrefab = _npcRoot.AddPrefab(sceneAssets.Find<GameObject>(vo.reception.npc.illustration_path));
            var renderer = npcPrefab.AddComponent<IllustrationView>();
            renderer.Init();
            renderer.ShowStory(vo.reception.npc.emotion_type);
            renderer.SetActive(true);

            _infoBar = _infoBarRoot.AddPrefab<LoginBonusRewardInfoBar>(_infobarPrefab);
            _infoBar.Init();
            _bg.sprite = sceneAssets.Find<Sprite>(vo.reception.bg_path);
        }

        public IEnumerator Show()
        {
            Open();
            _content.SetActive(true);
            _animator.Play("Show");
            // Waiting one frame lets the played state start before WaitForAnimation observes the
            // animator; ShowBoard repeats this before each wait.
            yield return null;
            yield return new WaitForAnimation(_animator, 0, 1);
            GetComponent<CriVoiceHandler>().PlayVoice(_npcVO.cuesheet, _npcVO.cue_id);

            foreach (var v in _loginBonusVOs)
            {
                yield return ShowBoard(v);
            }
            _animator.Play("Hide");
        }

        IEnumerator ShowBoard(LoginBonusVO vo)
        {
            var board = CreateBoard(vo);
            board.Show();
            _boardRootAnimator.Play("Show");
            yield return null;
            yield return new WaitForAnimation(_boardRootAnimator, 0, 1);
            board.PressStamp();
            _infoBar.Show();
            _nextButton.SetActive(true);
            // Selects the next button through the app's event handler so it becomes the selected
            // UI element.
            Core.AppEventHandler.Select(_nextButton);
            // The listener sets a local flag that WaitUntil polls, so this coroutine pauses until
            // the player presses next. Each board binds a fresh flag.
            bool next = false;
            _nextButton.SetListener(() => next = true);
            yield return new WaitUntil(() => next);
            _boardRootAnimator.Play("Hide");
            _infoBar.Hide();
            yield return null;
            yield return new WaitForAnimation(_boardRootAnimator, 0, 1);
            Destroy(board.gameObject);
        }

        LoginBonusBoard CreateBoard(LoginBonusVO vo)
        {
            var board = _boardRoot.AddPrefab<LoginBonusBoard>(_boardPrefab);
            board.Init(vo, _sceneAssets);
            board.ShowLowerTitle();

            // The cell for the reward received now has its stamp hidden and its data passed to the
            // info bar. PressStamp in ShowBoard then stamps it after the board animation.
            var cell = board.GetCellReceivedNow();
            cell.HideStamp();
            _infoBar.SetData(cell.vo);

            return board;
        }
    }
}
