/*
 * Base component whose SetData and SetEmpty do nothing, so subclasses can override them.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Deck
{
	public class IUnitStatus : MonoBehaviour
	{
		#region Public
		public virtual void SetData(UnitVO vo) { }
		public virtual void SetEmpty() { }
		#endregion
	}
}
