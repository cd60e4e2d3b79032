/*
 * Each test gets its own scratch folder, named with a fresh GUID, which becomes the working
 * directory for the install. SERVICE_STANDIN_DIR points service registration at a services folder
 * inside it. Install shows the form and pumps messages until it finishes, and Field reads the
 * form's private controls by reflection. Dispose kills a server left running by the MySql service
 * and restores the working directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using MySql.Data.MySqlClient;
using MySqlInstaller;
using Xunit;

namespace PolyImageProNet.Tests
{
    /// <summary>
    /// Runs frmMain's install in a scratch folder holding a MySQLServer.zip made here: bin/mysqld-nt.exe
    /// (tests/MySqlServerStandIn) and my-medium.ini. Services are registered in the scratch folder.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        readonly string m_Folder = Path.Combine(TestImages.Folder, "installer-" + Guid.NewGuid().ToString("N"));
        readonly string m_Services;
        readonly string m_OldDirectory = Environment.CurrentDirectory;

        public InstallerTests()
        {
            m_Services = Path.Combine(m_Folder, "services");
            Directory.CreateDirectory(m_Folder);
            Environment.SetEnvironmentVariable("SERVICE_STANDIN_DIR", m_Services);
            Environment.CurrentDirectory = m_Folder;
        }

        public void Dispose()
        {
            // The pid file exists only once the installed MySql service has been started, and that
            // server process would otherwise outlive the test.
            string pid = Path.Combine(m_Services, "MySql.pid");
            if(File.Exists(pid))
                using(var server = System.Diagnostics.Process.GetProcessById(int.Parse(File.ReadAllText(pid))))
                {
                    server.Kill();
                    server.WaitForExit();
                }
            Environment.CurrentDirectory = m_OldDirectory;
        }

        void MakeZip(string extraEntry)
        {
            using(var zip = new ZipOutputStream(File.Create(Path.Combine(m_Folder, "MySQLServer.zip"))))
            {
                // The executable is expected in the test assembly's own folder under the name
                // mysqld-nt.exe.
                string exe = Path.Combine(Path.GetDirectoryName(typeof(InstallerTests).Assembly.Location), "mysqld-nt.exe");
                // A null extraEntry adds nothing; any other name becomes one more one-byte entry.
                // The ini's datadir=data puts the data folder beside the unpacked ini.
                var entries = new[] {
                    Tuple.Create("bin/mysqld-nt.exe", File.ReadAllBytes(exe)),
                    Tuple.Create("my-medium.ini", System.Text.Encoding.ASCII.GetBytes(
                        "[mysqld]\nport=3306\ndatadir=data\nbind-address=127.0.0.1\nold-mode=NO_NULL_COLLATION_IDS\n")),
                    Tuple.Create(extraEntry, new byte[] { 1 }) };
                foreach(var e in entries)
                    if(e.Item1 != null)
                    {
                        zip.PutNextEntry(new ZipEntry(e.Item1));
                        zip.Write(e.Item2, 0, e.Item2.Length);
                    }
            }
        }

        static string Field(frmMain form, string name)
        {
            object c = typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // A progress bar is read by its Value, so "100" means full; any other control is read
            // by its Text.
            return c is ProgressBar ? ((ProgressBar)c).Value.ToString() : ((Control)c).Text;
        }

        /// <summary>
        /// Shows the form, whose timer starts the install thread, and runs its messages until the
        /// button reads Close. The install thread may touch no control itself.
        /// </summary>
        static frmMain Install()
        {
            // Any touch of a control from a thread other than the one that created it now throws,
            // which fails the test.
            Control.CheckForIllegalCrossThreadCalls = true;
            frmMain form = new frmMain();
            form.Show();
            // Gives up after two minutes and returns the form in whatever state it reached.
            for(DateTime end = DateTime.Now.AddMinutes(2); Field(form, "butCancel") != "Close" && DateTime.Now < end; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return form;
        }

        [Fact]
        public void InstallsTheServerAndSetsRootPassword()
        {
            MakeZip(null);
            using(frmMain form = Install())
            {
                Assert.Equal("MySql installed successfully.", Field(form, "lbl3"));
                Assert.Equal("100", Field(form, "pbInstall"));
                Assert.Equal("Close", Field(form, "butCancel"));
            }
            // The install must leave root with this password on port 3306, and the empty password
            // must be refused.
            using(var c = new MySqlConnection("Data Source=localhost;port=3306;user id=root;password=<root-password>"))
            {
                c.Open();
                Assert.Equal(1, Convert.ToInt32(new MySqlCommand("SELECT 1", c).ExecuteScalar()));
            }
            var noPassword = new MySqlConnection("Data Source=localhost;port=3306;user id=root;password=");
            Assert.Throws<MySqlException>(() => noPassword.Open());
        }

        [Fact]
        public void AnInstalledServiceStopsTheInstall()
        {
            Directory.CreateDirectory(m_Services);
            // Registers a service named MYSQL beforehand; the file's content is the command line
            // Start would run.
            File.WriteAllText(Path.Combine(m_Services, "MYSQL"), "true");
            using(frmMain form = Install())
                Assert.Equal("MySql already installed.", Field(form, "lbl3"));
            // Stopping early means no MySql folder is unpacked.
            Assert.False(Directory.Exists(Path.Combine(m_Folder, "MySql")));
        }

        [Fact]
        public void AnEntryOutsideTheTargetFolderFailsTheInstall()
        {
            // The entry's path climbs out of the folder the zip is unpacked into.
            MakeZip("../escaped.txt");
            using(frmMain form = Install())
                Assert.Contains("outside the target folder", Field(form, "lbl3"));
            Assert.False(File.Exists(Path.Combine(m_Folder, "MySql", "escaped.txt")));
        }
    }
}
