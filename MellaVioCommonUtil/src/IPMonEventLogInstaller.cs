/*
 * Registers the "Dynamic IP Monitor" event source in the Application log when an installer tool
 * runs this assembly.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;

namespace MellaVio.Common.Util
{
    [RunInstaller(true)]
    public class IPMonEventLogInstaller : Installer
    {
        private EventLogInstaller installer;

        public IPMonEventLogInstaller()
        {
            installer = new System.Diagnostics.EventLogInstaller();
            installer.Source = "Dynamic IP Monitor";
            installer.Log = "Application";

            // Adding to Installers makes install and uninstall handle the source.
            Installers.Add(installer);
        }
    }
}
