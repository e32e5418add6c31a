/*
 * Declares a void unsubscription callback that receives one LitJson JsonData parameter.
 */
using LitJson;

namespace Faye
{
	public delegate void UnsubscriptionCallback(JsonData param);
}
