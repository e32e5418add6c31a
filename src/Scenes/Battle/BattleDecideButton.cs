/*
 * Wraps the decide button so that disabling it also greys it out.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Battle
{
    [RequireComponent(typeof(Button))]
    public class BattleDecideButton : MonoBehaviour
    {
        [SerializeField]
        Button button;

        [SerializeField]
        Image image;

        [SerializeField]
        Material grayScale;

        public void SetListener(UnityAction action)
        {
            button.SetListener(action);
        }

        /// <summary>
        /// Write-only. False applies the grayscale material; true clears it so the image falls back
        /// to its default material.
        /// </summary>
        public bool interactable
        {
            set
            {
                button.interactable = value;
                image.material = value ? null : grayScale;
            }
        }

    }
}
