/*
 * Fills the reward popup with the reward's name and description; unlike the unit and weapon
 * windows, it loads no assets.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Scenes;
using Shared;

namespace Core
{
    public class RewardDescriptionWindow : DescriptionWindow
    {
        [SerializeField] private Text _name;
        [SerializeField] private Text _description;

        public void SetData(RewardVO vo)
        {
            _name.text = vo.name;
            _description.text = vo.description;
        }
    }
}
