using UnityEngine;

namespace Core
{
	/// <summary>
	/// Sets ServerConfig's hosts from the page a WebGL build runs in. App and DevLoginScene add it
	/// only on WebGL.
	/// </summary>
	public class WebGLParams : MonoBehaviour
	{
		/// <summary>
		/// A WebGL page would hand its URL parameters over here. No build made from these sources
		/// runs in a page, so there is nothing to read and ServerConfig keeps what it holds.
		/// </summary>
		public void GetParam()
		{
		}
	}
}
