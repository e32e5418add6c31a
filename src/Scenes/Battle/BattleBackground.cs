/*
 * Creates the normal and boss backgrounds from prefabs that SceneAssets finds under the paths in
 * InitInfo, and starts both hidden. ShowNormalBg and ShowBossBg each make one visible and hide the
 * other, and both require Init to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core;
using Core.VO;
using Core.Battle.Message;

namespace Scenes.Battle
{
	public class BattleBackground : BaseScript
	{
		[SerializeField] private GameObject bgBase;

		private GameObject normalBg;
		private GameObject bossBg;

		public void Init(SceneAssets assets, InitInfo initInfo)
		{
			normalBg = bgBase.AddPrefab(assets.Find<GameObject>(initInfo.normalBgPath));
			bossBg = bgBase.AddPrefab(assets.Find<GameObject>(initInfo.bossBgPath));

			normalBg.SetActive(false);
			bossBg.SetActive(false);
		}

		public void ShowNormalBg()
		{
			normalBg.SetActive(true);
			bossBg.SetActive(false);
		}

		public void ShowBossBg()
		{
			normalBg.SetActive(false);
			bossBg.SetActive(true);
		}

		public override void Dispose()
		{
			normalBg = null;
			bossBg = null;
		}
	}
}
