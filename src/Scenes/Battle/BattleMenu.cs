/*
 * Holds references to the battle's menu panels and reacts to two battle events. When the next
 * units arrive, it hides the player, enemy and card description panels. When init info arrives, it
 * finds the local player's entry by id and passes it to mainMenu to fill the deck cards.
 */
using System.Linq;
using Core;
using Core.Battle;
using Core.Battle.Message;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Scenes.Battle {
    //********************************************************************************
    /// バトルメニュークラスです。
    //********************************************************************************
    public class BattleMenu : BaseScript {
        public BattleMainMenu mainMenu;
        public BattleStamp stampMenu;
        public PlayerDescription playerDesc;
        public EnemyDescription enemyDesc;
        public CardDescription cardDesc;
        public BattleActionMessage message;
        public Image rgb;

        public void ReceivedNextUnitsInfo() {
            playerDesc.SetActive(false);
            enemyDesc.SetActive(false);
            cardDesc.SetActive(false);
        }

        public void ReceivedInitInfo(InitInfo initInfo) {
            // If no entry matches the local player's id, the deck cards keep their previous
            // contents.
            var player = initInfo.players.FirstOrDefault(p => p.id == App.core.player.id);
            if (player != null) {
                mainMenu.SetUnitData(player);
            }
        }
    }
}
