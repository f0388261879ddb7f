/*
 * Either handles a command-line switch or runs the service. Main passes the first argument to
 * ServiceInstall, which installs or uninstalls through the framework's install helper after
 * checking IsServiceExists, prints usage for --help, or runs the launch in the console for /debug.
 * Any other argument, or none, falls through to ServiceBase.Run.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace GroupVPNService
{
    static class Program
    {
        public const string SERVICENAME = "GroupVPNService";

        static void Main(string[] args)
        {
            try
            {
                if (args.Length != 0 && ServiceInstall(args[0]))
                    return;

                ServiceBase.Run(new GroupVPNService());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        public static bool ServiceInstall(string arg)
        {
            try
            {
                // Lowercasing makes switches case-insensitive, so /I and /i both install.
                string command = arg.ToLower();
                string path = System.AppDomain.CurrentDomain.BaseDirectory;
                // The helper is given the executable under this fixed name in the application's
                // base directory.
                path = Path.Combine(path, "GroupVPNService.exe");

                if (command == "/i")
                {
                    if (IsServiceExists(SERVICENAME))
                    {
                        Console.WriteLine("既にインストールされています。");
                    }
                    else
                    {
                        System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { path });
                    }
                    return true;
                }
                else if (command == "/u")
                {
                    if (!IsServiceExists(SERVICENAME))
                    {
                        Console.WriteLine("サービスがインストールされていません。");
                    }
                    else
                    {
                        System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { "/u", path });
                    }
                    return true;
                }
                else if (command == "--help")
                {
                    Console.WriteLine("usage: GroupVPNService.exe /i ... install groupvpn service.\n GroupVPNService.exe /u ... uninstall groupvpn service.\n");
                    return true;
                }
                else if (command == "/debug")
                {
                    var service = new GroupVPNService();

                    // With true this blocks until the launch attempt and its logging finish, then
                    // returns without stopping the started client.
                    service.StartOpenVPN(true);
                    return true;
                }
            }
            catch (Exception e)
            {
                // A recognised switch that fails, such as /i without administrator rights, is
                // reported, and Main does not go on to run as a service.
                Console.Error.WriteLine(e.Message);
                return true;
            }
            // False tells Main the argument was not a switch, so Main goes on to run as a service.
            return false;
        }

        /// <summary>
        /// サービスが存在するか返します。
        /// </summary>
        public static bool IsServiceExists(string name)
        {
            try
            {
                // Scans every installed service for an exact, case-sensitive name match; any error
                // while listing yields false.
                ServiceController[] services = ServiceController.GetServices();
                foreach (var service in services)
                {
                    if (service.ServiceName == name)
                        return true;
                }
            }
            catch (Exception e)
            {

            }
            return false;
        }

    }
}
