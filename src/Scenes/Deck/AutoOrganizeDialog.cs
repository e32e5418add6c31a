/*
 * Dialog that collects auto-organize options for a deck and passes them to DeckView.AutoOrganize
 * when the decide button is pressed, then closes. The background and cancel button close it
 * without applying anything.
 */
namespace Scenes.Deck
{
    using Core;
    using Core.VO;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class AutoOrganizeDialog : BaseScript
    {
        [SerializeField] Button background = null;
        [SerializeField] Button cancelButton = null;
        [SerializeField] Button decideButton = null;
        [SerializeField] Toggle mainUnits = null;
        [SerializeField] Toggle weapons = null;
        [SerializeField] List<Toggle> attrs = null;
        [SerializeField] Toggle hp = null;
        [SerializeField] Toggle attack = null;

        DeckView deckView;

        public void Init(DeckView deckView)
        {
            this.deckView = deckView;

            background.SetListener(Hide);
            cancelButton.SetListener(Hide);
            decideButton.SetListener(OnAutoOrganize);
            // Each of these toggles refreshes its label color once now and again on every value
            // change.
            new List<Toggle>() { mainUnits, weapons, hp, attack }.ForEach(toggle
                => {
                    toggle.SetToggleLabelColor();
                    toggle.SetListener<bool>(_ => { toggle.SetToggleLabelColor(); });
                }
            );
        }

        public void OnAutoOrganize()
        {
            // A null entry in attrs counts as off rather than being dropped, so each position in
            // the passed list matches its serialized slot.
            deckView.AutoOrganize(hp.isOn, mainUnits.isOn, weapons.isOn, attrs.Select(toggle => toggle != null && toggle.isOn).ToList());
            Hide();
        }

        public void Show() => SetActive(true);
        public void Hide() => SetActive(false);
    }
}
