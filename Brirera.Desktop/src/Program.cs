using System;
using System.IO;
using System.Xml.Serialization;
using Brirera.Desktop.Builder;
using Brirera.Desktop.Utilities;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Settings;
using QuabeRa.Utils;

namespace Brirera.Desktop
{
    static class Program
    {
        /// <summary>
        /// Starts the software; a settings file (a SoftwareSetting saved as XML) may be given as the
        /// only argument. Repair and restore are finished by starting again after the window closed.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            DesktopRepositoryBuilder.MapClasses();
            TypeRepository.Register<IApplication>(typeof(ApplicationUtility));
            TypeRepository.Register<IApplicationObjectSpace>(typeof(ApplicationUtility));
            var application = (ApplicationUtility)TypeRepository.GetItem<IApplication>();

            if (args.Length == 1)
            {
                using (var reader = File.OpenRead(args[0]))
                {
                    application.InitializeStartup((SoftwareSetting)new XmlSerializer(typeof(SoftwareSetting)).Deserialize(reader));
                }
            }
            else
            {
                application.InitializeStartup();
            }

            if (!new Checkup().CheckRegVersion())
            {
                return;
            }

            application.StartApplication();
            while (application.IsDatabaseRepair || application.IsDatabaseRestore)
            {
                application.InitializeStartup(new SoftwareSetting
                {
                    Datalocation = application.DataLocation,
                    RepairDatabase = application.IsDatabaseRepair,
                    RestoreDatabase = application.IsDatabaseRestore
                });
                application.StartApplication();
            }
            application.Dispose();
        }
    }
}
