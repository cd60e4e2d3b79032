/*
 * Shows a small window that, one second after opening, starts a thread to install a MySQL server
 * as a Windows service named "MySql". If a service with that name already exists, the thread only
 * reports it. Otherwise it unpacks MySQLServer.zip from the working directory into a new folder
 * under Program Files, registers and starts the service with mysqld-nt.exe, waits, and sets the
 * root account's password over a local connection. The thread changes controls only through
 * UpdateControls. Progress goes to 25, 50, 60, 75 and then 100 as the steps finish, and any
 * exception stops the install with its message shown in the label.
 */
namespace MySqlInstaller
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.ServiceProcess;
    using System.Diagnostics;

    using ICSharpCode.SharpZipLib.Zip;

    using MySql.Data.MySqlClient;

    public class frmMain : System.Windows.Forms.Form
    {
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.ProgressBar pbInstall;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbl3;
		private System.Windows.Forms.Timer tmrStart;

		public frmMain()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		///<summary>
		///Required method for Designer support - do not modify
		///the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.butCancel = new System.Windows.Forms.Button();
			this.pbInstall = new System.Windows.Forms.ProgressBar();
			this.lbl3 = new System.Windows.Forms.Label();
			this.tmrStart = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(208, 58);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(80, 24);
			this.butCancel.TabIndex = 2;
			this.butCancel.Text = "Cancel";
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// pbInstall
			// 
			this.pbInstall.Location = new System.Drawing.Point(8, 32);
			this.pbInstall.Name = "pbInstall";
			this.pbInstall.Size = new System.Drawing.Size(282, 16);
			this.pbInstall.TabIndex = 5;
			// 
			// lbl3
			// 
			this.lbl3.BackColor = System.Drawing.SystemColors.Control;
			this.lbl3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lbl3.Location = new System.Drawing.Point(8, 8);
			this.lbl3.Name = "lbl3";
			this.lbl3.Size = new System.Drawing.Size(279, 16);
			this.lbl3.TabIndex = 4;
			// 
			// tmrStart
			// 
			this.tmrStart.Enabled = true;
			this.tmrStart.Interval = 1000;
			this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(298, 90);
			this.ControlBox = false;
			this.Controls.Add(this.pbInstall);
			this.Controls.Add(this.lbl3);
			this.Controls.Add(this.butCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DBGallery: MySql Install";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			lbl3.Text = "Installing MySql server...";
		}

		const string cIniFileName = "my-medium.ini";

		// The install thread changes the controls on the form's own thread, without waiting; once
		// the form is closed there are none to change, and the install goes on.
		private void UpdateControls(MethodInvoker change)
		{
			if(IsHandleCreated) BeginInvoke(change);
		}

		private void InstallMySql()
		{
			string mysqlServiceName = "MySql";

			ServiceController sc = null;
			// Names are compared trimmed and case-insensitively, so a service named "mysql " also
			// counts as already installed.
			foreach(ServiceController c in ServiceController.GetServices())
				if(c.ServiceName.Trim().ToLower() == mysqlServiceName.ToLower().Trim())
				{
					sc = c;
					break;
				}

			if(sc != null)
			{
				UpdateControls(delegate {
				lbl3.Text = "MySql already installed.";
				pbInstall.Value = 100;
				butCancel.Text = "Close";			
				});
				return;
			}

			// Made absolute: under Mono Program Files is empty, and mysqld-nt.exe runs from its bin folder.
			string targetFolder = Path.GetFullPath(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MySql"), "MySqlServer"));
			// Picks the first folder name not yet on disk: i = -1 tries MySqlServer itself, then
			// MySqlServer.000, .001 and so on up to .998. For example, if MySqlServer and
			// MySqlServer.000 exist, MySqlServer.001 is used. If every candidate exists,
			// targetFolder keeps the base name, which exists, so the check below throws.
			for(int i = -1; i < 999; i++)
			{
				string t = targetFolder + (i >= 0 ? "." + i.ToString().PadLeft(3,'0') : "");
				if(!Directory.Exists(t))
				{
					targetFolder = t;
					break;
				}
			}
			if(Directory.Exists(targetFolder)) throw new Exception("Directory already exist: " + targetFolder);

			using(FileStream fs = new FileStream("MySQLServer.zip", FileMode.Open, FileAccess.Read))
			{
				ZipFile zf = new ZipFile(fs);
				// The trailing separator stops the prefix test below from accepting a sibling path
				// such as MySqlServer.001 when the target is MySqlServer.
				string targetRoot = Path.GetFullPath(targetFolder);
				if(!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
					targetRoot += Path.DirectorySeparatorChar;
				// read all entries			
				byte[] buffer = new byte[4096];
				foreach (ZipEntry zipEntry in zf)
				{
					if (zipEntry.IsFile)
					{
						// Get an input stream for the entry.
						using (Stream zipStream = zf.GetInputStream(zipEntry))
						{							
							// Both slash kinds become the platform separator before GetFullPath
							// collapses any ".." segments, so an entry that climbs out of the
							// target folder is caught by the prefix check.
							string fName = Path.GetFullPath(Path.Combine(targetFolder, zipEntry.Name.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar)));
							if(!fName.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
								throw new Exception("Archive entry is outside the target folder: " + zipEntry.Name);
							if(!Directory.Exists(Path.GetDirectoryName(fName)))
								Directory.CreateDirectory(Path.GetDirectoryName(fName));

							// CreateNew throws if the file already exists, for example when two
							// entries in the archive resolve to the same path.
							using(FileStream fsz = new FileStream(fName, FileMode.CreateNew, FileAccess.Write))
							{
								int rSize;
								while ((rSize = zipStream.Read(buffer, 0, buffer.Length)) > 0)
									fsz.Write(buffer, 0, rSize);
							}
						}
					}
				}
			}
			UpdateControls(delegate { pbInstall.Value = 25; lbl3.Text = "Configuring MySql server..."; });
			int port = 3306;
			using(Process p = new Process())
			{
				p.StartInfo.FileName = Path.Combine(Path.Combine(targetFolder, "bin"), "mysqld-nt.exe");
				p.StartInfo.WorkingDirectory = Path.GetDirectoryName(p.StartInfo.FileName);
				// Registers the service under the same name searched for above and points it at
				// the ini file in the target folder's root. A non-zero exit code aborts the
				// install.
				p.StartInfo.Arguments = "--install " + mysqlServiceName + " --defaults-file=\"" + Path.Combine(targetFolder, cIniFileName) + "\"";
				p.StartInfo.UseShellExecute = true;
				p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				if(!p.Start()) throw new Exception("Can't service install.");
				p.WaitForExit();
				if(p.ExitCode != 0)
					throw new Exception("Service installed with errors.");
			}
			
			UpdateControls(delegate { pbInstall.Value += 25; });
			
			// WaitForStatus has no timeout here, so the thread blocks until the service reports
			// Running. It then sleeps ten seconds before connecting.
			sc = new ServiceController(mysqlServiceName);
			sc.Start();
			sc.WaitForStatus(ServiceControllerStatus.Running);
			UpdateControls(delegate { pbInstall.Value += 10; });
			System.Threading.Thread.Sleep(10000);
			
			string password =  "<root-password>";

			UpdateControls(delegate { pbInstall.Value += 15; });
				
			Console.WriteLine("Data Source=localhost;database=mysql;" + (port > 0 ? "port=" + port + ";" : "") + "user id=root;password=;");
			// Connects as root with an empty password on port 3306. The password update and FLUSH
			// PRIVILEGES, which makes the edited grant table take effect, are committed together.
			using (MySqlConnection myConnect = new MySqlConnection("Data Source=localhost;database=mysql;" + (port > 0 ? "port=" + port + ";" : "") + "user id=root;password=;"))
			{
				myConnect.Open();
				using (MySqlTransaction trans = myConnect.BeginTransaction())
				{
					using (MySqlCommand myCom = new MySqlCommand("UPDATE user SET Password=PASSWORD(?s) WHERE User='root'", myConnect, trans))
					{
						myCom.Parameters.Add(new MySqlParameter("?s", password));
						myCom.ExecuteNonQuery();
					}
					using (MySqlCommand com2 = new MySqlCommand("FLUSH PRIVILEGES", myConnect, trans))
					{
						com2.ExecuteNonQuery();
					}
					trans.Commit();
				}
				myConnect.Close();
			}

			UpdateControls(delegate {
			pbInstall.Value += 25;
			lbl3.Text = "MySql installed successfully.";
			butCancel.Text = "Close";			
			});
		}

		private void butCancel_Click(object sender, System.EventArgs e)
		{
			// Closing the form does not stop the install thread. It is a foreground thread, so the
			// process lives until the thread ends.
			Application.Exit();
		}

		private void tmrStart_Tick(object sender, System.EventArgs e)
		{
			// The timer is disabled first so that its tick starts exactly one install thread. A
			// failure is shown in the form.
			tmrStart.Enabled = false;
			// Any exception from InstallMySql is caught here. Without this catch it would end the
			// process instead of being reported.
			System.Threading.Thread th = new System.Threading.Thread(delegate()
			{
				try { InstallMySql(); }
				catch(Exception ex) { UpdateControls(delegate { lbl3.Text = "MySql install failed: " + ex.Message; butCancel.Text = "Close"; }); }
			});
			th.Name = "Install Thread";
			th.Start();
		}


    }
}
