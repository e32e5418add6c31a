/*
 * Declares a void callback that receives one LitJson JsonData parameter.
 */
using LitJson;

namespace Faye
{
	public delegate void SendCallback(JsonData param);
}
