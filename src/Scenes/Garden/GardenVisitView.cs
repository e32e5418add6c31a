/*
 * Switches the shared garden controls into a visiting mode. Show turns on the back button and
 * wires it to load the friend scene. It also shows the menu group with the move button while
 * hiding edit and effect, and drops the group lower. Hide turns these off and puts the group back
 * at its other offset.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Scenes.Garden
{
    public class GardenVisitView : GardenBaseView
    {
        [SerializeField] private GameObject menuButtonGroup;
        [SerializeField] private Button moveButton;
        [SerializeField] private Button editButton;
        [SerializeField] private Button cameraButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button effectButton;

        public GardenVisitView()
        {

        }

        public override void Show()
        {
            Debug.Log("GardenVisitView.Show");
            backButton.SetActive(true);
            // Pressing back leaves the visited garden by loading the friend scene.
            UnityAction act = () => {
                Scenes.Friend.FriendScene.Load();
            };
            backButton.SetListener(act);
            menuButtonGroup.SetActive(true);
            moveButton.SetActive(true);
            editButton.SetActive(false);
            effectButton.SetActive(false);
            // The -100 offset used while visiting pairs with the -20 that Hide sets, so change
            // both together if the layout moves.
            menuButtonGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
            return;
        }

        public override void Hide()
        {
            backButton.SetActive(false);
            menuButtonGroup.SetActive(false);
            moveButton.SetActive(false);
            moveButton.SetActive(false);
            menuButtonGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20);
            return;
        }
    }
}
