using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes.Home;

namespace Scenes.Weapon
{
	/// <summary>
	/// Weapon list screen. In the List state a tapped weapon opens its detail dialog (lock,
	/// combine, enhance); in the Exchange state taps pick the weapons to exchange for currency.
	/// </summary>
	public class WeaponScene : BaseScene
	{
		public enum StateType
		{
			List,
			Exchange
		}

		[SerializeField]
		private WeaponListView listView;

		[SerializeField]
		private WeaponDetailDialogView detailDialogView;

		[SerializeField]
		private ExchangeDetailView exchangeDetailView;

		[SerializeField]
		private ExchangeConfirmDialogView exchangeConfirmDialogView;

		[SerializeField]
		private ExchangeResultDialogView exchangeResultDialogView;

		[SerializeField]
		private Button exchangeButton;

		[SerializeField]
		private Button exchangeConfirmButton;

		private const string PageTitle = "武器一覧";
		private const string ExchangeTitle = "武器交換";

		public StateType stateType { get; private set; }

		/// <summary>
		/// The weapons picked for exchange, in the order they were picked.
		/// </summary>
		public readonly List<WeaponVO> selectedWeapons = new List<WeaponVO>();

//=========================================================
// Load
//=========================================================

		public static void Load()
		{
			App.layer.modal.ShowLoading(1.4f);
			App.proxy.weapon.Weapons()
				.Done(LoadWithInit)
				.Catch(ShowError);
		}

		public static void LoadWithInit(WeaponsResVO vo)
		{
			LoadScene(
				SceneName.Weapon,
				(BaseScene baseScene) =>
				{
					var scene = baseScene as WeaponScene;
					scene.LoadAssets(vo);
				},
				SceneMode.RemoveAllScenes
			);
		}

		public void LoadAssets(WeaponsResVO vo)
		{
			StartCoroutine(LoadAssetsInternal(vo));
		}

		IEnumerator LoadAssetsInternal(WeaponsResVO vo)
		{
			var iconPaths = vo.weapons.Select(weaponVO => weaponVO.icon_path).Distinct().ToList();
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, iconPaths, typeof(Sprite));
			Init(vo);
		}

//=========================================================
// Init
//=========================================================

		public void Init(WeaponsResVO vo)
		{
			SetCommonCamera();
			// The exp gauge in the detail dialog reads the exp table from App.core.
			App.core.weaponExpMasterVOs = vo.exp_masters;

			stateType = StateType.List;
			selectedWeapons.Clear();

			listView.Init(vo, this, sceneAssets);
			detailDialogView.Init(OnToggleLock);
			exchangeConfirmDialogView.Init(OnClickExchangeConfirmButton);
			exchangeButton.SetListener(OnClickExchangeButton);
			exchangeConfirmButton.SetListener(OnClickOpenExchangeConfirmButton);

			ShowListState();
			StartCoroutine(FadeIn());
		}

		public override IEnumerator FadeIn()
		{
			App.layer.menu.ShowMenuButton(SceneName.Weapon);
			ShowTitle(PageTitle, string.Empty, OnClickBackButton);
			yield return fader.FadeIn();
		}

		public override IEnumerator FadeOut()
		{
			HideTitle();
			yield return fader.FadeOut(true);
		}

//=========================================================
// State
//=========================================================

		void ShowListState()
		{
			stateType = StateType.List;
			selectedWeapons.Clear();
			UpdateTitle(PageTitle);
			exchangeDetailView.SetActive(false);
			exchangeButton.SetActive(true);
			exchangeConfirmButton.SetActive(false);
			listView.UnSelect();
			listView.UpdateList();
		}

		void ShowExchangeState(CurrencyVO currency)
		{
			stateType = StateType.Exchange;
			selectedWeapons.Clear();
			UpdateTitle(ExchangeTitle);
			exchangeDetailView.Init(currency.gold, currency.silver, currency.bronze);
			exchangeConfirmDialogView.SetCurrency(currency.gold, currency.silver, currency.bronze);
			exchangeDetailView.SetActive(true);
			exchangeButton.SetActive(false);
			exchangeConfirmButton.SetActive(true);
			exchangeConfirmButton.SetInteractable(false);
			listView.UnSelect();
			listView.UpdateList();
		}

		/// <summary>
		/// A weapon gives currency when it is exchanged only if it yields some gold, silver or
		/// bronze.
		/// </summary>
		public bool IsExchangeable(WeaponVO weaponVO)
		{
			return weaponVO.exchange_gold > 0 || weaponVO.exchange_silver > 0 || weaponVO.exchange_bronze > 0;
		}

//=========================================================
// OnClick
//=========================================================

		/// <summary>
		/// Called by the list after it has stored the tapped cell as its selection.
		/// </summary>
		public void OnClickWeaponCell(WeaponCellView cellView)
		{
			WeaponVO weaponVO = cellView.weaponVO;
			if (stateType == StateType.Exchange)
			{
				// A second tap takes the weapon out again; locked, equipped and worthless weapons
				// are never picked.
				WeaponVO selected = selectedWeapons.FirstOrDefault(vo => vo.id == weaponVO.id);
				if (selected != null)
				{
					selectedWeapons.Remove(selected);
				}
				else if (!weaponVO.locked && !weaponVO.in_deck && IsExchangeable(weaponVO))
				{
					selectedWeapons.Add(weaponVO);
				}
				exchangeDetailView.UpdateDetail(selectedWeapons);
				exchangeConfirmButton.SetInteractable(selectedWeapons.Count > 0);
			}
			else
			{
				detailDialogView.PutWeapon(weaponVO, sceneAssets.Find<Sprite>(weaponVO.icon_path));
				detailDialogView.Show();
			}
		}

		void OnClickBackButton()
		{
			if (stateType == StateType.Exchange)
			{
				ShowListState();
			}
			else
			{
				HomeScene.Load();
			}
		}

		void OnToggleLock()
		{
			App.proxy.weapon.ToggleLock(listView.selectedWeaponVO.id)
				.Done((WeaponToggleLockResVO resVO) =>
				{
					listView.UpdateToggleLockWeaponVO(resVO.weapon);
					detailDialogView.ToggleLockButton(resVO.weapon.locked);
				})
				.Catch(ShowError);
		}

		void OnClickExchangeButton()
		{
			App.layer.modal.ShowLoading(1.4f);
			App.proxy.weapon.WeaponExchangeList()
				.Done((CurrencyVO currency) =>
				{
					App.layer.modal.HideLoading();
					ShowExchangeState(currency);
				})
				.Catch(ShowError);
		}

		void OnClickOpenExchangeConfirmButton()
		{
			exchangeConfirmDialogView.Open(selectedWeapons, sceneAssets);
		}

		void OnClickExchangeConfirmButton()
		{
			exchangeConfirmDialogView.SetActive(false);
			List<int> weaponIds = selectedWeapons.Select(vo => vo.id).ToList();
			App.layer.modal.ShowLoading(1.4f);
			App.proxy.weapon.WeaponExchange(weaponIds)
				.Done((WeaponExchangeResVO resVO) =>
				{
					App.layer.modal.HideLoading();
					exchangeResultDialogView.Init(resVO, resVO.exchange_num);
					exchangeResultDialogView.SetActive(true);

					// The reply holds every weapon still owned, which replaces the list; the
					// exchange goes on from the new currency.
					listView.UpdateNum(resVO.weapons.Count, resVO.max_weapon_num);
					listView.UpdateWeaponVOs(resVO.weapons);
					ShowExchangeState(resVO.after_currency);
				})
				.Catch(ShowError);
		}
	}
}
