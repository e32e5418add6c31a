/*
 * Holds the hp and target bar images of an enemy gauge.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleEnemyGauge : MonoBehaviour
    {
        public Image hpBar;
        public Image targetBar;
    }
}
