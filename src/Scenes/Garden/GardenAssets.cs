/*
 * Holds the garden scene's sprites and prefabs, and loads the icons a garden needs before the
 * scene uses them. Load runs LoadIcons, which fills three icon caches owned here (character,
 * clothing and garden-object icons) and the shared scene cache read from GardenScene on the same
 * GameObject, then waits for item masters before calling back. Start indexes the
 * inspector-assigned emotion and balloon sprites by name, so FindEmotion and FindBalloon only work
 * after Start has run. SetBg, SetWall and SetFloor apply a room asset, loading it into the shared
 * cache first when it is absent.
 */
using Core;
using Core.VO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes.Garden
{
	public class GardenAssets : BaseScript
	{
		/// <summary>
		/// Icon caches created with the component and owned by it. Dispose disposes each one and
		/// sets it to null, so the charaIcons, clothingIcons and objIcons properties return null
		/// afterwards.
		/// </summary>
		private SceneAssets _charaIcons = new SceneAssets();
		private	SceneAssets _clothingIcons = new SceneAssets();
		private SceneAssets _objIcons = new SceneAssets();

		/// <summary>
		/// Prefabs cloned by GetBalloon and GetGeneratorBallon, with a new instance made on each
		/// call.
		/// </summary>
		[SerializeField]
		private GameObject balloonPrefab;
		[SerializeField]
		private GameObject generatorBalloonPrefab;

		public Material collisionTargetMat;
		public Material collisionConflictMat;
		public Material collisionMat;

		public Sprite ballon_cloud;
		public Sprite ballon_normal;
		public Sprite ballon_surprise;
		public Sprite ballon_talk;
		public Sprite ballon_think;
		public Sprite anger_01;
		public Sprite anger_02;
		public Sprite fun_01;
		public Sprite fun_02;
		public Sprite fun_03;
		public Sprite fun_04;
		public Sprite fun_05;
		public Sprite fun_06;
		public Sprite love_01;
		public Sprite love_02;
		public Sprite love_03;
		public Sprite misc_maru;
		public Sprite misc_batsu;
		public Sprite misc_connect;
		public Sprite misc_money;
		public Sprite normal_01;
		public Sprite normal_02;
		public Sprite normal_03;
		public Sprite notice_01;
		public Sprite question_01;
		public Sprite question_02;
		public Sprite question_03;
		public Sprite question_04;
		public Sprite sad_01;
		public Sprite sad_02;
		public Sprite sad_03;
		public Sprite sleep_01;
		public Sprite sleep_02;
		public Sprite star_01;
		public Sprite star_02;
		public Sprite star_03;
		public Sprite star_04;
		public Sprite star_05;
		public Sprite surprise_01;
		public Sprite surprise_02;
		public Sprite surprise_03;

		/// <summary>
		/// Name-to-sprite lookups built in Start from the sprite fields above. They stay null until
		/// Start runs.
		/// </summary>
		private Dictionary<string, Sprite> emotions;
		private Dictionary<string, Sprite> balloons;

		protected override void Start()
		{
			emotions = new Dictionary<string, Sprite>() {
				{ "anger_01", anger_01 },
				{ "anger_02", anger_02 },
				{ "fun_01", fun_01 },
				{ "fun_02", fun_02 },
				{ "fun_03", fun_03 },
				{ "fun_04", fun_04 },
				{ "fun_05", fun_05 },
				{ "fun_06", fun_06 },
				{ "love_01", love_01 },
				{ "love_02", love_02 },
				{ "love_03", love_03 },
				{ "misc_maru", misc_maru },
				{ "misc_batsu", misc_batsu},
				{ "misc_connect", misc_connect },
				{ "misc_money", misc_money },
				{ "normal_01", normal_01 },
				{ "normal_02", normal_02 },
				{ "normal_03", normal_03 },
				{ "notice_01", notice_01 },
				{ "question_01", question_01 },
				{ "question_02", question_02 },
				{ "question_03", question_03 },
				{ "question_04", question_04 },
				{ "sad_01", sad_01 },
				{ "sad_02", sad_02 },
				{ "sad_03", sad_03 },
				{ "sleep_01", sleep_01 },
				{ "sleep_02", sleep_02 },
				{ "star_01", star_01 },
				{ "star_02", star_02 },
				{ "star_03", star_03 },
				{ "star_04", star_04 },
				{ "star_05", star_05 },
				{ "surprise_01", surprise_01 },
				{ "surprise_02", surprise_02 },
				{ "surprise_03", surprise_03 }
			};

			// Keys use the balloon_ spelling while the fields are named ballon_, so callers must
			// pass names such as balloon_talk.
			balloons = new Dictionary<string, Sprite>() {
				{ "balloon_normal", ballon_normal },
				{ "balloon_cloud", ballon_cloud },
				{ "balloon_surprise", ballon_surprise },
				{ "balloon_talk", ballon_talk },
				{ "balloon_think", ballon_think}
			};
		}

		/// <summary>
		/// Clears the sprite lookups and releases the three icon caches this class owns. The shared
		/// scene cache from GardenScene is not disposed here.
		/// </summary>
		public override void Dispose()
		{
			emotions.Clear();
			balloons.Clear();
			_charaIcons.Dispose();
			_charaIcons = null;
			_objIcons.Dispose();
			_objIcons = null;
			_clothingIcons.Dispose();
			_clothingIcons = null;
			base.Dispose();
		}

		public Sprite FindEmotion(string name)
		{
			Sprite emotion = null;
			// On an unknown name this logs an error and returns star_01 instead of null.
			if(emotions.TryGetValue(name, out emotion))
			{
				return emotion;
			}
			Debug.LogError("GardenAssets.FindEmotion, emotion == null, name:" + name);
			return star_01;
		}

		public Sprite FindBalloon(string name) {
			Sprite balloon = null;
			// Same lookup as FindEmotion, for balloon frames, falling back to ballon_normal on a
			// miss.
			if (balloons.TryGetValue(name, out balloon)) { 
				return balloon;
			}
			Debug.LogError("GardenAssets.FindBalloon, balloon == null, name:" + name);
			return ballon_normal;
		}

		public SceneAssets sceneAssets
		{
			get{
				// Looked up through GetComponent on every read, so a GardenScene must sit on the
				// same GameObject.
				return GetComponent<GardenScene>().sceneAssets;
			}
		}

		public SceneAssets charaIcons
		{
			get{
				return _charaIcons;
			}
		}

		public SceneAssets clothingIcons
		{
			get{
				return _clothingIcons;
			}
		}

		public SceneAssets objIcons
		{
			get{
				return _objIcons;
			}
		}

		/// <summary>
		/// Loads all icons for vo, then blocks until App.core.itemMasters is set, and only then
		/// invokes onFinish (a null onFinish is skipped).
		/// </summary>
		public IEnumerator Load(GardenVO vo, System.Action onFinish)
		{
			yield return LoadIcons(vo);
			yield return new WaitUntil(() => App.core.itemMasters != null);

			if(onFinish != null)
			{
				onFinish();
			}
		}

		private IEnumerator LoadIcons(GardenVO vo)
		{
			// Each step requests only names not already cached. For unit icon paths a, b, a with b
			// already loaded, the list is just a.
			var charIconNames = vo.units.Select(u => u.icon_path).Except(_charaIcons.Keys).Distinct().ToList();
			yield return _charaIcons.LoadAssetsFromBundle(AssetBundles.Paths.char_chip_icon, charIconNames, typeof(Sprite));

			// Clothing icons come from every avatar each unit can wear, flattened into one list.
			var clothigIconNames = vo.units.SelectMany(u => u.available_avatars).Select(a => a.icon_path).Except(_clothingIcons.Keys).Distinct().ToList();
			yield return _clothingIcons.LoadAssetsFromBundle(AssetBundles.Paths.char_chip_clothing_icon, clothigIconNames, typeof(Sprite));

			var objIconNames = BuildGardenObjectsIconNames(vo).Except(_objIcons.Keys).Distinct().ToList();
			yield return _objIcons.LoadAssetsFromBundle(AssetBundles.Paths.garden_object_icon, objIconNames, typeof(Sprite));

			// Garden icons go into the shared scene cache, unlike the three owned caches above.
			var gardenIconNames = vo.gardens.Select(g => g.icon_path).Except(sceneAssets.Keys).Distinct().ToList();
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.garden_icon, gardenIconNames, typeof(Sprite));

			// Snapshot of the shared cache keys taken after the garden icons load. The item,
			// background, floor and wall steps filter against this list, not against names loaded
			// between them.
			var keys = sceneAssets.Keys.ToList();

			// NOTE 通常設置オブジェの生成用
			if (App.core.itemMasters != null)
			{
				// Generatable item icons need item masters to resolve graphic codes, so this step
				// is skipped when the masters are not yet loaded. Load still waits for the masters
				// afterwards.
				var itemIconNames = BuildGeneratableItemIconNames(vo).Except(keys).ToList();
				yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, itemIconNames, typeof(Sprite));
			}

			// NOTE レベルアップ用オブジェの素材アイテムアイコン
			var upgradableIconNames = BuildUpgradableItemIconNames(vo).Except(keys).ToList();
			// Material item icons for object upgrades come straight from the grade masters and do
			// not depend on item masters.
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, upgradableIconNames, typeof(Sprite));

			var bgIconNames = vo.garden_backgrounds.Select(u => u.icon_path).Except(keys).ToList();
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.garden_bg_icon, bgIconNames, typeof(Sprite));

			var floorIconNames = vo.garden_floors.Select(u => u.icon_path).Except(keys).ToList();
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.garden_floor_icon, floorIconNames, typeof(Sprite));

			var wallIconNames = vo.garden_walls.Select(u => u.icon_path).Except(keys).ToList();
			yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.garden_wall_icon, wallIconNames, typeof(Sprite));
		}

		private static IEnumerable<string> BuildGardenObjectsIconNames(GardenVO vo)
		{
			// Covers both the objects placed in the current garden and the garden's object list.
			return vo.current_garden.garden_objects.Concat(vo.garden_objects).Select(s => s.icon_path);
		}

		private static IEnumerable<string> BuildGeneratableItemIconNames(GardenVO vo)
		{
			// Objects with product_code 0 are skipped, and codes with no matching item master are
			// dropped. For product codes 0, 5, 5 and 7 where only 5 has a master, one icon path
			// comes out, built from item 5's graphic_code.
			var itemIds = vo.garden_objects.Where(o => o.product_code != 0).Select(o => o.product_code).Distinct();
			var itemMasters = App.core.itemMasters;
			var items = itemIds.Select(p => itemMasters.FirstOrDefault(i => i.code == p)).Where(i => i != null);
			return items.Select(i => ItemMasterVO.IconPath(i.graphic_code)).Distinct();
		}

		private static IEnumerable<string> BuildUpgradableItemIconNames(GardenVO vo)
		{
			// Collects the icon path of every required item across all grade masters, without
			// duplicates.
			return vo.garden_object_grade_masters.SelectMany((gradeVO) => (gradeVO.require_items_info)).Select((itemVO) => itemVO.icon_path).Distinct();
		}

		/// <summary>
		/// When the background sprite is cached, it is set in the same frame. Otherwise it is
		/// loaded into the shared cache and set from the load callback. Either way, callback is
		/// passed through to the background.
		/// </summary>
		public IEnumerator SetBg(GardenBackgroundVO vo, GardenBackground bg, System.Action callback = null)
		{
			var path = vo.path;
			if(sceneAssets.ContainsKey(path))
			{
				bg.SetSprite(sceneAssets.Find<Sprite>(path), callback);
			}
			else
			{
				yield return sceneAssets.LoadAsync(
					new List<string>(){ path },
					typeof(Sprite),
					(assets) => {bg.SetSprite(sceneAssets.Find<Sprite>(path), callback);}
				);
			}
		}

		/// <summary>
		/// Same pattern as SetBg, but loads a Texture2D and passes vo.transparency, which is read
		/// at the moment the wall is applied.
		/// </summary>
		public IEnumerator SetWall(GardenWallVO vo, GardenRoom room, System.Action callback = null)
		{
			var path = vo.path;
			if(sceneAssets.ContainsKey(path))
			{
				room.SetWall(sceneAssets.Find<Texture2D>(path), vo.transparency, callback);
			}
			else
			{
				yield return sceneAssets.LoadAsync(
					new List<string>(){ path },
					typeof(Texture2D),
					(assets) => {room.SetWall(sceneAssets.Find<Texture2D>(path), vo.transparency, callback);});
			}
		}

		public IEnumerator SetFloor(GardenFloorVO vo, GardenRoom room, System.Action callback = null)
		{
			var path = vo.path;
			// Copied before the possible load, so the floor uses the repeat count vo had when
			// SetFloor was called.
			var repeat_num = vo.repeat_num;
			if(sceneAssets.ContainsKey(path))
			{
				room.SetFloor(sceneAssets.Find<Sprite>(path), repeat_num, callback);
			}
			else
			{
				yield return sceneAssets.LoadAsync(
					new List<string>(){ path },
					typeof(Sprite),
					(assets) => {room.SetFloor(sceneAssets.Find<Sprite>(path), repeat_num, callback);});
			}
		}

		public GardenBalloon GetBalloon()
		{
			// Returns the component of a fresh clone. Nothing here keeps a reference to the clone.
			var obj = Instantiate(balloonPrefab) as GameObject;
			return obj.GetComponent<GardenBalloon>();
		}

		public GardenGeneratorBalloon GetGeneratorBallon()
		{
			var obj = Instantiate(generatorBalloonPrefab) as GameObject;
			return obj.GetComponent<GardenGeneratorBalloon>();
		}
	}
}
