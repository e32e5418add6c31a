/*
 * Pending, the zero default, precedes the two settled states Rejected and Resolved.
 */
namespace Shared
{
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}
}
