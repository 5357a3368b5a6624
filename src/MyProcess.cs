using System;
using System.IO;
using System.Diagnostics;

namespace SocketBTInstaller
{
	/// <summary>
	/// Ends the processes of a program, named by its file name ("BtDevWin.exe").
	/// </summary>
	public class MyProcess
	{
		public void KillProcess(string sName)
		{
			sName = Path.GetFileNameWithoutExtension(sName);
			foreach(Process p in Process.GetProcesses())
			{
				try
				{
					if(String.Compare(p.ProcessName, sName, true) == 0) p.Kill();
				}
				catch(InvalidOperationException)
				{
					// The process ended while the list was read.
				}
			}
		}
	}
}
