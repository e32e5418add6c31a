/*
 * Moves one shared highlight cursor onto whichever UI element is selected, and saves and restores
 * UI selection and keyboard navigation. One scene instance registers itself in Awake and creates
 * the cursor under the app's foreground canvas in Start. SelectCursorHandler then calls the static
 * methods to place, size or hide that cursor. Nearly every static method does nothing unless the
 * component is enabled and an instance exists. The store and restore calls work in pairs over
 * shared state: one remembered selection and a static table of original navigation settings.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Core
{
	public class AppEventHandler : MonoBehaviour
	{
		[SerializeField]
		private GameObject selectCursorPrefab;

		private GameObject selectCursorGO;

		/// <summary>
		/// Mirrors this component's enabled state so the static methods can check it before
		/// touching the cursor or the selection.
		/// </summary>
		private static bool enableFlg;

		private static AppEventHandler _instance;

		/// <summary>
		/// Original navigation for each Selectable, filled by StoreSelectables and emptied by
		/// LoadSelectables; being static, it outlives any one instance.
		/// </summary>
		private static Dictionary<Selectable, Navigation> backup = new Dictionary<Selectable, Navigation>();

		private GameObject selectedGameObject;

		private void OnEnable()
		{
			enableFlg = true;
		}

		private void OnDisable()
		{
			enableFlg = false;
		}

		public static AppEventHandler Instance
		{
			get
			{
				return _instance;
			}
		}

		private void Awake()
		{
			_instance = this;
		}

		private void Start()
		{
			var area = App.Instance.transform
							.Find("ForegroundCanvas")
							.Find("ScreenArea");
			selectCursorGO = area.gameObject.AddPrefab(selectCursorPrefab);
			selectCursorGO.name = selectCursorPrefab.name;
		}

		public static void Select(Selectable s)
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			s.Select();
		}

		/// <summary>
		/// None only sets the element's Colored state and hides the cursor, Circle sizes the cursor
		/// from the target plus padding, and FixCircle uses the diameter. This method has no
		/// enabled check of its own; the methods it calls have one.
		/// </summary>
		public static void OnSelect(SelectCursorType cursorType, BaseEventData e, Transform selectableTrans, Transform cursorTrans, int diameter = 92)
		{
			Debug.Log("OnSselect:" + selectableTrans.name.Coloring("#ddffdd"));
			switch (cursorType)
			{
				case SelectCursorType.None:
					ColorButtonPress(selectableTrans);
					HideSelectCursor();
					break;
				case SelectCursorType.Circle:
					ShowSelectCursor(selectableTrans, cursorTrans, 0);
					break;
				case SelectCursorType.FixCircle:
					ShowSelectCursor(selectableTrans, cursorTrans, diameter);
					break;
				default:
					Debug.LogError("unknown SelectCursorType");
					break;
			}
		}

		public static void OnDeselect(SelectCursorType cursorType, BaseEventData e, Transform selectableTrans)
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
		}

		private static void ColorButtonPress(Transform selectableTrans)
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			var animator = selectableTrans.GetComponent<Animator>();
			// Colored is set only when a controller is assigned and declares a Bool parameter of
			// that name, so elements without one are left alone.
			if ((animator != null) && (animator.runtimeAnimatorController))
			{
				var p = animator.parameters.FirstOrDefault(_ =>
					_.name == "Colored"
					&& _.type == AnimatorControllerParameterType.Bool
				);
				if (p != null)
				{
					animator.SetBool("Colored", true);
				}
			}
		}

		public static void ShowSelectCursor(Transform selectableTrans, Transform cursorTransform, int diameter = 0)
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			ColorButtonPress(selectableTrans);
			var go = _instance.selectCursorGO;
			go.SetActive(true);
			// The centre is the mean of the four world corners; corners at x 0, 0, 100 and 100
			// give x = 50.
			var wc = new Vector3[4];
			(cursorTransform as RectTransform).GetWorldCorners(wc);
			var x = wc.Sum(c => c.x) / 4f; //center 
			var y = wc.Sum(c => c.y) / 4f; //center
			var z = wc.Sum(c => c.z) / 4f; //center
			go.transform.position = new Vector3(x, y, z);
			var v = (cursorTransform as RectTransform).sizeDelta;
			// A 200 x 80 target gives a 250 x 130 cursor without a diameter, or 92 x 92 with
			// diameter 92. SelectCursorHandler passes its own diameter, which is 0 unless set, so
			// FixCircle then also takes the padded branch.
			if (diameter > 0)
			{
				// 直径指定あり
				v.x = diameter;
				v.y = diameter;
			}
			else
			{
				v.x += 50f;
				v.y += 50f;
			}
			go.GetComponentInChildren<Image>(true)
					.rectTransform.sizeDelta = v;
		}

		public static void HideSelectCursor()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			_instance.selectCursorGO.SetActive(false);
		}

		public static SelectCursorHandler AddHandler(GameObject target)
		{
			if (enableFlg == false)
			{
				return (null);
			}
			if (_instance == null)
			{
				return (null);
			}
			return (target.AddComponent<SelectCursorHandler>());
		}

		/// <summary>
		/// With no argument, this picks the first Selectable whose navigation mode isn't None.
		/// While StoreSelectables is in effect every mode is None, so it finds nothing and only
		/// logs a warning.
		/// </summary>
		public static void SelectFirst(Selectable sel = null)
		{
			Debug.Log("AppEventHandler.SelectFirst called");
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			if (sel)
			{
				Debug.Log("Select:" + sel.name.Green());
				sel.Select();
			}
			else
			{
				// シーンに存在する任意のSelectableを選択
				var find = Selectable.allSelectables.FirstOrDefault(s => s.navigation.mode != Navigation.Mode.None);
				if (find != null)
				{
					Debug.Log("Select:" + find.name.Green());
					find.Select();
				}
				else
				{
					Debug.LogWarning("AppEventHandler selectable not found");
				}
			}
		}

		public static void RevertSelectedGameObject()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			Debug.Log("AppEventHandler.RevertSelectedGameObject called");
			// The stored reference is cleared whether or not it could be reselected, so each store
			// serves at most one revert.
			if (Instance.selectedGameObject != null)
			{
				if (Instance.selectedGameObject.activeInHierarchy)
				{
					EventSystem.current.SetSelectedGameObject(Instance.selectedGameObject);
					Debug.Log("AppEventHandler.Select:" + Instance.selectedGameObject.name.Green());
					Instance.selectedGameObject.GetComponent<Selectable>().Select();
				}
				else
				{
					Debug.Log("AppEventHandler.RevertSelectedGameObject, Instance.selectedGameObject.activeInHierarchy: false");
				}
				Instance.selectedGameObject = null;
			}
			else
			{
				Debug.Log("AppEventHandler.RevertSelectedGameObject, Instance.selectedGameObject == null");
			}
		}

		public static void StoreSelectedGameObject()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			Debug.Log("AppEventHandler.StoreSelectedGameObject called");
			var current = EventSystem.current;
			if (current.currentSelectedGameObject)
			{
				Instance.selectedGameObject = current.currentSelectedGameObject;
				Debug.Log("AppEventhHandler.StoreSelectedGameObject:" + Instance.selectedGameObject.name.Green());
				current.SetSelectedGameObject(null);
			}
			else
			{
				Debug.Log("AppEventHandler.StoreSelectedGameObject, current.alreadySelecting: false");
			}
		}

		public static void StoreSelectables()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			Debug.Log("StoreSelectables");
			// Returning early when a backup exists keeps a second call from overwriting the saved
			// originals with the None modes set by the first call.
			if (backup.Any())
			{
				Debug.Log("backup.Any == true");
				return;
			}
			foreach (var s in Selectable.allSelectables)
			{
				var n = s.navigation;
				backup.Add(s, n);
				// Navigation is a struct, so the mode is changed on a copy and written back;
				// assigning s.navigation.mode directly would not compile.
				n.mode = Navigation.Mode.None;
				s.navigation = n;
			}
			HideSelectCursor();
		}

		public static void LoadSelectables()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			Debug.Log("LoadSelectables");
			foreach (var kvp in backup)
			{
				// Selectables destroyed since the store are skipped, and the table is cleared in
				// every case.
				if (kvp.Key.IsDestroyed() == false)
				{
					kvp.Key.navigation = kvp.Value;
				}
			}
			backup.Clear();
		}

		private void Update()
		{
			if (enableFlg == false)
			{
				return;
			}
			if (_instance == null)
			{
				return;
			}
			// Holding left Ctrl and pressing S selects the first navigable element again.
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.S))
			{
				SelectFirst();
			}
		}
	}
}
