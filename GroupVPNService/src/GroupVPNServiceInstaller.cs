/*
 * Registers the program as a Windows service when the install helper runs it: it runs as
 * LocalSystem, starts only manually, and uses Program.SERVICENAME, which must match the name the
 * service sets for itself.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace GroupVPNService
{
    [RunInstaller(true)]
    public class GroupVPNServiceInstaller : Installer
    {
        public GroupVPNServiceInstaller()
        {
            var processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = ServiceAccount.LocalSystem;

            var serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = Program.SERVICENAME;
            serviceInstaller.DisplayName = "GroupVPN Service";
            serviceInstaller.Description = "GroupVPN";
            serviceInstaller.StartType = ServiceStartMode.Manual;

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
