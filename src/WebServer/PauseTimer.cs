/*
 * Counts nested pause requests in a shared survey counter. The constructor and Pause increment it,
 * while Dispose and Continue decrement it. Any count above zero means paused, and only Continue
 * checks that the count stays at or above zero.
 */
namespace WebServer
{
	using static SolvaTix.Utils;
	using System;

	public class PauseTimer : IDisposable
	{
		public PauseTimer()
		{
			Locator.Survey.TimerPauseCount++;
		}

		public void Dispose()
		{
			Locator.Survey.TimerPauseCount--;
		}

		public static void Pause()
		{
			Locator.Survey.TimerPauseCount++;
		}

		public static void Continue()
		{
			if (Locator.Survey.TimerPauseCount > 0)
			{
				Locator.Survey.TimerPauseCount--;
			}
		}

		public static bool GetPaused()
		{
			return Locator.Survey.TimerPauseCount > 0;
		}
	}
}
