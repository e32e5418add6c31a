/*
 * Runs the weapon refining screen. Load makes sure the item master cache is filled and then
 * requests the enhance data. LoadWithInit switches to the scene, and LoadAssetsInternal loads the
 * weapon icon, plus the material and guard icons when the weapon is below max rank, before Init
 * builds the view and fades in. SetView chooses between the enhance detail panel and the max-rank
 * notice and fills in cost, success ratio, materials, guard state and warnings. The payment button
 * buys a guard item with charge points after a confirmation window. The enhance button sends the
 * attempt, plays a jingle and cut-in, and redraws from freshly requested data through UpdateScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;
using Shared;
using Shared.Modal;
using Jalriren.Cri;

namespace Scenes.Weapon
{
    /// <summary>
    /// 武器強化シーン
    /// </summary>
    public class WeaponEnhanceScene : BaseScene
    {
        /// <summary>
        /// 武器詳細ビュー
        /// </summary>
        [SerializeField]
        private WeaponEnhanceDetailView weaponDetailView;
        
        /// <summary>
        /// 通貨ビュー
        /// </summary>
        [SerializeField]
        private WeaponEnhanceCurrencyView currencyView;

        /// <summary>
        /// 強化用アイテムビュー
        /// </summary>
        [SerializeField]
        private WeaponEnhanceItemsView itemView;

        /// <summary>
        /// 武器強化の詳細
        /// </summary>
        [SerializeField]
        GameObject enhanceDetailGO;

        /// <summary>
        /// 精錬度が最大になっているという上部表示
        /// </summary>
        [SerializeField]
        GameObject maxEnhanceNotice;

        /// <summary>
        /// 失敗守りのトグル
        /// </summary>
        [SerializeField]
        Toggle useGuard;

        /// <summary>
        /// 失敗守り名表示用のテキスト
        /// </summary>
        [SerializeField]
        Text guardItemName;

        /// <summary>
        /// 失敗守り所持数
        /// </summary>
        [SerializeField]
        Number guardItemNum;

        [SerializeField]
        Number requireBronze;

        /// <summary>
        /// Set to master.success_ratio / 10 using integer division. For example, 755 shows 75 and
        /// 1000 shows 100.
        /// </summary>
        [SerializeField]
        Number successRatio;

        [SerializeField]
        Text warningText;

        [SerializeField]
        Text warningRankDownText;

        [SerializeField]
        Button paymentButton;

        [SerializeField]
        Button enhanceButton;

        [SerializeField]
        Sprite guardIconSprite;

        /// <summary>
        /// 強化結果カットインコントローラ
        /// </summary>
        [SerializeField]
        private EnhanceResultCutInController _cutInController = null;

        /// <summary>
        /// The weapon being refined. UpdateScene replaces it after each attempt, so SetView and the
        /// button handlers use its latest rank.
        /// </summary>
        private WeaponVO weaponVO;

        /// <summary>
        /// 強化用におけるItemのマスター
        /// </summary>
        private WeaponEnhanceMasterVO master;

        /// <summary>
        /// Colour for the guard name when the guard cannot be chosen. It has the same RGB as
        /// enableColor with a lower alpha.
        /// </summary>
        Color disableColor = new Color(1f, 1f, 1f, 0.41f);

        Color enableColor = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Entry point for the screen. If the item master cache is empty it is fetched first, and
        /// the enhance data is requested once it arrives.
        /// </summary>
        public static void Load(int weaponId)
        {
            // The loading overlay covers the requests that follow.
            App.layer.modal.ShowLoading(1.4f); 

            {
                int mastersCount = App.core.itemMasters.Count();
                if (mastersCount == 0)
                {
                    // The enhance data is requested only after this result lands, so itemMasters is
                    // filled before LoadAssetsInternal and SetGuardItem run.
                    App.proxy.item.Masters().Done((vos) =>
                    {
                        App.core.itemMasters = vos;
                        App.proxy.weapon.ShowEnhance(weaponId).Done(LoadWithInit).Catch(ShowError);
                    })
                    .Catch(ShowError);
                    // Returns here so that ShowEnhance is not also sent right away. The request is
                    // made inside the callback above instead.
                    return;
                }
            }

            // The cache is already filled, so the enhance data is requested directly.
            App.proxy.weapon.ShowEnhance(weaponId).Done(LoadWithInit).Catch(ShowError);
        }

        public static void LoadWithInit(WeaponShowEnhanceResVO vo)
        {
            // The callback casts the loaded scene to WeaponEnhanceScene and passes it the
            // response, so the data reaches the new scene instance rather than this static
            // context.
            LoadScene("WeaponEnhance", (baseScene) =>
            {
                var enhanceScene = baseScene as WeaponEnhanceScene;
                enhanceScene.LoadAssets(vo);
            }, SceneMode.RemoveAllScenes);
        }

        public void LoadAssets(WeaponShowEnhanceResVO vo)
        {
            StartCoroutine(LoadAssetsInternal(vo));
        }

        public IEnumerator LoadAssetsInternal(WeaponShowEnhanceResVO vo)
        {
            var iconPaths = new List<string>()
            {
                vo.weapon.icon_path,
            };

            // 武器アイコン読み込み
            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, iconPaths, typeof(Sprite), null);

            // 蓄積値MAX時時には、素材アイコンと、失敗守りアイコンは不要なため読み込まない
            if (!vo.weapon.IsMaxEnhanceRank)
            {
                // 素材アイコン読み込み
                var itemIconPaths = vo.enhance_master.item_infos.Select(itemVO => itemVO.icon_path).Distinct().ToList();

                // 失敗守りアイコン読み込み
                ItemMasterVO guardItemMaster = App.core.itemMasters.Find(i => i.item_type == ItemType.WeaponEnhanceGuard);
                // The guard icon is added only when the cache holds a master of type
                // WeaponEnhanceGuard. Otherwise only the material icons are loaded.
                if (guardItemMaster != null)
                {
                    itemIconPaths.Add(guardItemMaster.icon_path);
                }

                // Distinct keeps one entry per path, so materials that share an icon load it once.
                // For example, three items with two distinct icons give two paths plus the guard
                // icon.
                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, itemIconPaths, typeof(Sprite), null);
            }

            // Init runs only after the loads above have finished, so the sprite lookups in SetView
            // can find the icons.
            Init(vo);
        }

        /// <summary>
        /// Added in Init and used by OnClickEnhanceButton to play the success or failure jingle.
        /// </summary>
        CriJingleHandler sound;
        
        public void Init(WeaponShowEnhanceResVO vo)
        {
            InitVO(vo);
            // The handler is added after InitVO has wired the buttons, and it must exist before an
            // enhance result calls Play.
            sound = gameObject.AddComponent<CriJingleHandler>();
            StartCoroutine(FadeIn());
        }

        public void InitVO(WeaponShowEnhanceResVO vo)
        {
            // The weapon and master are stored first, because SetView and both button handlers
            // read these fields.
            weaponVO = vo.weapon;
            master = vo.enhance_master;

            paymentButton.SetListener(OnClickPaymentButton);
            enhanceButton.SetListener(OnClickEnhanceButton);

            SetView(vo);
        }

        /// <summary>
        /// 画面表示
        /// </summary>
        private void SetView(WeaponShowEnhanceResVO vo)
        {
            // Whether the button is enabled comes from the server's can_enhance flag, not from the
            // cost or item checks made below.
            enhanceButton.SetInteractable(weaponVO.can_enhance);
            
            // 武器内容表示
            weaponDetailView.Init(weaponVO, sceneAssets.Find<Sprite>(weaponVO.icon_path));

            {
                // 所持通貨表示
                currencyView.Init(vo.currency);
                currencyView.Show();
            }

            // A weapon at max rank gets only the notice. Cost, materials and guard are not set up,
            // which matches the icon loads skipped for that case.
            if (!weaponVO.IsMaxEnhanceRank)
            {
                // 武器強化の詳細を切り替える
                enhanceDetailGO.SetActive(true);
                maxEnhanceNotice.SetActive(false);

                // 蓄積値を描画する
                successRatio.SetNum(master.success_ratio / 10);

                // The red highlight colour is used only when owned bronze is below the cost.
                if (master.bronze <= vo.currency.bronze)
                {
                    // Equality counts as affordable. For example, a cost of 500 with 500 bronze
                    // owned takes this branch.
                    requireBronze.SetNum(master.bronze);
                }
                else
                {
                    requireBronze.SetNum(master.bronze, 0xF13333FFu);
                }

                var spriteList = new List<Sprite>();
            
                // 素材表示
                foreach (ItemVO item in master.item_infos)
                {
                    // A missing icon stays as null in its slot, so the icons keep in step with the items.
                    Sprite itemIcon = sceneAssets.Find<Sprite>(item.icon_path);
                    spriteList.Add(itemIcon);
                }

                // 所持アイテム数表示
                itemView.Init(vo.enhance_items, master, spriteList);

                // 失敗守りの枠に表示するアイテム情報をセットする
                SetGuardItem(vo.guard_item);

                // テキスト
                SetWarningText(); 
                
            }
            else
            {
                // 武器強化の詳細を切り替える
                enhanceDetailGO.SetActive(false);
                maxEnhanceNotice.SetActive(true);

                // 武器強化後の見出しを非表示にする
                weaponDetailView.HideAfterPanel(weaponVO);
            }
        }

        /// <summary>
        /// 失敗守り枠に表示するアイテム情報をセットする
        /// </summary>
        private void SetGuardItem(ItemVO guardItem)
        {
            // Reads the guard master from the cache, which Load fills before the scene is built if
            // it was empty.
            ItemMasterVO itemMaster = App.core.itemMasters.Find(vo => vo.item_type == ItemType.WeaponEnhanceGuard);
            guardItemName.text = itemMaster.name + "を使用する";
            
            // 失敗守りの所持数を表示する
            int num = guardItem != null && guardItem.num > 0 ? guardItem.num : 0;
            // A null guard item and a non-positive num both show 0. For example, num -1 shows 0.
            guardItemNum.SetNum(num);

            // 精錬度が下がる条件の場合のみ、失敗守りを使えるようにする
            if (master.fumble_rank_lower_limit <= 0 || weaponVO.enhance_rank == master.fumble_rank_lower_limit)
            {
                // The guard is off when fumble_rank_lower_limit is 0 or less, or when the weapon's
                // rank equals that limit. For example, with limit 3, rank 3 disables the guard and
                // rank 5 allows it.
                useGuard.interactable = false;
                useGuard.isOn = false;
                guardItemName.color = disableColor;
            }
            else
            {
                // When the guard applies, it can be selected only if at least one is owned, and
                // the name colour follows the same test.
                useGuard.interactable = num > 0;
                guardItemName.color = num > 0 ? enableColor : disableColor;

                // 自動チェックを外す(onClickのイベントは発生させない)
                useGuard.isOn = false;
            }
        }

        private void SetWarningText()
        {
            // A ratio of 1000 or more, shown as 100, hides the material-loss warning. For example,
            // 999 shows it.
            if (master.success_ratio < 1000)
            {
               warningText.SetActive(true);
               warningText.text = "※失敗すると素材と文を消費します。";
            }
            else{
                warningText.SetActive(false);
            }

            // Uses the same test as SetGuardItem, so the rank-down warning is shown in exactly the
            // cases where the guard can be chosen when owned.
            if (master.fumble_rank_lower_limit <= 0 || weaponVO.enhance_rank == master.fumble_rank_lower_limit)
            {
                warningRankDownText.SetActive(false);
            }
            else
            {
                warningRankDownText.SetActive(true);
                warningRankDownText.text = "※失敗すると精錬度が下がります。";
            }
        }
        
        /// <summary>
        /// フェードイン
        /// </summary>
        public override IEnumerator FadeIn()
        {
            // The menu button is shown before the fade. OnClickEnhanceButton hides it during an
            // attempt and shows it again after the cut-in.
            App.layer.menu.ShowMenuButton();
            yield return fader.FadeIn();
            // The title's back action goes to WeaponScene.Load.
            ShowTitle("武器精錬", "", WeaponScene.Load);
        }
        
        /// <summary>
        /// フェードアウト
        /// </summary>
        public override IEnumerator FadeOut()
        {
            HideTitle();
            yield return fader.FadeOut(true);
        }

        private void OnClickPaymentButton()
        {
            // 失敗守りアイテムのマスターを取得する
            ItemMasterVO itemMaster = App.core.itemMasters.Find(vo => vo.item_type == ItemType.WeaponEnhanceGuard);

            // 課金額
            int price = 100;
            // The price is fixed at 100 charge points. For example, holding 99 shows the error and
            // no window opens.
            if (App.core.player.charge_point.Point < price)
            {   
                // 神力石の所持数が不足していた場合、エラーメッセージを表示する
                String errorMesage = String.Format("{0}の購入には{1}神力石が必要です。", itemMaster.name, price);
                BaseScene.ShowError(new Exception(errorMesage));
            }
            else
            {
                // リソース消費のダイアログを表示
                RewardVO reward = new RewardVO();
                reward.content_type = RewardType.Item;
                // The master's rarity_type is converted to RarityType through Enum.ToObject to
                // fill the reward shown in the window.
                reward.rarity_type = (RarityType) Enum.ToObject(typeof(RarityType), itemMaster.rarity_type);
                reward.attribute_type = itemMaster.attribute_type;
                reward.item_type = itemMaster.item_type;
                reward.graphic_code = itemMaster.graphic_code;

                ResourceConsumeWindow.Config config = new ResourceConsumeWindow.Config();
                config.sceneAssets = sceneAssets;
                config.title = "確認";
                config.mainStr = String.Format("神力石を{0}消費して\n{1}を1つ購入します。\nよろしいですか？", price, itemMaster.name);
                config.reward = reward;
                // Passes the charge-point reward, the price and the owned points as the window's
                // single resource entry.
                ResourceConsumeVO consumeVO = ResourceConsumeVO.Build(RewardVO.BuildChargePoint(price), price, App.core.player.charge_point.Point, false);
                config.vos = new List<ResourceConsumeVO>() { consumeVO };
                config.onYesClick = (window) =>
                {
                    // The purchase request starts only after the window has closed.
                    window.Close(() =>
                    {
                        BuyWeaponEnhanceGuard(itemMaster.code);
                    });
                };
                config.onNoClick = (window) => { window.Close(null); };
                App.layer.modal.OpenResourceConsumeWindow(config);
            }
        }

        private void BuyWeaponEnhanceGuard(int itemCode)
        {
            App.layer.modal.ShowLoading(1.4f);
            App.proxy.weapon.BuyEnhanceGuard(itemCode).Done(vo =>
            {
                App.layer.modal.HideLoading();
                // 成功したら
                int chargePointUsage = App.core.player.charge_point.Point - vo.charge_point.Point;
                AppsFlyerManager.trackSpentingPower(AppsFlyerManager.SpentPowerType.Enhance, chargePointUsage);
                App.core.player.charge_point = vo.charge_point;
                // Only the guard slot is redrawn with the returned guard_item, and the rest of the
                // view is left as it is.
                SetGuardItem(vo.guard_item);
            }).Catch(ShowError);
        }

        private void OnClickEnhanceButton()
        {
            // 失敗守りを使うか
            bool guard = useGuard.isOn;

            // The guard choice was read before the request, so the same value is sent to the
            // server and passed to the cut-in.
            App.layer.modal.ShowLoading(1.4f);
            App.layer.menu.HideMenuButton();
            // The Then callback returns the promise from ShowCutIn, so Done, which brings the menu
            // button back, runs only once that promise resolves.
            App.proxy.weapon.Enhance(weaponVO.id, guard)
                .Then((vo) =>
                {
                    App.layer.modal.HideLoading();
                    // showは成功失敗に関わらず表示される
                    App.proxy.weapon.ShowEnhance(weaponVO.id).Done((showVO) =>
                    {
                        // The refresh is not awaited by the chain, so it runs alongside the cut-in
                        // rather than after it.
                        StartCoroutine(UpdateScene(showVO));
                    }).Catch(ShowError);
                    // The jingle follows vo.succeeded and is played through the handler added in
                    // Init.
                    if (vo.succeeded) { sound.Play(CriConsts.Jingle.EnhanceSuccess); }
                    else { sound.Play(CriConsts.Jingle.EnhanceFailure); }
                    

                    return _cutInController.ShowCutIn(vo.weapon, vo.succeeded, guard, sceneAssets);
                })
                .Done(cutIn => {
                    App.layer.menu.ShowMenuButton();
                })
                .Catch(ShowError);;
        }

        /// <summary>
        /// Repeats the icon loading of LoadAssetsInternal without the guard icon, then replaces the
        /// weapon and master and redraws.
        /// </summary>
        private IEnumerator UpdateScene(WeaponShowEnhanceResVO vo)
        {
            var iconPaths = new List<string>()
            {
                vo.weapon.icon_path,
            };

            yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.weapon_icon, iconPaths, typeof(Sprite), null);

            // 蓄積値MAX時時には、素材アイコンと、失敗守りアイコンは不要なため読み込まない
            if (!vo.weapon.IsMaxEnhanceRank)
            {
                // 素材アイコン読み込み
                var itemIconPaths = vo.enhance_master.item_infos.Select(itemVO => itemVO.icon_path).Distinct().ToList();

                yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, itemIconPaths, typeof(Sprite), null);
            }

            // データの上書きが必要なため、vo.weapon / vo.enhance_masterを元に、再度セットする
            weaponVO = vo.weapon;
            master = vo.enhance_master;
            // SetView rebuilds the whole layout, including SetGuardItem, which turns the guard
            // toggle off again after every attempt.
            SetView(vo);
        }
    }
}
