/*
 * Base Faye message with an id and a channel. json serializes the runtime object through
 * JsonUtility.
 */
using System;
using UnityEngine;
using LitJson;

namespace Core.Faye.Command {
	[Serializable]
	public class FayeCommand {
		public string id;
		public string channel;

		public string json {
			get {
				return JsonUtility.ToJson( this );
			}
		}
	}
}
