/*
 * Base for serializable records: json serializes the instance's fields through JsonUtility;
 * properties, json included, are not written.
 */
using UnityEngine;

namespace Core.VO
{
	[System.Serializable]
	public class BaseVO
	{
		public string json {
			get {
				return JsonUtility.ToJson( this );
			}
		}
	}
}
