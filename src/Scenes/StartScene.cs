/*
 * Entry scene that sends the player to the title. WebGL builds run the title's login coroutine on
 * this scene, and other platforms load the title scene directly.
 */
using UnityEngine;
using Scenes.Title;

namespace Scenes {

    public class StartScene : BaseScene
    {
        public void Init()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer) {
                StartCoroutine(TitleScene.LoginForWebGL());
            } else {
                TitleScene.Load ();
            }
        }
    }
}
