/*
 * Gathers and initialises the battle scene's unit, detail and hand-card components from the scene
 * hierarchy, then offers bulk operations over them. The constructor pairs each player and enemy
 * unit with a detail panel by position, so the order of children in the scene decides the pairing.
 * Button state, hover, combo frames and SP frames are applied across whole groups, and hand cards
 * are updated by looking up the card already holding a unit or, failing that, an empty slot.
 */
using Core;
using Core.Battle;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes.Battle
{
	public class BattleUnitView
	{
		private BattlePlayerUnit _currentPlayer;

		public List<BattlePlayerUnit> players
		{
			get;
			private set;
		}

		public List<PlayerDetail> playerDetails
		{
			get;
			private set;
		}

		public List<BattleHandCard> handCards
		{
			get;
			private set;
		}

		public List<BattleEnemyUnit> enemies
		{
			get;
			private set;
		}

		public List<EnemyDetail> enemyDetails
		{
			get;
			private set;
		}

		public List<BattleAttackUnit> attackUnits
		{
			get;
			private set;
		}

		public BattleSp sp
		{
			get;
			private set;
		}

		public BattleUnitView(BaseScene scene)
		{
			IconAssets iconAssets = scene.GetComponent<IconAssets>();
			BattleMenu mainMenu = scene.GetComponent<BattleMenu>();
			// The descriptions must be assigned first, since the detail panels below receive them
			// in Init.
			playerDescription = mainMenu.playerDesc;
			enemyDescription = mainMenu.enemyDesc;
			cardDescritption = mainMenu.cardDesc;
			playerDetails = (from u in scene.GetComponentsInChildren<PlayerDetail>(includeInactive: true)
			select u.Init(iconAssets, playerDescription)).ToList();
			BattleScene battleScene = scene as BattleScene;
			// The i-th player unit gets playerDetails[i]; fewer detail panels than player units
			// throws ArgumentOutOfRangeException from the list indexer.
			players = scene.GetComponentsInChildren<BattlePlayerUnit>(includeInactive: true)
				.Select((BattlePlayerUnit u, int i) => u.Init(scene.sceneAssets, battleScene.titleAssets, battleScene.stampAssets, iconAssets, playerDetails[i], mainMenu)).ToList();
			handCards = scene.GetComponentsInChildren<BattleHandCard>(includeInactive: true).ToList();
			enemyDetails = (from u in scene.GetComponentsInChildren<EnemyDetail>(includeInactive: true)
			select u.Init(iconAssets, enemyDescription) as EnemyDetail).ToList();
			// Enemies pair with enemyDetails by index in the same way as players.
			enemies = scene.GetComponentsInChildren<BattleEnemyUnit>(includeInactive: true)
				.Select((BattleEnemyUnit u, int i) => u.Init(iconAssets, enemyDetails[i], mainMenu)).ToList();
			attackUnits = scene.GetComponentsInChildren<BattleAttackUnit>(includeInactive: true).ToList();
			sp = scene.FindDeep<BattleSp>("Sp");
		}

		public bool IsCurrentPlayer(int id)
		{
			// Checks against the core player id, not against the players list.
			return App.core.player.id == id;
		}

		public BattlePlayerUnit GetCurrentPlayer()
		{
			if (_currentPlayer == null)
			{
				// Only a found player is cached; while none has isMe set, every call searches
				// again and returns null.
				_currentPlayer = players.FirstOrDefault((BattlePlayerUnit p) => p.isMe);
			}
			return _currentPlayer;
		}

		public PlayerDescription playerDescription
		{
			get;
			private set;
		}

		public EnemyDescription enemyDescription
		{
			get;
			private set;
		}

		public CardDescription cardDescritption
		{
			get;
			private set;
		}

		public void Dispose()
		{
			// The button, hover and hand-card methods iterate these lists, so they expect to be
			// called before Dispose.
			players = null;
			handCards = null;
			enemies = null;
			attackUnits = null;
		}

		public void EnableButtons()
		{
			foreach (BattlePlayerUnit player in players)
			{
				player.EnableButton();
			}
			foreach (BattleEnemyUnit enemy in enemies)
			{
				enemy.EnableButton();
			}
			foreach (BattleHandCard card in handCards)
			{
				card.EnableButton();
			}
		}

		public void DisableButtons()
		{
			foreach (BattlePlayerUnit player in players)
			{
				player.DisableButton();
			}
			foreach (BattleEnemyUnit enemy in enemies)
			{
				enemy.DisableButton();
			}
			// Hand cards go through DisableHandCardButtons, the same loop used on its own
			// elsewhere.
			DisableHandCardButtons();
		}

		public void StartHoverCards()
		{
			foreach (BattlePlayerUnit player in players)
			{
				player.StartHoverCards();
			}
		}

		public void StopHoverCards()
		{
			foreach (BattlePlayerUnit player in players)
			{
				player.StopHoverCards();
			}
		}

		public void ShowComboFrames(List<WeaponType> weaponTypes)
		{
			// Only cards whose IsComboAvailable accepts weaponTypes are touched; others keep their
			// current frame state.
			foreach (BattleHandCard item in handCards.Where((BattleHandCard c) => c.IsComboAvailable(weaponTypes)))
			{
				item.ShowComboFrame();
			}
		}

		public void HideComboFrames(List<WeaponType> weaponTypes)
		{
			foreach (BattleHandCard item in handCards.Where((BattleHandCard c) => c.IsComboAvailable(weaponTypes)))
			{
				item.HideComboFrame();
			}
		}

		public void HideAllComboFrames()
		{
			handCards.ForEach(delegate(BattleHandCard u)
			{
				u.HideComboFrame();
			});
		}

		public void UpdateHandCard(AllyUnit allyUnit, int sp)
		{
			// If no card holds the unit and no slot is empty, the lookup gives null and nothing is
			// updated; the sp parameter shadows the sp property here.
			BattleHandCard battleHandCard = FindHandCardOrEmpty(allyUnit.id);
			if (!(battleHandCard == null))
			{
				battleHandCard.SetData(allyUnit);
				battleHandCard.SetSp(sp);
			}
		}

		private BattleHandCard FindHandCardOrEmpty(int unitID)
		{
			// A card already showing the unit wins; e.g. cards [id 5, empty, id 7] with unitID 9
			// find no match, so the empty second card is returned.
			BattleHandCard battleHandCard = handCards.FirstOrDefault((BattleHandCard u) => !u.IsEmpty() && u.GetUnitID() == unitID);
			if (battleHandCard != null)
			{
				return battleHandCard;
			}
			return handCards.FirstOrDefault((BattleHandCard u) => u.IsEmpty());
		}

		public void DisableHandCardButtons()
		{
			foreach (BattleHandCard handCard in handCards)
			{
				handCard.DisableButton();
			}
		}

		public void HideHandCardsSpFrame()
		{
			foreach (BattleHandCard handCard in handCards)
			{
				handCard.HideSpFrame();
			}
		}

		public bool IsAnyHandCardAnimating()
		{
			// Returns false when there are no hand cards.
			return handCards.Any((BattleHandCard c) => c.IsAnimating());
		}
	}
}
