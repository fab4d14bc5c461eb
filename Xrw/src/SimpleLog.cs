using System;
using System.Diagnostics;

namespace Xrw {
	public static class SimpleLog {
		/// <summary>
		/// Writes one line, the level before the text, to the console.
		/// </summary>
		public static void LogLine (TraceEventType level, string text) {
			Console.WriteLine (level.ToString () + ": " + text);
		}
	}
}
