// Stand-in for the Windows service control manager, which is not here: only the members that
// MySqlInstaller calls. A service is registered as a file in one folder (SERVICE_STANDIN_DIR, else
// service-standin in the temp folder) holding its command line; Start runs that command line in the
// background, and the service is Running while that process lives (its id is kept in NAME.pid).
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    public class ServiceController
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public static string Folder
        {
            get
            {
                return Environment.GetEnvironmentVariable("SERVICE_STANDIN_DIR")
                    ?? Path.Combine(Path.GetTempPath(), "service-standin");
            }
        }

        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(Folder))
                return new ServiceController[0];
            return Directory.GetFiles(Folder).Where(f => Path.GetExtension(f) != ".pid")
                .Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }

        public ServiceControllerStatus Status
        {
            get
            {
                string pidFile = Path.Combine(Folder, ServiceName + ".pid");
                if (File.Exists(pidFile))
                {
                    try
                    {
                        if (!Process.GetProcessById(int.Parse(File.ReadAllText(pidFile))).HasExited)
                            return ServiceControllerStatus.Running;
                    }
                    catch (ArgumentException) { }
                }
                return ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            string commandFile = Path.Combine(Folder, ServiceName);
            if (!File.Exists(commandFile))
                throw new InvalidOperationException("Service " + ServiceName + " was not found.");
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException("Service " + ServiceName + " is already running.");
            string commandLine = File.ReadAllText(commandFile).Trim();
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "-c \"exec " + commandLine.Replace("\"", "\\\"") + "\"");
            info.UseShellExecute = false;
            using (Process p = Process.Start(info))
                File.WriteAllText(Path.Combine(Folder, ServiceName + ".pid"), p.Id.ToString());
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
                Thread.Sleep(250);
        }
    }
}
