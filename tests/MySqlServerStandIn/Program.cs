// Test data: stands in for bin/mysqld-nt.exe of the MySQL distribution in the test's MySQLServer.zip.
// "--install NAME --defaults-file=FILE" prepares a MariaDB data folder (the datadir of FILE, beside it)
// with the older mysql.user table of the servers that shipped mysqld-nt.exe, then registers service
// NAME with the service stand-in: a file in SERVICE_STANDIN_DIR holding the command line that runs
// Debian's mariadbd with the defaults file.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

class Program
{
    const string ToOldUserTable = @"
CREATE TABLE mysql.user_tab AS SELECT * FROM mysql.user;
SELECT CONCAT('ALTER TABLE mysql.user_tab ',
  'MODIFY Host char(60) NOT NULL DEFAULT '''', MODIFY User char(80) NOT NULL DEFAULT '''', ',
  'MODIFY Password char(41) NOT NULL DEFAULT '''', ',
  'MODIFY ssl_type ENUM('''',''ANY'',''X509'',''SPECIFIED'') NOT NULL DEFAULT '''', ',
  'MODIFY plugin char(64) NOT NULL DEFAULT '''', MODIFY default_role char(80) NOT NULL DEFAULT '''', ',
  GROUP_CONCAT(CONCAT('MODIFY ', column_name, ' ENUM(''N'',''Y'') NOT NULL DEFAULT ''N''')),
  ', ADD PRIMARY KEY (Host, User)') INTO @alter
  FROM information_schema.columns WHERE table_schema = 'mysql' AND table_name = 'user_tab'
  AND (column_name LIKE '%\_priv' OR column_name IN ('password_expired', 'is_role'));
PREPARE alter_user FROM @alter;
EXECUTE alter_user;
DROP VIEW mysql.user;
RENAME TABLE mysql.user_tab TO mysql.user;
DROP TABLE mysql.global_priv;
";

    static int Main(string[] args)
    {
        // The arguments must come in exactly this order; anything else prints the usage line and
        // exits with 1.
        if (args.Length < 3 || args[0] != "--install" || !args[2].StartsWith("--defaults-file="))
        {
            Console.Error.WriteLine("usage: mysqld-nt --install NAME --defaults-file=FILE");
            return 1;
        }
        // The ini path is made absolute because it is written into the service command line, which
        // may run from a different working directory.
        string ini = Path.GetFullPath(args[2].Substring("--defaults-file=".Length));
        string root = Path.GetDirectoryName(ini);
        // A relative datadir is resolved against the ini's folder: "datadir=data" in
        // /tmp/m/my-medium.ini gives /tmp/m/data, which is also the result when the setting is
        // absent.
        string dataDir = Path.Combine(root, Setting(ini, "datadir") ?? "data");
        string socket = Path.Combine(root, "mysql.sock");

        Run("mariadb-install-db", "--no-defaults --datadir=\"" + dataDir + "\" --user=root --auth-root-authentication-method=normal", null);
        // This temporary server accepts no network connections, only the socket, so the port in
        // the ini plays no part until the service starts.
        using (Process server = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd", "--no-defaults --datadir=\"" + dataDir +
            "\" --user=root --skip-networking --socket=\"" + socket + "\" --log-error=\"" + Path.Combine(root, "install.err") + "\"") { UseShellExecute = false }))
        {
            string client = "--no-defaults -S \"" + socket + "\" -uroot";
            // Sends up to 60 pings half a second apart, about 30 seconds, then goes on whether or
            // not the server answered.
            for (int i = 0; i < 60 && Run("mariadb-admin", client + " ping", null) != 0; i++)
                Thread.Sleep(500);
            // The script's exit code is returned only after the server has shut down and exited,
            // so a failure leaves no server running.
            int status = Run("mariadb", client, ToOldUserTable);
            Run("mariadb-admin", client + " shutdown", null);
            server.WaitForExit();
            if (status != 0)
                return status;
        }

        string services = Environment.GetEnvironmentVariable("SERVICE_STANDIN_DIR") ?? Path.Combine(Path.GetTempPath(), "service-standin");
        Directory.CreateDirectory(services);
        // The file named after the service holds the command line that ServiceController.Start
        // runs. Unlike the temporary server, this one reads the ini, so its port and bind address
        // apply.
        File.WriteAllText(Path.Combine(services, args[1]), "/usr/sbin/mariadbd --defaults-file=\"" + ini + "\" --datadir=\"" + dataDir +
            "\" --socket=\"" + socket + "\" --user=root --log-error=\"" + Path.Combine(root, "mysqld.err") + "\"");
        return 0;
    }

    static string Setting(string ini, string name)
    {
        // Takes the first key=value line anywhere in the file whose trimmed key matches, and
        // returns null when none does. It splits only at the first '=', so values may contain '='.
        return File.ReadAllLines(ini).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2 && p[0].Trim() == name)
            .Select(p => p[1].Trim()).FirstOrDefault();
    }

    static int Run(string program, string arguments, string input)
    {
        // Output and error are redirected and read only to be discarded; input is redirected only
        // when text is given.
        ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardInput = input != null, RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process p = Process.Start(info))
        {
            if (input != null)
            {
                p.StandardInput.Write(input);
                // Closing input ends the client's script, which lets the client exit.
                p.StandardInput.Close();
            }
            p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}
