/*
 * Quest progress states, which Program steps through in order: ING, ACHIEVED, REWARDED.
 */
namespace PriveLio.Quest
{
	public enum STATE
	{
		ING,
		ACHIEVED,
		REWARDED,
	}
}
