/*
 * Installs a Bluetooth software set on a Windows CE device from resources embedded in this
 * executable, and can remove it again. Install extracts the setup files and a native DLL to the
 * root folder and refuses to go on unless the native IsJETTCE check returns 1. It then stops two
 * running programs, clears earlier copies and registry values, runs run.bat, and backs up the
 * installed files into \SystemCF\SocketBTInstaller. Finally it adds matching COPY lines to
 * \SystemCF\filecopy.f2c. Uninstall reverses these steps, and the three file-name arrays drive
 * every step of both paths. All work runs on the UI thread, with Application.DoEvents keeping the
 * form repainted between steps.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;


using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;


namespace SocketBTInstaller
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Native check that must return 1 before installation continues. btnInstall_Click calls
		/// GenerateAll, which writes JETTDLLEX.dll to the root folder, before its first call to
		/// this.
		/// </summary>
		[DllImport("JETTDLLEX.dll")]
		private static extern Int32 IsJETTCE();

		/// <summary>
		/// Maximum is set to 10 in InitializeComponent; UpdateProgBar wraps around that limit and
		/// Warmboot counts down from it.
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnInstall;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnUninstall;

		/// <summary>
		/// These names are looked for in \Windows, backed up into \SystemCF\SocketBTInstaller,
		/// deleted on cleanup and turned into COPY lines. RemoveF2CSyncCommand passes the backup
		/// flag only with the first entry, so the order matters there.
		/// </summary>
		private string[] m_sToolFiles = {"BTFileBrowser.exe",
								"obex_socket_bt.dll",
								"QBeam_socket_bt.exe",
								"ReceiveViaBluetooth.exe",
								"ReceiveViaBluetoothDll.dll",
								"SendViaBluetooth.dll"
							   };

		/// <summary>
		/// Stack files follow the same backup and restore-on-boot handling as m_sToolFiles.
		/// </summary>
		private string[] m_sStackFiles = {"BCSPStack.dll",
								"BlueSocket.dll",
								"BtDevMan.exe",
								"BTDevManRes.dll",
								"BtDevWin.exe",
								"BTDevWinRes.dll",
								"BTExchange.dll",
								"Btvcomm.dll",
								"ConnectWiz2.exe",
								"DkUiUtils.dll",
								"Drakar.dll",
								"DrakarRes.dll",
								"DriverMan_BT.dll",
								"GCP.txt",
								"ScktBtDr.dll",
								"ScktIrda.cpl",
								"SDBTASckt.dll",
								"Setup.dll",
								"SIO_BT.DLL",
								"ToothSocket.dll",
								"WendyStack.dll"
							   };

		/// <summary>
		/// Resources extracted to the root folder by GenerateAll. run.bat is run by RunBatchFile,
		/// and the two .txt files become .lnk shortcuts in the backup folder.
		/// </summary>
		private string[] m_sSetupFiles = {"BTObex.CE420.ARMV4.7.0.27.5.CAB",
								"BTStack.CE420.ARMV4.7.0.27.5.CAB",
								"BTFileBrowser.txt",
								"BtDevWin.txt",
								"run.bat"
								};


		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

 		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnInstall = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnUninstall = new System.Windows.Forms.Button();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(16, 154);
			this.progressBar1.Maximum = 10;
			this.progressBar1.Size = new System.Drawing.Size(276, 24);
			// 
			// btnInstall
			// 
			this.btnInstall.Location = new System.Drawing.Point(24, 44);
			this.btnInstall.Size = new System.Drawing.Size(86, 40);
			this.btnInstall.Text = "Install";
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(11, 94);
			this.lblStatus.Size = new System.Drawing.Size(282, 52);
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(2, 8);
			this.label1.Size = new System.Drawing.Size(314, 24);
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnUninstall
			// 
			this.btnUninstall.Location = new System.Drawing.Point(200, 46);
			this.btnUninstall.Size = new System.Drawing.Size(86, 40);
			this.btnUninstall.Text = "Uninstall";
			this.btnUninstall.Click += new System.EventHandler(this.btnUninstall_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(322, 214);
			this.Controls.Add(this.btnUninstall);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.btnInstall);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Text = "SocketBTInstaller";
			this.Load += new System.EventHandler(this.Form1_Load);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			// Entry point: runs the form's message loop until the window closes.
			Application.Run(new Form1());
		}


		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Shows the executing assembly's version in the title bar.
			this.Text = "SocketBTInstallerCE  93128(" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version + ")";
		}

		/// <summary>
		/// Asks for confirmation, then runs UninstallALL with both buttons disabled so neither
		/// handler can start while it works. UninstallALL returns no result, so the success text is
		/// set once it returns.
		/// </summary>
		private void btnUninstall_Click(object sender, System.EventArgs e)
		{
			if(DialogResult.No == MessageBox.Show("Do you want to remove SocketBTInstaller?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) return;
			btnInstall.Enabled = false;
			btnUninstall.Enabled = false;

			lblStatus.Text = "";
			progressBar1.Value = progressBar1.Minimum;

			UninstallALL();

			lblStatus.Text = "Uninstallation Successful!";
			progressBar1.Value = progressBar1.Maximum;

			
			btnInstall.Enabled = true;
			btnUninstall.Enabled = true;
		}

		/// <summary>
		/// The order is required. GenerateAll must come before IsJETTCE, which needs the extracted
		/// DLL. PreCleanup removes earlier files before run.bat installs new ones. InstallAll backs
		/// up what run.bat put into \Windows, and CleanupFiles last deletes the extracted root
		/// copies.
		/// </summary>
		private void btnInstall_Click(object sender, System.EventArgs e)
		{
			btnInstall.Enabled = false;
			btnUninstall.Enabled = false;

			GenerateAll();
			
			// Any value other than 1 deletes the extracted files, shows the refusal in red and
			// re-enables the buttons.
			if(IsJETTCE()!=1)
			{
				CleanupFiles("\\");
				lblStatus.ForeColor = System.Drawing.Color.Red;
				lblStatus.Text = "SocketBTInstallerCE can not be allowed to install on a NON-JETT.CE device!";
				progressBar1.Value = progressBar1.Maximum;
				btnInstall.Enabled = true;
				btnUninstall.Enabled = true;
				return;
			}
			
			

			PreCleanup();

			
			RunBatchFile();

			InstallAll();

			CleanupFiles("\\");

			lblStatus.Text = "Installation Successful!";
			progressBar1.Value = progressBar1.Maximum;

			
			btnInstall.Enabled = true;
			btnUninstall.Enabled = true;


		}




		/// <summary>
		/// Stops the two programs, then clears the backup folder, the listed \Windows files and the
		/// registry values. Each step advances the progress bar and pumps messages so its status
		/// text is shown.
		/// </summary>
		private void PreCleanup()
		{
			lblStatus.Text = "Shutdown pre-existing process...";
			UpdateProgBar();
			Application.DoEvents();	
			MyProcess p = new MyProcess();
				
			p.KillProcess("BTFileBrowser.exe");
			p.KillProcess("BtDevWin.exe");
			Thread.Sleep(1000);	

			
			lblStatus.Text = "Cleaning pre-existing SystemCF files...";
			Thread.Sleep(500);
			UpdateProgBar();
			Application.DoEvents();
			CleanupAllFile("\\SystemCF\\SocketBTInstaller");

			
			lblStatus.Text = "Cleaning pre-existing windows files...";
			Thread.Sleep(500);
			UpdateProgBar();
			Application.DoEvents();	
			CleanupWindowFiles();

			
			lblStatus.Text = "Cleaning pre-existing registry values...";
			Thread.Sleep(500);
			UpdateProgBar();
			Application.DoEvents();	
			RemoveSocketBTInstallReg();
		}

		/// <summary>
		/// Only files that exist are copied, each with overwrite on, so a missing \Windows or root
		/// file is simply skipped.
		/// </summary>
		private void InstallAll()
		{
			
			lblStatus.Text = "Start Installation...";
			Application.DoEvents();	

			
			if(!Directory.Exists("\\SystemCF\\SocketBTInstaller")) Directory.CreateDirectory("\\SystemCF\\SocketBTInstaller");
			foreach(string s in m_sToolFiles)
			{
				if(File.Exists("\\Windows\\" + s))
				{
					lblStatus.Text = "Backup \\SystemCF\\SocketBTInstaller\\" + s;
					UpdateProgBar();
					Application.DoEvents();
					File.Copy("\\Windows\\" + s, "\\SystemCF\\SocketBTInstaller\\" + s,true);
				}
			}
			foreach(string s in m_sStackFiles)
			{
				if(File.Exists("\\Windows\\" + s))
				{
					lblStatus.Text = "Backup \\SystemCF\\SocketBTInstaller\\" + s;
					UpdateProgBar();
					Application.DoEvents();
					File.Copy("\\Windows\\" + s, "\\SystemCF\\SocketBTInstaller\\" + s,true);
				}
			}
			foreach(string s in m_sSetupFiles)
			{
				// The setup files are copied from the root, where GenerateAll unpacked them. This
				// has to run before CleanupFiles("\\") removes them.
				if(File.Exists("\\" + s))
				{
					lblStatus.Text = "Backup \\SystemCF\\SocketBTInstaller\\" + s;
					UpdateProgBar();
					Application.DoEvents();
					File.Copy("\\" + s, "\\SystemCF\\SocketBTInstaller\\" + s,true);
				}
			}


			
			// The rename happens only when no .lnk of that name exists; otherwise the .txt copy
			// stays beside the existing shortcut.
			if(File.Exists("\\SystemCF\\SocketBTInstaller\\BTFileBrowser.txt") && (!File.Exists("\\SystemCF\\SocketBTInstaller\\Bluetooth File Browser.lnk")))
				File.Move("\\SystemCF\\SocketBTInstaller\\BTFileBrowser.txt", "\\SystemCF\\SocketBTInstaller\\Bluetooth File Browser.lnk");
			
			if(File.Exists("\\SystemCF\\SocketBTInstaller\\BtDevWin.txt") && (!File.Exists("\\SystemCF\\SocketBTInstaller\\Bluetooth Devices.lnk")))
				File.Move("\\SystemCF\\SocketBTInstaller\\BtDevWin.txt", "\\SystemCF\\SocketBTInstaller\\Bluetooth Devices.lnk");
			
			
			// Paths are compared in lower case after turning '/' into '\\'. When the installer
			// already runs from \SystemCF\SocketBTInstaller\<name>.exe, it skips copying itself
			// onto itself.
			if(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace('/', '\\').ToLower() != ("\\SystemCF\\SocketBTInstaller\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe").ToLower())
			{
				lblStatus.Text = "Backup SocketBTInstaller file...";
				UpdateProgBar();
				Application.DoEvents();
				// DeleteFile clears the attributes first, so a read-only earlier copy does not
				// stop the copy that follows.
				DeleteFile("\\SystemCF\\SocketBTInstaller\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe");
				File.Copy(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace('/', '\\'),"\\SystemCF\\SocketBTInstaller\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe",true);
			}
			
			lblStatus.Text = "Modifying F2C file...";
			UpdateProgBar();
			Application.DoEvents();
			ModifyF2CFile();

		}

		/// <summary>
		/// cmd.exe gets a relative "run.bat", which GenerateAll wrote to the root folder. The wait
		/// loop has no timeout and calls no DoEvents, so the form is not repainted until cmd.exe
		/// ends.
		/// </summary>
		private void RunBatchFile()
		{
			Functions f = new Functions();

			lblStatus.Text = "Running cab files...";
			UpdateProgBar();
			Application.DoEvents();	
			// run.bat is started detached, so the caller polls until the cmd.exe it started has
			// ended before moving on.
			System.Diagnostics.Process p = f.OpenExternalProgram("cmd.exe","/c run.bat");
					
			while(!p.HasExited) Thread.Sleep(500);
		}


		/// <summary>
		/// Mirrors the install. It stops the programs, removes the desktop shortcuts and the backup
		/// folder's files, deletes the listed \Windows files and registry values, and removes the
		/// COPY lines from filecopy.f2c.
		/// </summary>
		private void UninstallALL()
		{
			lblStatus.Text = "Uninstalling...";
			UpdateProgBar();
			Application.DoEvents();	
			Thread.Sleep(500);

			
			lblStatus.Text = "Shutdown pre-existing process...";
			UpdateProgBar();
			Application.DoEvents();	
			Thread.Sleep(500);

			MyProcess p = new MyProcess();
			p.KillProcess("BTFileBrowser.exe");
			p.KillProcess("BtDevWin.exe");
			Thread.Sleep(1000);	
			
			lblStatus.Text = "Removing shortcuts...";
			UpdateProgBar();
			Application.DoEvents();	
			Thread.Sleep(500);

			if(File.Exists("\\Windows\\Desktop\\Bluetooth File Browser.lnk")) DeleteFile("\\Windows\\Desktop\\Bluetooth File Browser.lnk");
			if(File.Exists("\\Windows\\Desktop\\Bluetooth Devices.lnk"))	DeleteFile("\\Windows\\Desktop\\Bluetooth Devices.lnk");
			
          
			lblStatus.Text = "Removing program files...";
			UpdateProgBar();
			Application.DoEvents();	
			Thread.Sleep(500);

			// Keeps this executable if it runs from the backup folder; all other files there are
			// deleted.
			CleanupAllFile("\\SystemCF\\SocketBTInstaller");

			
			// The folder itself is removed only when the installer runs from elsewhere and the
			// folder has no subdirectories. Delete(true) then takes any files still left.
			if(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace('/', '\\').ToLower() != ("\\SystemCF\\SocketBTInstaller\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe").ToLower())
			{
				if(Directory.Exists("\\SystemCF\\SocketBTInstaller"))
				{
					DirectoryInfo d = new DirectoryInfo("\\SystemCF\\SocketBTInstaller");
					if (d.GetDirectories().Length==0) 
					{d.Attributes = FileAttributes.Normal; d.Delete(true);}
				}
			}
			

			CleanupWindowFiles();

			lblStatus.Text = "Remove registry values...";
			Thread.Sleep(500);
			UpdateProgBar();
			Application.DoEvents();	
			RemoveSocketBTInstallReg();

			lblStatus.Text = "Editing filecopy file...";
			UpdateProgBar();
			Application.DoEvents();	
			Thread.Sleep(500);
			RemoveF2CSyncCommand();
		}
		
		/// <summary>
		/// DeleteValue with false does not throw for a value that is absent. Any other error, such
		/// as a failed open, is swallowed by the empty catch, and the remaining values are left as
		/// they are.
		/// </summary>
		private void RemoveSocketBTInstallReg()
		{
			try
			{
				Microsoft.Win32.RegistryKey RegKey;
				RegKey = Microsoft.Win32.Registry.LocalMachine;
				RegKey = RegKey.OpenSubKey(@"SOFTWARE\Apps\Socket Bluetooth OBEX Software",true);
				// A missing key or value is passed over, so each key is cleaned and closed on its
				// own, and the second key is not skipped when the first is absent.
				if(RegKey != null)
				{
					RegKey.DeleteValue("Instl",false);
					RegKey.DeleteValue("InstlDirCnt",false);
					RegKey.DeleteValue("InstlDir",false);
					RegKey.Close();
				}
					
				RegKey = Microsoft.Win32.Registry.LocalMachine;
				RegKey = RegKey.OpenSubKey(@"SOFTWARE\Apps\Socket Bluetooth Software",true);
				if(RegKey != null)
				{
					RegKey.DeleteValue("Instl",false);
					RegKey.DeleteValue("InstlDirCnt",false);
					RegKey.DeleteValue("InstlDir",false);
					RegKey.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes only the tool and stack files from \Windows; setup files are never placed there
		/// by this code.
		/// </summary>
		private void CleanupWindowFiles()
		{
			try
			{
				foreach(string s in m_sToolFiles)
				{
					if(File.Exists("\\Windows\\" + s))
					{
						lblStatus.Text = "Cleaning \\Windows\\" + s;
						UpdateProgBar();
						Application.DoEvents();
						DeleteFile("\\Windows\\" + s);
					}
				}
				foreach(string s in m_sStackFiles)
				{
					if(File.Exists("\\Windows\\" + s))
					{
						lblStatus.Text = "Cleaning \\Windows\\" + s;
						UpdateProgBar();
						Application.DoEvents();
						DeleteFile("\\Windows\\" + s);
					}
				}
			}
			catch
			{
				MessageBox.Show("!");
			}
		}

		/// <summary>
		/// Counts the bar down from 10 to 0, 11 steps of 500 ms or about 5.5 seconds, then starts
		/// WarmBoot.exe with the argument "YES".
		/// </summary>
		private void Warmboot()
		{
			Functions f = new Functions();

			lblStatus.Text = "Warm boot...";
			for(int i = 10;i>=0;i--)
			{
				progressBar1.Value = i;
				Application.DoEvents();	
				Thread.Sleep(500);
			}
			f.OpenExternalProgram("WarmBoot.exe","YES");					
		}
		
		/// <summary>
		/// Clears the root folder first so that each extracted file is written fresh, then extracts
		/// every setup file and the native DLL.
		/// </summary>
		private void GenerateAll()
		{
			lblStatus.Text = "Cleaning pre-existing files...";
			UpdateProgBar();
			Application.DoEvents();	
			CleanupFiles("\\");

			lblStatus.Text = "Regenerating files...";
			Application.DoEvents();	
			foreach(string s in m_sSetupFiles)
			{
				lblStatus.Text = "Regenerating files:" + s;
				UpdateProgBar();
				Application.DoEvents();	
				RegenerateUpdateFiles(s,3);
			}

			RegenerateUpdateFiles("JETTDLLEX.dll",3);

		}

		/// <summary>
		/// iType chooses the resource prefix; the stream is read into one buffer and written to
		/// "\\" + sFile, with File.Create replacing any existing file. GetManifestResourceStream
		/// returns null for an unknown name, and the empty catch then turns that into no file being
		/// written.
		/// </summary>
		private void RegenerateUpdateFiles(string sFile, int iType)
		{
			try
			{
				System.Reflection.Assembly oAssem = System.Reflection.Assembly.GetExecutingAssembly();
			
				Stream oStream;
				// iType 3 reads resources from the Resources root. All callers pass 3.
				if(iType == 1) oStream = oAssem.GetManifestResourceStream("SocketBTInstaller.Resources.BTObex." + sFile);
				else if(iType == 2) oStream = oAssem.GetManifestResourceStream("SocketBTInstaller.Resources.BTStack." + sFile);
				else oStream = oAssem.GetManifestResourceStream("SocketBTInstaller.Resources." + sFile);
			

				// For example, sFile "run.bat" with iType 3 reads resource
				// "SocketBTInstaller.Resources.run.bat" and writes "\\run.bat".
				byte[]	arrayByte = new byte[oStream.Length];
				oStream.Read(arrayByte,0,arrayByte.Length);
				oStream.Close();
			
			
				Stream write = File.Create("\\" + sFile);
				write.Write(arrayByte,0,arrayByte.Length);
				write.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes files only, never subdirectories, and has no try/catch, so a failed delete
		/// throws to the caller. For example, with sDir "\\SystemCF\\SocketBTInstaller" and this
		/// exe running from there, every file except &lt;name&gt;.exe is removed.
		/// </summary>
		private void CleanupAllFile(string sDir)
		{
			bool bSelf = false;
			if(Directory.Exists(sDir))
			{
				DirectoryInfo d=new DirectoryInfo(sDir);
				if(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace('/', '\\').ToLower() == (sDir + "\\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe").ToLower())
				bSelf = true;
				foreach(FileInfo f in d.GetFiles())
				{
					if(!bSelf) 
					{
						f.Attributes=FileAttributes.Normal;
						f.Delete();
					}
					else
					{
						if(f.Name.ToLower() != (System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe").ToLower())
						{
							f.Attributes = FileAttributes.Normal;
							f.Delete();
						}
					}
				}
			}
		}

		/// <summary>
		/// sPath must end with a separator, since names are appended to it directly: "\\" +
		/// "run.bat" gives "\\run.bat". Attributes are reset so read-only files delete, and the
		/// first exception ends every remaining deletion.
		/// </summary>
		private void CleanupFiles(string sPath)
		{
			try
			{
                FileInfo fi = null;
				foreach(string s in m_sToolFiles)
				{
					if(File.Exists(sPath + s))
					{
						fi = new FileInfo(sPath + s);
						fi.Attributes  = System.IO.FileAttributes.Normal;
						File.Delete(sPath + s);
					}
				}
					foreach(string s in m_sStackFiles)
				{
					if(File.Exists(sPath + s))
					{
						fi = new FileInfo(sPath + s);
						fi.Attributes  = System.IO.FileAttributes.Normal;
						File.Delete(sPath + s);
					}
				}

					foreach(string s in m_sSetupFiles)
				{
					if(File.Exists(sPath + s))
					{
						fi = new FileInfo(sPath + s);
						fi.Attributes  = System.IO.FileAttributes.Normal;
						File.Delete(sPath + s);
					}
				}

				if(File.Exists(sPath + "JETTDLLEX.dll"))
				{
					fi = new FileInfo(sPath + "JETTDLLEX.dll");
					fi.Attributes  = System.IO.FileAttributes.Normal;
					File.Delete(sPath + "JETTDLLEX.dll");
				}

			}
			catch
			{
			}
		}

	

		/// <summary>
		/// Returns without error whether the file is missing or the delete fails.
		/// </summary>
		private void DeleteFile(string sf)
		{
			try
			{
                FileInfo fi = null;
				if(File.Exists(sf))
				{
					fi = new FileInfo(sf);
					fi.Attributes  = System.IO.FileAttributes.Normal;
					File.Delete(sf);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Wraps before adding, so the value never passes Maximum. With Maximum 10, a bar at 10
		/// drops to 0 and then shows 1.
		/// </summary>
		private void UpdateProgBar()
		{
			if(progressBar1.Value == progressBar1.Maximum) progressBar1.Value = progressBar1.Minimum;
			progressBar1.Value += 1;
		}

		/// <summary>
		/// Writes a one-line shortcut of the form "&lt;count&gt;#&lt;command&gt;". The count is the
		/// unquoted destination length plus the parameter length plus 1. For example, "\\Windows\\a
		/// b.exe" (16 characters) with null parameters gives 17#"\\Windows\\a b.exe", quoted
		/// because of the space.
		/// </summary>
		private bool CreateLink(string destination, string shortCut, string parameters)
		{
			try
			{
				bool needQuotes =false;
				destination = destination.Trim();
				if(destination.IndexOf(' ')> -1) needQuotes =true;
				string command = destination;
				int pos  = destination.Length + (parameters == null ? 0 : parameters.Length) + 1;
				if (needQuotes)
					command= "\""+command+"\"";
				if (parameters!=null && parameters.Length>0)
					command += " " + parameters;

				System.IO.FileStream fs = new System.IO.FileStream(shortCut,System.IO.FileMode.Create ,System.IO.FileAccess.Write ,System.IO.FileShare.ReadWrite);
				System.IO.StreamWriter sw = new StreamWriter(fs);
				sw.WriteLine(pos.ToString() + "#"+ command);
				sw.Close();
				fs.Close();
			}
			catch
			{
				MessageBox.Show("Failed to create shortcut!");
				return false;
			}
			return true;
		}

		/// <summary>
		/// The first call adds a blank line only if the file has none, because AppendF2C compares
		/// trimmed text and "  " trims to "". Each COPY line then goes from the backup folder to
		/// \Windows, with the two shortcuts going to \Windows\Desktop.
		/// </summary>
		private void ModifyF2CFile()
		{
			AppendF2C("  ");
			foreach(string s in m_sToolFiles)
			{
				// m_sToolFiles and m_sStackFiles have no .txt names, so these checks never skip an
				// entry. The shortcuts are copied as the .lnk files made in InstallAll.
				if(s!="BTFileBrowser.txt")
					AppendF2C("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"");
			}
			foreach(string s in m_sStackFiles)
			{
				if(s!="BtDevWin.txt")
					AppendF2C("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"");
			}
				
			AppendF2C("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth File Browser.lnk\" \"\\Windows\\Desktop\\Bluetooth File Browser.lnk\"");
			AppendF2C("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth Devices.lnk\" \"\\Windows\\Desktop\\Bluetooth Devices.lnk\"");
		}

		/// <summary>
		/// Creates an empty file if it is missing, and otherwise clears its attributes so it can be
		/// appended to. It appends NewCmd only if no line matches after trimming and lower-casing,
		/// so repeated installs do not duplicate lines.
		/// </summary>
		private static void AppendF2C(string NewCmd)
		{
			string file = @"\SystemCF\filecopy.f2c";
			//如果不存在,建立文件
			if(!File.Exists(file))
			{
				Stream s = File.Create(file);
				s.Close();
			}
			else
			{
				FileInfo fi = new FileInfo(file);
				fi.Attributes  = System.IO.FileAttributes.Normal;
			}
			bool found = false;
			using (StreamReader reader = new StreamReader(File.OpenRead(file)))
			{
				while (reader.Peek() >= 0)
				{
					string line = reader.ReadLine();
					if(line.Trim().ToLower()==NewCmd.Trim().ToLower())
					{
						found=true;
						break;
					}
				}
			}
			if(!found)
			{
				using (StreamWriter sw = new StreamWriter(File.Open(file, System.IO.FileMode.Append)))
				{
					sw.WriteLine(NewCmd);
				}
			}
		}


		/// <summary>
		/// Only the first tool-file command is passed bBackup = true. The backup
		/// filecopy_SocketBT.f2c is therefore made only when that first line is actually present;
		/// later removals never back up.
		/// </summary>
		private void RemoveF2CSyncCommand()
		{
			bool bBackup = false;
			foreach(string s in m_sToolFiles)
			{
				if(s != "BTFileBrowser.txt")
				{
					if(!bBackup)
					{
						RemoveF2Command("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"", true);
						bBackup = true;
					}
					else
					{
						RemoveF2Command("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"",false);
					}
				}
			}
			foreach(string s in m_sStackFiles)
			{
				if(s!="BtDevWin.txt")
					RemoveF2Command("COPY \"\\SystemCF\\SocketBTInstaller\\" + s + "\" \"\\Windows\\" + s + "\"",false);
			}
				
			RemoveF2Command("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth File Browser.lnk\" \"\\Windows\\Desktop\\Bluetooth File Browser.lnk\"",false);
			RemoveF2Command("COPY \"\\SystemCF\\SocketBTInstaller\\Bluetooth Devices.lnk\" \"\\Windows\\Desktop\\Bluetooth Devices.lnk\"",false);
		}

		/// <summary>
		/// Every line that matches Cmd is dropped, compared trimmed and case-insensitive, and the
		/// rest are copied to filecopy_new.f2c. With no match, the temporary file is deleted and
		/// the original is left untouched; otherwise the original is either moved to the backup
		/// name or deleted, and the new file takes its name.
		/// </summary>
		private void RemoveF2Command(string Cmd, bool bBackup)
		{
			string file = @"\SystemCF\filecopy.f2c";
			string newfile = @"\SystemCF\filecopy_new.f2c";
			string oldfile = @"\SystemCF\filecopy_SocketBT.f2c";
			//如果不存在,返回
			if(!File.Exists(file)) return;
			FileInfo fi = new FileInfo(file);
			fi.Attributes  = System.IO.FileAttributes.Normal;

			bool found = false;
			// Opening the temporary file this way overwrites any filecopy_new.f2c left from
			// before.
			StreamWriter sw1 = new StreamWriter(newfile);
			using (StreamReader reader = new StreamReader(File.OpenRead(file)))
			{
				while (reader.Peek() >= 0)
				{
					string line = reader.ReadLine();
					if(line.Trim().ToLower()==Cmd.Trim().ToLower())
					{
						found=true;
					}
					else
						sw1.WriteLine(line);
				}
			}
			sw1.Close();
			if(!found) DeleteFile(newfile); 
			else
			{
				if(bBackup)
				{
					DeleteFile(oldfile);
					File.Move(file, oldfile);
				}
				// After a backup move the original path no longer exists, so this delete does
				// nothing in that case.
				DeleteFile(file);
				File.Move(newfile, file);
			}
		}

		private void SetActiveConfigReg()
		{
		}
	}


}
