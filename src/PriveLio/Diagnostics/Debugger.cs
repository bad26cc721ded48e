/*
 * Logs message as an error when condition fails, without throwing.
 */
using UnityEngine;

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError(message);
			}
		}
	}
}
