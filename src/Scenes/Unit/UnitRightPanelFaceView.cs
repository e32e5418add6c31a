using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Unit
{
	public class UnitRightPanelFaceView : Core.BaseScript
	{
		[SerializeField] UnitCellView cellView;
		[SerializeField] Text unitName;
		SceneAssets assets;
		
		public void Init(SceneAssets assets)
		{
			this.assets = assets;
		}
		
		/// <summary>
		/// unitVO must not be null; its face icon path is resolved through assets, so Init must run
		/// first.
		/// </summary>
		public void PutUnit(UnitVO unitVO)
		{
			cellView.SetActive(true);
			cellView.SetData(
				unitVO,
				assets.Find<Sprite>(unitVO.face_icon_path),
				SortType.Evolve);
			cellView.Activate(true, string.Empty);
			cellView.Put();
			unitName.text = unitVO.name;

			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Only the cell and name are cleared; the view's own GameObject stays active.
		/// </summary>
		public void RemoveUnit()
		{
			cellView.Clear();
			cellView.Default();
			cellView.SetActive(false);
			unitName.text = string.Empty;
		}
	}
}
