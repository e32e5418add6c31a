/*
 * Stores the latest WaitForResponse for derived classes; SetWaitResponse is virtual so they can
 * act when one arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Scenes.Battle
{
	public class BattleWaitEffect
	{
		protected WaitForResponse _waitResponse = null;

		public BattleWaitEffect ()
		{
		}


		public virtual void SetWaitResponse(WaitForResponse waitResponse) 
		{
			_waitResponse = waitResponse;
		}
	}
}
