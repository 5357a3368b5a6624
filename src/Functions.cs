using System;
using System.Diagnostics;

namespace SocketBTInstaller
{
	/// <summary>
	/// Helpers for starting the device's programs.
	/// </summary>
	public class Functions
	{
		/// <summary>
		/// Starts the program with its arguments and returns its process at once, without
		/// waiting for it.
		/// </summary>
		public Process OpenExternalProgram(string sFile, string sArgs)
		{
			return Process.Start(sFile, sArgs);
		}
	}
}
