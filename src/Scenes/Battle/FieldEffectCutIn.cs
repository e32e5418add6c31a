/*
 * Init copies the given field-effect description into the cut-in's TextMesh.
 */
using UnityEngine;

namespace Scenes.Battle
{
	public class FieldEffectCutIn : BattleBaseScript
	{
		[SerializeField] TextMesh description;

		public void Init(string description)
		{
			this.description.text = description;
		}
	}
}
