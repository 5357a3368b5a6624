/*
 * Drives Form1's private steps by reflection on the real root and registry, then checks the files,
 * the filecopy.f2c lines, the registry values and the processes they leave behind. xUnit builds a
 * new instance for each test, so every test gets a fresh Form1 and fresh before-test snapshots in
 * the bool fields. StartProgram puts a named copy of sleep into the current directory so that
 * Form1's process ending has a target, and Dispose ends and deletes those copies.
 * InstallBehindCheck must run before UninstallALL when a test wants something to remove.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace SocketBTInstaller.Tests
{
	/// <summary>
	/// Runs Form1's steps on this machine's root and registry (MONO_IOMAP=all, as root). The
	/// device check answers "no" here, so the installing steps are called behind it.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// The tests first write OTHER into this file, a line of another program that install and
		/// uninstall must both leave in place.
		/// </summary>
		private const string F2C = "\\SystemCF\\filecopy.f2c";
		private const string BACKUP = "\\SystemCF\\SocketBTInstaller\\";
		private const string OTHER = "COPY \"\\SystemCF\\Other\\Other.exe\" \"\\Windows\\Other.exe\"";
		/// <summary>
		/// The uninstall test gives each key the values Instl, InstlDirCnt, InstlDir and Other, and
		/// expects only Other to remain.
		/// </summary>
		private static readonly string[] KEYS = {"SOFTWARE\\Apps\\Socket Bluetooth OBEX Software", "SOFTWARE\\Apps\\Socket Bluetooth Software"};

		/// <summary>
		/// What the CAB installer would have put into \Windows: some of m_sToolFiles and of
		/// m_sStackFiles.
		/// </summary>
		private static readonly string[] CABFILES = {"BTFileBrowser.exe", "SendViaBluetooth.dll", "BtDevWin.exe", "WendyStack.dll"};

		/// <summary>
		/// These initializers run when xUnit constructs the class, before the test body, so the
		/// three flags record what existed before the test.
		/// </summary>
		private Form1 form = new Form1();
		private List<Process> programs = new List<Process>();
		private bool bSystemCF = Directory.Exists("\\SystemCF");
		private bool bWindows = Directory.Exists("\\Windows");
		private bool bSoftware = Registry.LocalMachine.OpenSubKey("SOFTWARE") != null;

		public void Dispose()
		{
			form.Dispose();
			foreach(Process p in programs)
			{
				if(!p.HasExited) p.Kill();
				// StartInfo.FileName holds the full path from StartProgram, so Path.GetFileName
				// gives the copy's name in the current directory, where it was made.
				File.Delete(Path.GetFileName(p.StartInfo.FileName));
			}
			// A folder is removed only if the test created it, so existing content on this machine
			// stays.
			if(!bSystemCF && Directory.Exists("\\SystemCF")) Directory.Delete("\\SystemCF", true);
			if(!bWindows && Directory.Exists("\\Windows")) Directory.Delete("\\Windows", true);
			// Passing false makes the call not throw when the key is absent.
			if(!bSoftware) Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
		}

		private object Field(string sName)
		{
			return typeof(Form1).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private void Call(string sName, params object[] args)
		{
			// The params array lets a caller pass a method's arguments in order, as
			// Call("CleanupFiles", "\\") does.
			typeof(Form1).GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
		}

		/// <summary>
		/// The files GenerateAll unpacks to the root.
		/// </summary>
		private string[] Unpacked()
		{
			return ((string[])Field("m_sSetupFiles")).Concat(new string[] {"JETTDLLEX.dll"}).ToArray();
		}

		/// <summary>
		/// The COPY lines InstallAll writes into filecopy.f2c.
		/// </summary>
		private string[] CopyLines()
		{
			List<string> lines = new List<string>();
			// For a name s such as "A.dll" this gives COPY "\SystemCF\SocketBTInstaller\A.dll"
			// "\Windows\A.dll".
			foreach(string s in ((string[])Field("m_sToolFiles")).Concat((string[])Field("m_sStackFiles")))
				lines.Add("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"");
			lines.Add("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth File Browser.lnk\" \"\\Windows\\Desktop\\Bluetooth File Browser.lnk\"");
			lines.Add("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth Devices.lnk\" \"\\Windows\\Desktop\\Bluetooth Devices.lnk\"");
			return lines.ToArray();
		}

		/// <summary>
		/// Starts a native program under the given file name that runs until it is ended.
		/// </summary>
		private Process StartProgram(string sName)
		{
			// The argument "60" keeps the copy alive for sixty seconds, longer than the 5000 ms
			// the tests wait for it to end.
			File.Copy("/bin/sleep", sName, true);
			Process p = Process.Start(Path.GetFullPath(sName), "60");
			programs.Add(p);
			return p;
		}

		/// <summary>
		/// btnInstall_Click's steps behind the device check.
		/// </summary>
		private void InstallBehindCheck()
		{
			Call("GenerateAll");
			Call("PreCleanup");
			Call("RunBatchFile");
			Directory.CreateDirectory("\\Windows");
			// Each file gets its own name as content, so there are files in \Windows for
			// InstallAll to back up.
			foreach(string s in CABFILES) File.WriteAllText("\\Windows\\" + s, s);
			Call("InstallAll");
			// Cleaning from the root removes the unpacked files, which the install test then
			// checks are gone.
			Call("CleanupFiles", "\\");
		}

		[Fact]
		public void StartShowsButtonsAndVersionTitle()
		{
			form.Show();
			Assert.Equal("Install", ((Button)Field("btnInstall")).Text);
			Assert.Equal("Uninstall", ((Button)Field("btnUninstall")).Text);
			Assert.True(((ProgressBar)Field("progressBar1")).Visible);
			Assert.EndsWith("(" + typeof(Form1).Assembly.GetName().Version + ")", form.Text);
		}

		[Fact]
		public void InstallIsRefusedOnThisMachine()
		{
			form.Show();
			Call("btnInstall_Click", form, EventArgs.Empty);
			Label status = (Label)Field("lblStatus");
			Assert.Equal("SocketBTInstallerCE can not be allowed to install on a NON-JETT.CE device!", status.Text);
			Assert.Equal(Color.Red, status.ForeColor);
			// A refused install leaves the progress bar at 10, with both buttons enabled again.
			Assert.Equal(10, ((ProgressBar)Field("progressBar1")).Value);
			Assert.True(((Button)Field("btnInstall")).Enabled);
			Assert.True(((Button)Field("btnUninstall")).Enabled);
			foreach(string s in Unpacked()) Assert.False(File.Exists("\\" + s), s);
		}

		[Fact]
		public void InstallBacksUpAndAddsEachCopyLineOnce()
		{
			Process btDevWin = StartProgram("BtDevWin.exe");
			Directory.CreateDirectory("\\SystemCF");
			File.WriteAllText(F2C, OTHER + "\r\n");

			InstallBehindCheck();
			// A second run checks that installing again does not duplicate copy lines:
			// Assert.Single needs each line exactly once.
			InstallBehindCheck();

			Assert.True(btDevWin.WaitForExit(5000));
			// Setup files ending in ".txt" are not expected in the backup folder.
			foreach(string s in CABFILES.Concat((string[])Field("m_sSetupFiles")).Where(s => !s.EndsWith(".txt")))
				Assert.True(File.Exists(BACKUP + s), s);
			Assert.True(File.Exists(BACKUP + "Bluetooth File Browser.lnk"));
			Assert.True(File.Exists(BACKUP + "Bluetooth Devices.lnk"));
			Assert.True(File.Exists(BACKUP + "SocketBTInstaller.exe"));
			foreach(string s in Unpacked()) Assert.False(File.Exists("\\" + s), s);
			string[] lines = File.ReadAllLines(F2C);
			foreach(string s in CopyLines()) Assert.Single(lines, s);
			Assert.Contains(OTHER, lines);
		}

		[Fact]
		public void UninstallRemovesAllThatInstallMade()
		{
			Directory.CreateDirectory("\\SystemCF");
			File.WriteAllText(F2C, OTHER + "\r\n");
			InstallBehindCheck();
			foreach(string sKey in KEYS)
			{
				RegistryKey key = Registry.LocalMachine.CreateSubKey(sKey);
				foreach(string s in new string[] {"Instl", "InstlDirCnt", "InstlDir", "Other"}) key.SetValue(s, s);
				key.Close();
			}
			// The program starts after install, so only the uninstall can end it.
			Process btFileBrowser = StartProgram("BTFileBrowser.exe");
			Directory.CreateDirectory("\\Windows\\Desktop");
			foreach(string s in new string[] {"Bluetooth File Browser.lnk", "Bluetooth Devices.lnk", "Other.lnk"})
				File.WriteAllText("\\Windows\\Desktop\\" + s, s);
			// The content after install is expected to reappear as filecopy_SocketBT.f2c once
			// uninstall has run.
			string sBefore = File.ReadAllText(F2C);

			Call("UninstallALL");

			Assert.True(btFileBrowser.WaitForExit(5000));
			Assert.False(File.Exists("\\Windows\\Desktop\\Bluetooth File Browser.lnk"));
			Assert.False(File.Exists("\\Windows\\Desktop\\Bluetooth Devices.lnk"));
			Assert.True(File.Exists("\\Windows\\Desktop\\Other.lnk"));
			Assert.False(Directory.Exists(BACKUP));
			foreach(string s in ((string[])Field("m_sToolFiles")).Concat((string[])Field("m_sStackFiles")))
				Assert.False(File.Exists("\\Windows\\" + s), s);
			foreach(string sKey in KEYS)
			{
				RegistryKey key = Registry.LocalMachine.OpenSubKey(sKey);
				Assert.Equal(new string[] {"Other"}, key.GetValueNames());
				key.Close();
			}
			string[] lines = File.ReadAllLines(F2C);
			// No COPY line of this installer may remain, while the other program's line must.
			Assert.Empty(lines.Intersect(CopyLines()));
			Assert.Contains(OTHER, lines);
			Assert.Equal(sBefore, File.ReadAllText("\\SystemCF\\filecopy_SocketBT.f2c"));
		}

		[Fact]
		public void UninstallWithNothingInstalledCreatesNoFile()
		{
			// Nothing has been installed here, so uninstall must not create filecopy.f2c.
			Call("UninstallALL");
			Assert.False(File.Exists(F2C));
		}
	}
}
