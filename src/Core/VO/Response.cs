/*
 * Serializable response envelope: Header carries the status code, message and crypt flag, and
 * Response holds it in head.
 */
using System;
using UnityEngine;
using Core.VO;

namespace Core.VO
{
	[Serializable]
	public class Header
	{
		public int status;
		public string message;
		public bool crypt;

		public Header () {
		}
	}

	[Serializable]
	public class Response
	{
		public Header head;

		public Response () {
		}
	}
}
