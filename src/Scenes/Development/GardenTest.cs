/*
 * Loads garden object prefabs from asset bundles so they can be inspected. Start prepares any
 * garden objects already under this component, and Init then fetches the bundle list from url and
 * fills the dropdown with names that contain the garden object path. Picking an entry destroys the
 * current objects, loads that bundle and spawns its first asset. Tapping an object's move handler
 * writes its layout values into the param text.
 */
using Core;
using Scenes.Garden;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Development
{
	public class GardenTest : BaseScene
	{
		public GardenAssets gardenAssets;
		public Camera sceneCamera;
		public GardenCamera gardenCamera;
		public Dropdown dropdown;
		public Transform gardenObjectTrans;
		public Material moveHandlerMat;
		public Text param;

		public string url;

		AssetLoader _assetLoader;

		/// <summary>
		/// Finds the AssetLoader on this GameObject on first access and caches it for later calls.
		/// </summary>
		public AssetLoader assetLoader
		{
			get
			{
				if (_assetLoader == null)
				{
					_assetLoader = GetComponent<AssetLoader>();
				}
				return _assetLoader;
			}
		}

		public Text warningText;

		protected override void Start()
		{
			warningText.gameObject.SetActive(true);
			InitGardenObjects();
			StartCoroutine(Init(url));
		}

		public void InitGardenObjects()
		{
			// Passing true includes inactive children, and InitGardenObject activates each of
			// them.
			GetComponentsInChildren<GardenObject>(true).Each(o =>
			{
				InitGardenObject(o);
			});
		}

		public void RemoveAllGardenObjects()
		{
			GetComponentsInChildren<GardenObject>(true).Each(o =>
			{
				Destroy(o.gameObject);
			});
		}

		public void FlipAllGardenObjects()
		{
			GetComponentsInChildren<GardenObject>(true).Each(o =>
			{
				InitGardenObject(o);
				o.Flip();
			});
		}

		public void InitGardenObject(GardenObject o)
		{
			o.Init(gardenAssets, gardenCamera);
			o.GoEditView();
			// Listeners are cleared first, so repeated init calls (for example from
			// FlipAllGardenObjects) do not stack several SetParam handlers.
			o.moveHandler.onPointerDown.RemoveAllListeners();
			o.moveHandler.onPointerDown.AddListener(() =>
			{
				SetParam(o);
			});
			o.gameObject.SetActive(true);
		}

		public void VisibleMoveHandler()
		{
			GetComponentsInChildren<GardenObject>(true).Each(o =>
			{
				o.Init(gardenAssets, gardenCamera);
				o.GoEditView();
				o.moveHandler.GetComponent<MeshRenderer>().sharedMaterial = moveHandlerMat;
			});
		}

		public IEnumerator Init(string url)
		{
			FitSizeCamera();
			// The loader must finish initializing before bundle names can be read, so the dropdown
			// is filled and wired only after this.
			yield return assetLoader.Init(url + "/asset_bundles/");
			List<string> allAssetBundles = assetLoader.GetAllAssetBundleName().Where(a => a.Contains(AssetBundles.Paths.garden_object)).ToList();
			dropdown.AddOptions(allAssetBundles);
			dropdown.onValueChanged.AddListener(i =>
			{
				StartCoroutine(OnValueChanged(i));
			});
		}

		IEnumerator OnValueChanged(int i)
		{
			// The previous selection's objects are destroyed and unused assets are released before
			// the new bundle is loaded.
			RemoveAllGardenObjects();
			yield return Resources.UnloadUnusedAssets();
			string assetBundleName = dropdown.options[i].text;
			Debug.Log("assetName:" + assetBundleName);
			yield return assetLoader.LoadAssetBundle(assetBundleName);
			List<string> allAssetNames = assetLoader.GetAllAssetNames(assetBundleName).ToList();
			// Only the first asset name in the bundle is instantiated.
			ShowPrefab(allAssetNames.First());
		}

		void ShowPrefab(string assetName)
		{
			GameObject asset = assetLoader.GetAsset<GameObject>(assetName);
			GameObject go = Instantiate(asset, gardenObjectTrans);
			go.name = asset.name;

			GardenObject obj = go.GetComponent<GardenObject>();
			InitGardenObject(obj);

			SetParam(obj);
		}

		void SetParam(GardenObject obj)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(("Name: ").Red() + obj.name);
			sb.AppendLine(("ActionType: ").Red() + obj.actionType.ToString());
			sb.AppendLine(("SortingLayer: ").Red());
			// Each SpriteRenderer, inactive ones included, appears as layer<order>, comma-joined,
			// e.g. "Default<0>, Front<3>".
			sb.AppendLine("  " + obj.GetComponentsInChildren<SpriteRenderer>(true).Select(sr => sr.sortingLayerName + "<" + sr.sortingOrder + ">").Join(", "));
			sb.AppendLine(("GardenObject position:").Red());
			// Every child transform named exactly "GardenObject" adds its own line, so this
			// section may list several positions or none.
			foreach (Transform findTr in obj.GetComponentsInChildren<Transform>(true))
			{
				if (findTr.name == "GardenObject")
				{
					sb.AppendLine("  " + findTr.localPosition.ToStr());
				}
			}
			sb.AppendLine(("Collision: ").Red());
			sb.AppendLine(("  position: ").Red() + obj.collision.transform.localPosition.ToStr());
			sb.AppendLine(("  scale: ").Red() + obj.collision.transform.localScale.ToStr());
			sb.AppendLine(("MoveHander: ").Red());
			sb.AppendLine(("  position: ").Red() + obj.moveHandler.transform.localPosition.ToStr());
			sb.AppendLine(("  scale: ").Red() + obj.moveHandler.transform.localScale.ToStr());

			param.text = sb.ToString();
		}
	}
}
