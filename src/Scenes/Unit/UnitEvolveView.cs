/*
 * Runs the evolve tab. Init wires the items view and confirm dialog and fills them from the evolve
 * response. The evolve button opens the confirm dialog, and confirming sends the Evolve request.
 * Its result starts a coroutine that loads illustrations and a name sprite, spawns a cut-in copy,
 * prepares the result view and plays the effect. When the effect finishes, the copy is destroyed
 * and swiping and the menu button return. unitVO stays the pre-evolution unit, which the coroutine
 * compares with the response.
 */
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core;
using Core.VO;
using Scenes.Gacha;
using Shared.Modal;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEvolveView : BaseScript
  {
    [SerializeField]
    private UnitEvolveItemsView itemsView;

    [SerializeField]
    private GameObject evolveGO;

    [SerializeField]
    private UnitEvolveConfirmDialogView confirmDialogView;

    [SerializeField]
    private UnitEvolveResultView resultView;

    [SerializeField]
    private GameObject cutInParent;

    [SerializeField]
    private EvolveUnitCutIn cutIn;

    [SerializeField]
    private Button finishButton;

    private UnitScene unitScene;
    private SceneAssets assets;
    private UnitVO unitVO;

    public UnitEvolveView()
    {
    }

    /// <summary>
    /// Reads the active state of the serialized cutIn object, not of the copies made in
    /// EvolveEffect.
    /// </summary>
    public bool IsEvolved {get { return cutIn.gameObject.activeSelf; }}

    public static readonly string maxErrorMsg = "これ以上覚醒できません。";

    public void Init(UnitScene unitScene, UnitShowEvolveResVO vo, SceneAssets assets)
    {
      this.unitScene = unitScene;
      unitVO = vo.unit;
      this.assets = assets;
      itemsView.Init(vo.unit, vo.items, unitScene, OnClickShowConfirmButton);
      confirmDialogView.Init(OnClickEvolveButton);
      InitVO(vo);
    }

    public void InitVO(UnitShowEvolveResVO vo)
    {
      // Looks up assets already held by the SceneAssets given to Init. Icons follow evolve_items
      // order, so UnitEvolveItemsView can match them by index.
      GameObject prefab = assets.Find<GameObject>(vo.unit.illustration_path);
      var icons = new List<Sprite>();
      foreach (ItemVO v in vo.evolve_items)
      {
        var sprite = assets.Find<Sprite>(v.icon_path);
        // An item without a loaded icon keeps its slot as null, so the list stays in step.
        icons.Add(sprite);
      }
      itemsView.PutUnit(vo, icons, prefab);
    }

    public void ShowEvolveView()
    {
      evolveGO.SetActive(true);
    }

    public void HideEvolveView()
    {
      evolveGO.SetActive(false);
    }

    public void HideConfirmWindow()
    {
      confirmDialogView.Hide();
    }

    public override void Dispose() => base.Dispose();

    private void OnClickShowConfirmButton()
    {
      confirmDialogView.Show();
    }

    private void OnClickEvolveButton()
    {
      // Swiping stays blocked from here until OnEvolveEffectFinish. The loading display is hidden
      // as soon as the response arrives, before the effect starts.
      unitScene.canSwipe = false;
      App.layer.modal.ShowLoading(1.4f);
      App.proxy.unit.Evolve(unitVO.id)
        .Done(resVO => {
          App.layer.modal.HideLoading();
          StartEvolvePerformance(resVO);
        })
        .Catch(BaseScene.ShowError);
    }

    /* 進化演出
     */
    private void StartEvolvePerformance(UnitEvolveResVO vo)
    {
      StartCoroutine(EvolveEffect(vo));
    }

    private IEnumerator EvolveEffect(UnitEvolveResVO vo)
    {
      var prefabPaths = new List<string>() { unitVO.illustration_path };
      // A second illustration is loaded only when the avatar code differs between the stored unit
      // and the response.
      if (unitVO.avatar.code != vo.unit.avatar.code)
      {
        prefabPaths.Add(vo.unit.illustration_path);
      }
      var nameAssetPaths = new List<string>() { unitVO.summon_name_path };
      yield return assets.LoadAsync(prefabPaths, typeof(GameObject));
      yield return assets.LoadAssetsFromBundle(AssetBundles.Paths.char_summon_name, nameAssetPaths, typeof(Sprite));

      GameObject beforePrefab = assets.Find<GameObject>(unitVO.illustration_path);
      GameObject afterPrefab = assets.Find<GameObject>(vo.unit.illustration_path);
      // A copy of cutIn is created under cutInParent and destroyed in the effect's finish
      // callback, so the serialized object itself is never played or destroyed.
      EvolveUnitCutIn evolveCutIn = Instantiate(cutIn, cutInParent.transform);
      evolveCutIn.Init(vo.unit.code, vo.unit.avatar.code, unitVO.rarity_type, vo.unit.after_rarity_type, assets);
      resultView.SetUnitParams(unitVO, vo.unit, beforePrefab, afterPrefab);

      App.layer.menu.HideMenuButton();
      evolveCutIn.SetLevel(unitVO.max_level, vo.unit.after_evolve_max_level);

      unitScene.jingle.Play(CriConsts.Jingle.Limitbrake);

      // Play receives the finish callback and finishButton. UpdateAllUnitVOs with Detail runs
      // right after Play returns, whether or not the finish callback has run yet.
      evolveCutIn.effectPlayer.Play(() => {
        Destroy(evolveCutIn.gameObject);
        OnEvolveEffectFinish();
      }, finishButton);
      unitScene.UpdateAllUnitVOs(UnitScene.StateType.Detail);
    }

    private void OnEvolveEffectFinish()
    {
      // Undoes the swipe lock from OnClickEvolveButton and the menu button hiding from
      // EvolveEffect.
      unitScene.canSwipe = true;
      App.layer.menu.ShowMenuButton("Unit");
    }
  }
}
