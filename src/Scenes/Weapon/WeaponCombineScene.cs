/*
 * Runs the weapon combine screen. Load fetches combine data from the server, switches scenes and
 * loads the material icons, and only then does Init build the views and fade in. The screen
 * alternates between a Select state, which previews the result of the chosen materials, and a
 * Materials state, where the material list is edited. ChangeState moves between the two behind a
 * blank modal and animations. The weapon VO and the filtered material list are scene state: the
 * click handlers read them, and the again flow replaces them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Cri;
using Shared;
using Core;
using Core.VO;

namespace Scenes.Weapon
{
	public class WeaponCombineScene : BaseScene
	{
		[SerializeField]
		private GameObject topUi;

		[SerializeField]
		private WeaponCombineSelectMaterialView selectView;

		[SerializeField]
		private GameObject combinePredictsView;

		[SerializeField]
		private GameObject materialWeapon;

		[SerializeField]
		private WeaponCombineMaterialWeaponListView materialsView;

		[SerializeField]
		private Animator rightPanelAnimator;

		[SerializeField]
		private WeaponCombinePutWeaponBodyView putBodyView;

		[SerializeField]
		private WeaponCombinePutWeaponExpView putExpView;

		[SerializeField]
		private WeaponCombineConfirmDialogView confirmDialogView;

		[SerializeField]
		private WeaponCombineResultDialogView resultDialogView;

		/// <summary>
		/// Starts as None, the enum default, until InitVO sets Select; ChangeState updates it
		/// midway through a transition.
		/// </summary>
		StateType stateType;

		private const string PageTitle = "武器強化";
		private const string SelectStateDescription = "強化に使う素材を選ぼう";
		private const string MaterialsStateDescription = "強化に使う素材を選ぼう";

		[HideInInspector]
		public CriAtomSource cri { get; private set; }

		[HideInInspector]
		public CriJingleHandler jingle { get; private set; }

		[HideInInspector]
		private WeaponVO weaponVO;

		[HideInInspector]
		private List<WeaponVO> materialWeaponVOs;

		[HideInInspector]
		private int maxWeaponNum;

		//=========================================================
		// Load
		//=========================================================
		public static void Load(int weaponId)
		{
			App.layer.modal.ShowLoading(1.4f);
			// On success the response goes to LoadWithInit, and any failure goes to ShowError.
			App.proxy.weapon.ShowCombine(weaponId)
			   .Done(LoadWithInit)
			   .Catch(ShowError);
		}

		public static void LoadWithInit(WeaponShowCombineResVO vo)
		{
			LoadScene(
				"WeaponCombine",
				(BaseScene baseScene) =>
				{
					// The cast assumes the loaded scene's BaseScene is this type; if it is not,
					// scene is null and LoadAssets throws.
					var scene = baseScene as WeaponCombineScene;
					scene.LoadAssets(vo);
				}
			);
		}

		public void LoadAssets(WeaponShowCombineResVO vo)
		{
			// Init runs only after the coroutine has finished loading the icons, so
			// ShowSelectState can find the sprites in sceneAssets.
			StartCoroutine(LoadAssetsInternal(vo, Init));
		}

		public IEnumerator LoadAssetsInternal(WeaponShowCombineResVO vo, System.Action<WeaponShowCombineResVO> onFinish)
		{
			yield return sceneAssets.LoadAssetsFromBundle(
				AssetBundles.Paths.weapon_icon,
				BuildWeaponSpriteAssetNames(vo),
				typeof(Sprite)
			);
			onFinish(vo);
		}

		List<string> BuildWeaponSpriteAssetNames(WeaponShowCombineResVO vo)
		{
			// Duplicate paths are removed so each icon is requested once: two materials sharing an
			// icon yield one name.
			return vo.material_weapons.Select(weaponVO => weaponVO.icon_path).Distinct().ToList();
		}

//=========================================================
// Init
//=========================================================

		public void Init(WeaponShowCombineResVO vo)
		{
			SetCommonCamera();
			InitVO(vo);
			StartCoroutine(FadeIn());
		}

		public void InitVO(WeaponShowCombineResVO vo)
		{
			weaponVO = vo.weapon;
			// The weapon being enhanced is dropped from the candidates by id, so it is never
			// offered as its own material.
			materialWeaponVOs = vo.material_weapons
				.Where(w => w.id != weaponVO.id)
				.ToList();
			// The sound source is added only once; a repeated InitVO reuses it.
			if (cri == null)
			{
				cri = gameObject.AddComponent<CriAtomSource>();
				cri.cueSheet = "se_system";
				cri.playOnStart = false;
				cri.loop = false;
			}
			jingle = gameObject.AddComponent<CriJingleHandler>();
			App.core.weaponExpMasterVOs = vo.exp_masters;

			// The body view's button opens the combine confirmation, while the exp view's button
			// returns to the Select state.
			putBodyView.Init(weaponVO, OnClickShowConfirmButton);
			putBodyView.RemoveSourceWeapon();

			putExpView.Init(weaponVO, OnClickSelectMaterialsButton);
			putExpView.RemoveSourceWeapon();

			// The select view's button starts the transition to the Materials state.
			selectView.Init(
				weaponVO,
				() => StartCoroutine(ChangeState(StateType.Materials))
			);

			materialsView.Init(
				weaponVO,
				materialWeaponVOs,
				sceneAssets,
				this
			);

			confirmDialogView.Init(OnClickCombineButton);
			resultDialogView.Init(OnClickChangeWeaponButton, OnClickAgainButton, this);

			// State is set directly rather than through ChangeState, so the first entry plays no
			// exit animation.
			stateType = StateType.Select;
			ShowSelectState();
		}

//=========================================================
// Dispose
//=========================================================

		public override void Dispose()
		{
			// Clear needs InitVO to have set the list first.
			weaponVO = null;
			materialWeaponVOs.Clear();
			materialWeaponVOs = null;
			base.Dispose();
		}

//=========================================================
// FadeIn
//=========================================================

		public override IEnumerator FadeIn()
		{
			// The back handler is bound here, and what it does depends on stateType at the time of
			// the click.
			App.layer.menu.ShowMenuButton(string.Empty);
			ShowTitle(
				PageTitle,
				SelectStateDescription, 
				OnClickBackButton
			);
			yield return fader.FadeIn();
		}

//=========================================================
// FadeOut
//=========================================================

		public override IEnumerator FadeOut()
		{
			HideTitle();
			yield return fader.FadeOut();
		}

//=========================================================
// Transition
//=========================================================

		enum StateType
		{
			None,
			Select,
			Materials
		}

		/// <summary>
		/// Order: show the blank modal, play the current state's right-panel exit, play the shared
		/// left exit, swap the state and its views while hidden, play the left entry, then hide the
		/// modal. Each Play written here is followed by one null yield, so the animator has
		/// switched state before WaitForAnimation checks it.
		/// </summary>
		IEnumerator ChangeState(StateType nextStateType)
		{
			App.layer.modal.ShowBlankModal();
			// With stateType None, no right-panel exit plays and only the left transition runs.
			switch (stateType)
			{
				case StateType.Select:
					rightPanelAnimator.Play("EndWeaponBody");
					yield return null;
					yield return new WaitForAnimation(rightPanelAnimator);
					break;
				case StateType.Materials:
					rightPanelAnimator.Play("EndWeaponExp");
					yield return null;
					yield return new WaitForAnimation(rightPanelAnimator);
					break;
			}
			var transitionAnimator = GetComponent<Animator>();
			transitionAnimator.Play("EndLeft");
			yield return null;
			yield return new WaitForAnimation(transitionAnimator);
			// The new state is stored before its views are shown, so a back click from here on
			// acts on the new state.
			stateType = nextStateType;
			switch (stateType)
			{
				case StateType.Select:
					ShowSelectState();
					break;
				case StateType.Materials:
					ShowMaterialsState();
					break;
			}
			transitionAnimator.Play("StartLeft");
			yield return null;
			yield return new WaitForAnimation(transitionAnimator);

			// Stars are highlighted only for Select, and only after the entry animation has
			// finished.
			if (stateType == StateType.Select)
			{
				putBodyView.HighlightStars();
			}

			// The blank modal shown at the start is removed only here, after every animation wait.
			App.layer.modal.HideBlankModal();
		}

//=========================================================
// Select
//=========================================================

		void ShowSelectState()
		{
			UpdateTitle(
				string.Empty, 
				SelectStateDescription
			);
			materialWeapon.SetActive(false);
			selectView.gameObject.SetActive(true);
			combinePredictsView.SetActive(true);

			// Icons are built from the list view's current selection, in its order, so icon i
			// matches material i there.
			List<Sprite> icons = new List<Sprite>();
			foreach (var materialWeaponVO in materialsView.materialWeaponVOs)
			{
				icons.Add(sceneAssets.Find<Sprite>(materialWeaponVO.icon_path));
			}
			selectView.Put(icons);

			putBodyView.PutSourceWeapon(sceneAssets.Find<Sprite>(weaponVO.icon_path));

			topUi.SetActive(false);
			rightPanelAnimator.Play("StartWeaponBody");
		}

//=========================================================
// Materials
//=========================================================

		void ShowMaterialsState()
		{
			UpdateTitle(
				string.Empty, 
				MaterialsStateDescription
			);
			selectView.gameObject.SetActive(false);
			combinePredictsView.SetActive(false);
			materialWeapon.gameObject.SetActive(true);
			// The selection is backed up before the list is refreshed, so a back click can restore
			// it through Rollback.
			materialsView.BackUp();
			materialsView.UpdateList(true);
			putExpView.PutSourceWeapon();
			topUi.SetActive(true);
			rightPanelAnimator.Play("StartWeaponExp");
		}

//=========================================================
// OnClick
//=========================================================

		void OnClickBackButton()
		{
			// From Materials, back discards the edits with Rollback and returns to Select. From
			// Select or any other state, it leaves for the weapon scene.
			switch (stateType)
			{
				case StateType.Select:
					WeaponScene.Load();
					break;
				case StateType.Materials:
					materialsView.Rollback();
					StartCoroutine(ChangeState(StateType.Select));
					break;
				default:
					WeaponScene.Load();
					break;
			}
		}

		void OnClickLockButtons()
		{
			// ロック機能呼び出し
			App.proxy.weapon.ToggleLock(weaponVO.id)
				.Done((WeaponToggleLockResVO resVO) =>
				{
					// 武器状態上書き
					weaponVO = resVO.weapon;
				})
				.Catch(ShowError);
		}

		/// <summary>
		/// Unlike back, this returns to Select without Rollback, so the material edits are kept.
		/// </summary>
		void OnClickSelectMaterialsButton()
		{
			StartCoroutine(ChangeState(StateType.Select));
		}

		/// <summary>
		/// Icons come from the list view's current selection, as in ShowSelectState.
		/// </summary>
		void OnClickShowConfirmButton()
		{
			List<Sprite> icons = new List<Sprite>();
			foreach (var materialWeaponVO in materialsView.materialWeaponVOs)
			{
				icons.Add(sceneAssets.Find<Sprite>(materialWeaponVO.icon_path));
			}
			confirmDialogView.Show(weaponVO, icons);
		}

		void OnClickCombineButton()
		{
			// Ids are sent in the list view's selection order.
			List<int> materialWeaponIds = new List<int>();
			foreach (var materialWeaponVO in materialsView.materialWeaponVOs)
			{
				materialWeaponIds.Add(materialWeaponVO.id);
			}
			App.layer.modal.ShowLoading(1.4f);
			App.proxy.weapon.Combine(weaponVO.id, materialWeaponIds)
				.Done((WeaponCombineResVO weaponCombineResVO) =>
				{
					// The loading overlay is hidden once the server answers, before the icon load
					// starts.
					App.layer.modal.HideLoading();
					// weaponVO still holds the state from before the combine. The result dialog
					// gets it together with the response and the icon, which is looked up after
					// the async load finishes.
					StartCoroutine(sceneAssets.LoadAsync(
						weaponVO.icon_path.ToList(), 
						typeof(Sprite),
						_ =>
						{
							var icon = sceneAssets.Find<Sprite>(weaponVO.icon_path);
							resultDialogView.Show(weaponVO, weaponCombineResVO, icon);
						}
					));
				})
				.Catch(ShowError);
		}

		void OnClickChangeWeaponButton()
		{
			WeaponScene.Load();
		}
		
		void OnClickAgainButton()
		{
			// Refetches the combine data for the same weapon and resets every view for a fresh
			// round.
			App.proxy.weapon.ShowCombine(weaponVO.id)
				.Done((WeaponShowCombineResVO resVO) => 
				{
					weaponVO = resVO.weapon;
					this.materialWeaponVOs = resVO.material_weapons
						.Where(w => w.id != weaponVO.id)
						.ToList();
					materialsView.UpdateWeapon(weaponVO);
					materialsView.UpdateWeaponVOs(this.materialWeaponVOs);
					// Both the current selection and its backup are cleared, so a later Rollback
					// cannot bring back materials that were just used.
					materialsView.Remove();
					materialsView.BackUpRemove();
					selectView.UpdateWeaponVO(weaponVO);
					// This also rolls the select view's list view back and redraws the gauges for
					// the new weapon VO.
					selectView.RemoveMaterailWeapons();
					putExpView.UpdateWeaponVO(weaponVO);
					putBodyView.Init(weaponVO, OnClickShowConfirmButton);
					putBodyView.UpdateSelectedWeapons();
				});
		}
	}
}
