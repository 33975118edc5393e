using System;
using System.Diagnostics;

namespace Com.HP.App.HPTools.HPDebug
{
	/// <summary>
	/// The trace levels the program writes at.
	/// </summary>
	public class DebugLevel
	{
		/// <summary>Alert processing.</summary>
		public const int Alerts = 2;

		/// <summary>Timer ticks.</summary>
		public const int Timers = 3;
	}

	/// <summary>
	/// Writes the program's trace lines to System.Diagnostics.Trace.
	/// </summary>
	public static class DebugOutput
	{
		/// <summary>
		/// Writes one trace line. The format is used as it is when no arguments are given.
		/// </summary>
		/// <param name="format">The text, or a format for the arguments.</param>
		/// <param name="level">The trace level.</param>
		/// <param name="args">The arguments of the format.</param>
		public static void WriteLine(string format, int level, params object[] args)
		{
			Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args), "Level " + level);
		}

		/// <summary>
		/// Writes an exception and its stack trace.
		/// </summary>
		/// <param name="e">The exception.</param>
		/// <param name="level">The trace level.</param>
		public static void PrintStackTrace(Exception e, int level)
		{
			Trace.WriteLine(e.ToString(), "Level " + level);
		}
	}
}
