/*
 * Asks the login bonus proxy for bonuses and, when any are returned, builds the reception effect
 * window. It then loads the window's assets, initialises and plays it, and destroys it once
 * playback ends.
 */
using System.Collections;
using Core;
using Core.VO;
using Shared.Modal;
using UnityEngine;

namespace Scenes.Home
{
    public class LoginBonusReceiver : BaseScript
    {
        [SerializeField]
        GameObject _loginBonusReceiveEffectPrefab;

        SceneAssets _sceneAssets;

        public IEnumerator ReceiveIfNeeded(SceneAssets sceneAssets)
        {
            _sceneAssets = sceneAssets;

            LoginBonusReceiveResVO responseVO = null;
            App.proxy.loginBonusProxy.Receive().Done(resVO => responseVO = resVO).Catch(BaseScene.ShowError);
            // The coroutine resumes only after the request delivers a response; an empty bonus
            // list ends it without showing anything.
            yield return new WaitUntil(() => responseVO != null);
            if (responseVO.login_bonuses.Count == 0)
            {
                yield break;
            }

            yield return ShowEffect(responseVO);
        }

        public IEnumerator ShowEffect(LoginBonusReceiveResVO vo)
        {
            var effect = BaseWindow.BuildFromPrefab<LoginBonusReceiveEffect>(_loginBonusReceiveEffectPrefab);
            yield return effect.LoadAssets(vo, _sceneAssets);
            effect.Init(vo, _sceneAssets);
            yield return effect.Show();
            GameObject.Destroy(effect.gameObject);
        }
    }
}
