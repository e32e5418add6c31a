/*
 * Gives battle components a BattleScene found lazily in their parents and cached; Dispose clears
 * the cache.
 */
using UnityEngine;

namespace Scenes.Battle
{
	public class BattleBaseScript : Core.BaseScript
	{
		private BattleScene _scene;

		protected BattleScene scene
		{
			get
			{
				if (_scene == null) {
					_scene = GetComponentInParent<BattleScene>();
				}
				return _scene;
			}
		}

		public override void Dispose()
		{
			_scene = null;
			base.Dispose();
		}
	}
}
