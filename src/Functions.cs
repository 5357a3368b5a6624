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
		/// Starts the program with its arguments and returns at once, without waiting for it.
		/// </summary>
		public void OpenExternalProgram(string sFile, string sArgs)
		{
			Process.Start(sFile, sArgs);
		}
	}
}
