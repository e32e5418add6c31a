/*
 * Runs the shop scene. Load asks the server for the shop list and switches scenes. LoadAssets then
 * fetches item icons, shop banners and the advertising image, and Init wires the views and fades
 * in. ChangeState is a small state machine keyed on the current state: it plays exit and entry
 * animations and swaps views. The shared fields shopVO and itemData are set by OnShopClick and
 * OnClickCell, and the transitions and the purchase flow read them. A purchase passes through a
 * confirmation window, calls the server, then replaces shopVO with the response and redraws the
 * views.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Shared.Modal;
using AssetBundles;
using Core;
using Core.VO;
using UniRx;
using Scenes.Home;

namespace Scenes.Shop
{

	public class ShopScene : BaseScene
	{
		[SerializeField] ShopTopContentsView topContentsView;
		[SerializeField] GameObject shopItemPanel;
		[SerializeField] Image advertisingImage;
		[SerializeField] ShopListView shopListView;
		[SerializeField] ShopItemView shopItemView;
		[SerializeField] ShopItemDetailView shopItemDetailView;
		[SerializeField] ShopChargePointItemView chargePointItemView;
		[SerializeField] ShopResultDialogView resultDialogView;
		[SerializeField] Texture2D dailyShopButtonTexture; // Initial時の今日限定タブのバナー

		/// <summary>
		/// Created lazily in Init. OnShopClick and OnClickCell play sounds through it, so it must
		/// exist before any click.
		/// </summary>
		[HideInInspector]
		public CriAtomSource cri { get; private set; }

		private const string PageTitle = "万屋";
		private const string PageDescription = "いろいろな商品を手に入れよう";
		private const string ChargePointDescription = "神力購入";

		enum StateType { None, Advertising, ChargePointList, ShopItemList, ShopItemDetail }
		/// <summary>
		/// Starts at None. ChangeState switches on this current value, not on the target, and
		/// stores the target only after the transition's animations finish.
		/// </summary>
		StateType stateType;

		//load resource and change scene
		public static void Load()
		{
			App.layer.modal.ShowLoading();

			App.proxy.shop.Shops()
				.Done(LoadWithVO)
				.Catch(ShowError);
		}

		public static void LoadWithVO(ShopsResVO vo)
		{
			// The callback gets the loaded scene, and asset loading runs as a coroutine on that
			// new scene instance.
			LoadScene("Shop", baseScene => {
				var scene = baseScene as ShopScene;
				scene.StartCoroutine(scene.LoadAssets(vo));
			});
		}

		public IEnumerator LoadAssets(ShopsResVO vo)
		{
			// Item icons load first, using names derived from the scene's current asset keys,
			// before any banner is requested.
			var keys = new List<string>(sceneAssets.Keys);
			yield return sceneAssets.LoadAssetsFromBundle(Paths.item_icon, vo.GetItemAssetNames(keys), typeof(Sprite));

			var textures = new List<Texture2D>();
			// Banners are fetched one at a time in shop order, so textures[i] matches vo.shops[i].
			// A failed fetch reports an error and adds nothing, which leaves fewer textures than
			// shops.
			foreach (var shopVO in vo.shops){
				yield return App.loader.GetTexture(shopVO.banner_path
					, (Texture2D texture) => {
						textures.Add(texture);
					}
					, (string error) => {
						ShowError(new Exception(error));
					}
				);
			}

			// 今日限定のダミーバナーを挿入
			textures.Insert(0, dailyShopButtonTexture);

			// Stays null if the request fails; Init then logs the problem and leaves the
			// advertising image unset.
			Texture2D adTexture = null;
			yield return App.loader.GetTexture(ShopVO.advertisingImagePath
				, (Texture2D texture) => {
					adTexture = texture;
				}
				, (string error) => {
					ShowError(new Exception(error));
				}
			);

			Init(vo, textures, adTexture);
		}

		public IEnumerator LoadAssetsForShopItems(List<ShopItemVO> shopItemVOs, Action callback)
		{
			// Loads the assets for every item's reward before the callback runs, so the item list
			// can show its icons as soon as it appears.
			yield return RewardVO.LoadAssets(sceneAssets, shopItemVOs.Select(si => si.rewardVO).ToList());
			if (callback != null) callback();
		}

		private void Init(ShopsResVO vo, List<Texture2D> shopTextures, Texture2D adTexture)
		{
			SetCommonCamera();

			// The null check keeps a single CriAtomSource if Init runs again on the same object.
			if (cri == null)
			{
				cri = gameObject.AddComponent<CriAtomSource>();
				cri.cueSheet = "se_system";
				cri.playOnStart = false;
				cri.loop = false;
			}

			topContentsView.Init(sceneAssets);

			// Initial時を想定した、ダミーの今日限定の情報を挿入します
			var firstDummyDailyShop = new ShopVO();
			firstDummyDailyShop.currency_type = ShopVO.CurrencyType.DailyShop;

			var shopVOs = vo.shops;
			// vo.shops is changed in place. The dummy daily entry goes to index 0, which matches
			// the daily banner that LoadAssets put at index 0 of the textures. Example: 3 shops
			// and 3 banners become 4 and 4, so ShopListView's count check passes.
			shopVOs.Insert(0, firstDummyDailyShop);

			shopListView.Init(shopVOs, shopTextures
				, () => StartCoroutine(ChangeState(StateType.ChargePointList)),
				 OnShopClick);
			shopListView.Show();
			
			shopItemView.Init(sceneAssets, OnClickCell);
			// Backing out of the detail view returns to the item list without scrolling it to the
			// top.
			shopItemDetailView.Init(this, OnClickPurchase, () => StartCoroutine(ChangeState(StateType.ShopItemList, false)));

			if (adTexture == null)
			{
				Debug.LogError("ShopScene.Init, adTexture == null");
			}
			else
			{
				var rect = new Rect(0.0f, 0.0f, adTexture.width, adTexture.height);
				// The sprite covers the whole texture with its pivot at the bottom-left corner.
				// SetNativeSize then sizes the image to the texture's pixel size.
				advertisingImage.sprite = Sprite.Create(adTexture, rect, new Vector2(0f, 0f));
				
				advertisingImage.SetNativeSize();
			}

			// stateType is still None here, so this first ChangeState only shows the advertising
			// image and hides the item panel. It then records Advertising, and the fade-in
			// follows.
			StartCoroutine(FadeInWithState(StateType.Advertising));
		}

		public override IEnumerator FadeIn()
		{
			App.layer.menu.ShowMenuButton("Shop");

			ShowTitle(PageTitle, PageDescription, OnClickBackButton);

			yield return fader.FadeIn();
		}

		IEnumerator FadeInWithState(StateType stateType)
		{
			yield return ChangeState(stateType);
			yield return FadeIn();
		}

		public override IEnumerator FadeOut()
		{
			HideTitle();

			yield return fader.FadeOut();
		}

		/// <summary>
		/// Both branches replace shopVO with the server's copy and clear is_possession_limit on
		/// every item. They then load the reward assets, move to the item list and hide the loading
		/// overlay shown here.
		/// </summary>
		void OnShopClick(ShopVO vo)
        {
			cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Select);
			App.layer.modal.ShowLoading();

			if (vo.currency_type == ShopVO.CurrencyType.DailyShop){
				App.proxy.shop.DailyShop()
				.Done((ShopVO dailyShopVO) => {
					vo = dailyShopVO;
					// The currency type is set again on the response so that OnClickCell and
					// Purchase later use the daily endpoints for this shop.
					vo.currency_type = ShopVO.CurrencyType.DailyShop;
					shopVO = vo;

					shopVO.shop_items.Each(item => item.is_possession_limit = false);

					Debug.LogWarning("ShopItemsCount : " + shopVO.shop_items.Count + ", is_possession_limit == false Count : " + shopVO.shop_items.Count(item => !item.is_possession_limit));

					StartCoroutine(LoadAssetsForShopItems(vo.shop_items, () => {
						StartCoroutine(ChangeState(StateType.ShopItemList));
						App.layer.modal.HideLoading();
					}));
				})
				.Catch(ShowError);
			}else if (vo.currency_type != ShopVO.CurrencyType.DailyShop){
				// 通常の商店タブへジャンプ
                App.proxy.shop.Shop(vo.code)
				  .Catch(ShowError)
				  .Done(shopResVO =>
                  {
                      vo = shopResVO.shop;
                      shopVO = vo;

                      shopVO.shop_items.Each(item => item.is_possession_limit = false);

                      Debug.LogWarning("ShopItemsCount : " + shopVO.shop_items.Count + ", is_possession_limit == false Count : " + shopVO.shop_items.Count(item => !item.is_possession_limit));

                      StartCoroutine(LoadAssetsForShopItems(vo.shop_items, () =>
                      {
                          StartCoroutine(ChangeState(StateType.ShopItemList));
                          App.layer.modal.HideLoading();
                      }));
                  });
            }
		}

		ShopVO shopVO;
		ShopItemInfo itemData;

		/// <summary>
		/// A blank modal blocks input for the whole transition. Each branch plays an exit
		/// animation, swaps the visible view, then plays an entry animation. The yield of null
		/// gives the Animator one frame to enter the played state before WaitForAnimation checks
		/// it.
		/// </summary>
		IEnumerator ChangeState(StateType nextStateType, bool scrollTop = true)
		{
			App.layer.modal.ShowBlankModal();

			var sceneAnim = GetComponent<Animator>();
			var panelAnim = shopItemPanel.GetComponent<Animator>();

			switch(stateType)
			{
				case StateType.None:
					shopItemPanel.SetActive(false);
					advertisingImage.SetActive(true);
					break;
				// From Advertising, every target shows the item list for shopVO, which OnShopClick
				// sets before it calls here.
				case StateType.Advertising:
					shopItemPanel.SetActive(true);
					advertisingImage.SetActive(false);
					ShowShopList();
					ShowShopItem(true, scrollTop);

					sceneAnim.Play("StartRight", 0, 0f);
					yield return null;
					yield return new WaitForAnimation(sceneAnim, 0, 1f);
					break;
				case StateType.ChargePointList:
					// Leaving the charge-point list always returns to the item list, whatever the
					// target, unless the target is the charge-point list itself.
					if (nextStateType != StateType.ChargePointList)
					{
						sceneAnim.Play("EndRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);

						ShowShopItem(true, scrollTop);

						sceneAnim.Play("StartRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);
					}
					break;
				// A target other than the charge-point list or the detail view just refreshes the
				// item list with no animation, as when this state is entered again from itself.
				case StateType.ShopItemList:
					if (nextStateType == StateType.ChargePointList)
					{
						sceneAnim.Play("EndRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);

						ShowChargePointShopView();

						sceneAnim.Play("StartRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);
					}
					else if (nextStateType == StateType.ShopItemDetail)
					{
						panelAnim.Play("EndShopItem", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(panelAnim, 0, 1f);

						ShowShopItemDetail();
						// The top resources for the detail view use the clicked item's currency
						// type, read from the itemData that OnClickCell stored.
						topContentsView.UpdateOwnedResourcesFor(shopVO, itemData.currencyType);

						panelAnim.Play("StartShopItemDetail", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(panelAnim, 0, 1f);
					}
					else
					{
						ShowShopItem(true, scrollTop);
					}
					break;
				// Every target except the charge-point list leads back to the item list and keeps
				// the current tab, because resetTab is false.
				case StateType.ShopItemDetail:
					if (nextStateType == StateType.ChargePointList)
					{
						sceneAnim.Play("EndRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);

						ShowChargePointShopView();

						sceneAnim.Play("StartRight", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(sceneAnim, 0, 1f);
					}
					else {
						panelAnim.Play("EndShopItemDetail", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(panelAnim, 0, 1f);

						ShowShopItem(false, scrollTop);

						panelAnim.Play("StartShopItem", 0, 0f);
						yield return null;
						yield return new WaitForAnimation(panelAnim, 0, 1f);
					}
					break;
			}
		
			stateType = nextStateType;
			App.layer.modal.HideBlankModal();
		}

		/// <summary>
		/// Only the detail view backs out inside the scene. Every other state, including None and
		/// Advertising, loads the home scene.
		/// </summary>
		public void OnClickBackButton()
		{
			switch(stateType)
			{
				case StateType.ChargePointList:
					HomeScene.Load();
					break;
				case StateType.ShopItemList:
					HomeScene.Load();
					break;
				case StateType.ShopItemDetail:
					StartCoroutine(ChangeState(StateType.ShopItemList, false));
					break;
				default:
					HomeScene.Load();
					break;
			}
		}

		void ShowShopList()
		{
			chargePointItemView.SetActive(false);
			shopItemView.SetActive(false);
			topContentsView.HideAll();
		}

		/// <summary>
		/// resetTab is passed through to the item view. The detail-to-list transition passes false
		/// so the chosen tab stays selected.
		/// </summary>
		void ShowShopItem(bool resetTab, bool scrollTop = true)
		{
			topContentsView.UpdateOwnedResourcesFor(shopVO);
			chargePointItemView.SetActive(false);
			shopItemView.SetActive(true);
			shopItemView.ShowShopItemList(shopVO, resetTab, scrollTop);
		}

		void ShowShopItemDetail()
		{
			shopItemDetailView.Show(itemData);
		}

		/// <summary>
		/// Loads the illustration prefabs for the item's avatar_code into sceneAssets and attaches
		/// sceneAssets to itemData before onFinish runs.
		/// </summary>
		public IEnumerator LoadUnitPrefab(Action onFinish)
		{
			var names = Core.VO.UnitVO.IllustrationPath(itemData.shopItem.avatar_code).ToList();

			yield return sceneAssets.LoadAsync(names, typeof(GameObject), _ => {
				itemData.assets = sceneAssets;
				if (onFinish != null)
					onFinish();
			});
		}

		/// <summary>
		/// Same as LoadUnitPrefab, except that the names come from the item's code.
		/// </summary>
		public IEnumerator LoadAvatarPrefab(Action onFinish)
		{
			var names = Core.VO.UnitVO.IllustrationPath(itemData.shopItem.code).ToList();

			yield return sceneAssets.LoadAsync(names, typeof(GameObject), _ => {
				itemData.assets = sceneAssets;
				if (onFinish != null)
					onFinish();
			});
		}

		/// <summary>
		/// Clears the page title, shows the charge-point description and swaps the item view for
		/// the charge-point view.
		/// </summary>
		void ShowChargePointShopView()
		{
			UpdateTitle(string.Empty, ChargePointDescription);
			chargePointItemView.SetActive(true);
			shopItemView.SetActive(false);
		}

		/// <summary>
		/// requestedPurchasable records whether the detail fields were fetched. The first click
		/// requests them and sets it to true, and later clicks go straight to the detail view.
		/// Purchase resets it to false, so the next open fetches the fields again.
		/// </summary>
		void OnClickCell(ShopItemInfo itemData)
		{
			this.itemData = itemData;

			if (!itemData.shopItem.requestedPurchasable) {
				// Daily-shop items use the daily endpoint, keyed by the item code only; other
				// shops also send the shop code.
				if (shopVO.currency_type == ShopVO.CurrencyType.DailyShop){
					App.proxy.shop.DailyShopItem(this.itemData.shopItem.shop_item_code)
					.Done((ShopItemResVO vo) => { 
						this.itemData.shopItem.requestedPurchasable = true;
						this.itemData.shopItem.additional_description = vo.additional_description;
						this.itemData.shopItem.warning_text = vo.warning_text;
						StartCoroutine(ChangeState(StateType.ShopItemDetail));
					})
					.Catch(ShowError);
				}else{
					cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Decide);

					App.proxy.shop.ShopItem(this.itemData.shopItem.shop_code, this.itemData.shopItem.shop_item_code)
					.Done((ShopItemResVO vo) => { 
						this.itemData.shopItem.requestedPurchasable = true;
						this.itemData.shopItem.additional_description = vo.additional_description;
						this.itemData.shopItem.warning_text = vo.warning_text;
						StartCoroutine(ChangeState(StateType.ShopItemDetail));
					});
				}
			}
			else {
                StartCoroutine(ChangeState(StateType.ShopItemDetail));
			}
		}

		/// <summary>
		/// With num 3 the question includes a count suffix; with num 1 the count is left out.
		/// Choosing yes closes the window first and starts Purchase only in the close callback.
		/// </summary>
		void OnClickPurchase(ShopItemInfo itemData, int num)
		{
			var vos = ConvertToConsumeVOs(itemData, num);

			ResourceConsumeWindow.Config config = new ResourceConsumeWindow.Config();
			config.mainStr = string.Format("{0}を使用し、{1}を{2}交換しますか？",
											ResourceConsumeVO.BuildText(vos),
											itemData.shopItem.name, 
											(num > 1) ? num.ToString() + "個" : string.Empty);
			config.vos = vos;
			config.sceneAssets = this.sceneAssets;
			config.reward = itemData.shopItem.rewardVO;
			config.onYesClick = (window) => {
				window.Close(() => Purchase(itemData, num));
			};
			config.onNoClick = (window) => {
				window.Close();
				return;
			};

            App.layer.modal.OpenResourceConsumeWindow(config);
		}

		/// <summary>
		/// Each entry pairs the total cost (unit cost times num) with the amount the player holds.
		/// Example: bronze 100 and num 3 give a cost of 300, checked against currencies.bronze. A
		/// currency type that is not in the switch gives an empty list.
		/// </summary>
		List<ResourceConsumeVO> ConvertToConsumeVOs(ShopItemInfo data, int num)
		{
			var list = new List<ResourceConsumeVO>();

			switch (data.currencyType)
			{
				case ShopVO.CurrencyType.Currency:
					list.Add(ResourceConsumeVO.Build(RewardVO.BuildBronze(data.shopItem.bronze * num), data.shopItem.bronze * num, data.currencies.bronze));
					list.Add(ResourceConsumeVO.Build(RewardVO.BuildSilver(data.shopItem.silver * num), data.shopItem.silver * num, data.currencies.silver));
					list.Add(ResourceConsumeVO.Build(RewardVO.BuildGold(data.shopItem.gold * num), data.shopItem.gold * num, data.currencies.gold));
					break;
				case ShopVO.CurrencyType.Item:
					// hasItems and item_nums are matched by index. For example, item_nums[i] of 2
					// with num 3 costs 6 of hasItems[i].
					for (int i = 0; i < data.hasItems.Count; i++)
					{
						var item = data.hasItems[i];
						var itemNum = data.shopItem.item_nums[i] * num;
						list.Add(ResourceConsumeVO.Build(item.ToReward(), itemNum, item.num));
					}
					break;
				case ShopVO.CurrencyType.ChargePoint:
					// A positive free-point price is checked against free points. Otherwise the
					// paid price is checked against paid points, with the extra true flag.
					if (data.shopItem.charge_point_num > 0) {
						int freePoint = data.shopItem.charge_point_num * num;
						list.Add(ResourceConsumeVO.Build(RewardVO.BuildChargePoint(freePoint), freePoint, App.core.player.charge_point.free_point));
					} else {
						int paidPoint = data.shopItem.paid_charge_point_num * num;
						list.Add(ResourceConsumeVO.Build(RewardVO.BuildChargePoint(paidPoint), paidPoint, App.core.player.charge_point.paid_point, true));
					}
					break;
			}

			return list;
		}

		/// <summary>
		/// After a successful purchase, the shop is replaced by the response and the list, the top
		/// resources and the detail view are redrawn from it.
		/// </summary>
		void Purchase(ShopItemInfo itemData, int num)
		{
			App.layer.modal.ShowLoading();

			if (shopVO.currency_type == ShopVO.CurrencyType.DailyShop){
				App.proxy.shop.PurchaseDailyShopItem(itemData.shopItem.shop_item_code, num)
				.Done((ShopPurchaseResVO vo) =>
                {
                    // Resetting the flag makes the next click on this item request its detail
                    // fields again.
                    itemData.shopItem.requestedPurchasable = false;
                    resultDialogView.Show(itemData, num);

                    // 連打すると反映が間に合わなくなるため、shopVOを再取得
                    shopVO = vo.shop;
                    shopVO.currency_type = ShopVO.CurrencyType.DailyShop;
                    // This reassigns the method's parameter, not the itemData field. The rebuilt
                    // info goes only to the detail view below.
                    itemData = new ShopItemInfo(vo.shop_item, shopVO, sceneAssets, OnClickCell);

                    topContentsView.UpdateOwnedResourcesFor(shopVO);
                    shopItemView.ShowShopItemList(shopVO, false);
                    shopItemDetailView.Show(itemData);
                    App.layer.modal.HideLoading();
                })
				.Catch((Exception e) => {
					// After a failed purchase, the daily shop is fetched again and the scene
					// returns to the item list with the fresh data.
					ShowError(e);
					App.layer.modal.ShowLoading();
					App.proxy.shop.DailyShop()
						.Done((ShopVO vo) => {
							shopVO = vo;
							shopVO.currency_type = ShopVO.CurrencyType.DailyShop;
							StartCoroutine(LoadAssetsForShopItems(shopVO.shop_items, () =>{
								StartCoroutine(ChangeState(StateType.ShopItemList));
								App.layer.modal.HideLoading();
							}));
						})
						.Catch(ShowError);
				});
			}else{
				App.proxy.shop.Purchase(itemData.shopItem.shop_code, itemData.shopItem.shop_item_code, num)
				.Done(vo => {
					itemData.shopItem.requestedPurchasable = false;
					resultDialogView.Show(itemData, num);

					//連打すると反映が間に合わなくなるため、shopItemVOの更新
					var itemVO = shopVO.shop_items.Find(item => item.shop_item_code == vo.shop_item.shop_item_code);
					itemVO.current_num = vo.shop_item.current_num;
					itemVO.gettable_num = vo.shop_item.gettable_num;
					itemVO.display = vo.shop_item.display;
					
					//売り切れ不具合修正に備え、shopVOを再取得
					vo.shop.shop_items = shopVO.shop_items;
					// Next, items of the bought item's content type are marked sold out when the
					// response's gettable_num is 0 or less: for Item rewards only entries with the
					// same code, for Weapon rewards every weapon entry. Example: a gettable_num of
					// 0 after buying a weapon marks all weapons in the shop.
					shopVO = vo.shop;


					//shop_itemが個数限定アイテムだった時
					if(vo.shop_item.content_type == RewardType.Item){
						//is_possession_limitの値を、交換シリーズお宝のgettable_numが０以下ならば、trueにし、売り切れに指定してしまうことで、交換限界を迎えた時に売り切れと表示させる 
						shopVO.shop_items.Where(item => item.content_type == RewardType.Item).Where(item => item.code == vo.shop_item.code).Each(item => item.is_possession_limit = vo.shop_item.gettable_num <= 0);
					}

					
					//shop_itemが武器だったとき
					if(vo.shop_item.content_type == RewardType.Weapon){
						//ショップに存在する武器が、外された時必ずgettable_num == ０となるので、is_possession_limit = trueにして売り切れ表示させる
						shopVO.shop_items.Where(item => item.content_type == RewardType.Weapon).Each(item => item.is_possession_limit = vo.shop_item.gettable_num <= 0);
					}
					

					//連打すると反映が間に合わなくなるため、shopItemVOの更新
					itemData = new ShopItemInfo(vo.shop_item, shopVO, sceneAssets, OnClickCell);
					itemData.shopItem.warning_text = vo.shop_item.warning_text;
					itemData.shopItem.gettable_num = vo.shop_item.gettable_num;


					if (vo.shop.currency_type == ShopVO.CurrencyType.ChargePoint) {
						// diff is the player's stored charge points minus the total in the
						// response, reported as points spent in the shop. Example: 500 stored and
						// 450 returned reports 50.
						int diff = App.core.player.charge_point.Point - vo.shop.charge_point.Point;
						AppsFlyerManager.trackSpentingPower(AppsFlyerManager.SpentPowerType.Shop, diff);
					}
					// The views refresh from the updated shopVO without resetting the tab, and the
					// detail view shows the rebuilt item info.
					topContentsView.UpdateOwnedResourcesFor(shopVO);
					shopItemView.ShowShopItemList(shopVO, false);
					shopItemDetailView.Show(itemData);
					App.layer.modal.HideLoading();
				
				})
				.Catch(ShowError);
			}
		}
	}
}
