/*
 * Base for garden views. It keeps the scene and garden data handed over in Init and clears them on
 * Dispose.
 */
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Garden
{
	public abstract class GardenBaseView
	: BaseScript
	{
		protected GardenScene _scene;
		protected GardenVO gardenVO;

		public virtual void Init(GardenScene scene, GardenVO vo)
		{
			_scene = scene;
			gardenVO = vo;
		}

		public override void Dispose()
		{
			gardenVO = null;
			_scene = null;
			base.Dispose();
		}

		public abstract void Show();
		public abstract void Hide();

		protected void OnClickCameraButton()
		{
			// The mode is saved before switching to the transparent view so the share callback can
			// return to Top or Visit. Any other earlier mode leaves the transparent view showing.
			var prevGardenMode = _scene.gardenMode;
			_scene.GoTransparentView();

			_scene.transparentView.GetComponent<Shared.SendSNS>().CaptureAndShare(() => {
				if (prevGardenMode == GardenMode.Top) {
					_scene.GoTopView();
				} else if (prevGardenMode == GardenMode.Visit) {
					_scene.GoVisitView();
				}
			});
		}
	}
}
