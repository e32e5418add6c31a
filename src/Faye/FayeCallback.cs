/*
 * Declares a parameterless void callback delegate for the Faye namespace.
 */
namespace Faye
{
	public delegate void FayeCallback();
}
