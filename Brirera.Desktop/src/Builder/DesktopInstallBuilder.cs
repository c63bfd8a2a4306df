/*
 * Collects the files for a desktop setup package and passes them to WixExeBuilder. The constructor
 * takes title, icon and install id from the project installation, then writes a desktop.xml
 * configuration and a copy of the project database into BuildPath. CreateSetup adds the
 * executable, configuration and database, fills in a default title and icon, and reports the build
 * result through message events. AddInstallFiles adds the core assemblies plus each optional
 * module that is both enabled and licensed.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TigerSoftware.Core.Events;
using TigerSoftware.Core.Interfaces;
using TigerSoftware.Data.Configuration;
using TigerSoftware.Data.Interfaces;
using TigerSoftware.Installation.Builder;
using TigerSoftware.Installation.Interfaces;
using TigerSoftware.ModuleBase.Configuration;
using TigerSoftware.Utils.Events;
using TigerSoftware.Utils.Repository;

namespace Brirera.Desktop.Builder
{
    public class DesktopInstallBuilder : SetupBuilderBase
    {
        public DesktopInstallBuilder(IProjectInstallation program, string projectPath)
        {
            Title = program.SoftwareTitle;
            IconPath = program.IconPath;
            InstallId = program.InstallationGUID.ToString();
            ExeName = "Desktop.exe";

            // Runs after the properties are set and writes into BuildPath, so BuildPath must
            // already point to a writable folder when the constructor runs.
            AddFiles(program, projectPath);
        }

        private void AddFiles(IProjectInstallation program, string projectPath)
        {
            var currentDir = Application.StartupPath;
            var config = new Desktop.Module.Configuration.BrireraDesktopConfiguration
            {
                Id = program.InstallationGUID.ToString()
            };
            var configFile = Path.Combine(BuildPath, "desktop.xml");
            ConfigurationBase.Serialize(configFile, config);
            AddFile(configFile);

            var oldFilePath = Path.Combine(BuildPath, config.DatabaseName);
            // File.Copy without the overwrite flag throws IOException when BuildPath already holds
            // a file with this name.
            File.Copy(projectPath, Path.Combine(BuildPath, config.DatabaseName));

            AddFile(oldFilePath, SoftwareConfiguration.TempFolderDirectory);
        }

        /// <summary>
        /// Because the method is async void, the caller resumes at the first await and cannot
        /// observe the outcome; the result is reported only through ShowMessageEvent.
        /// </summary>
        public override async void CreateSetup(string installId, string configId, bool includeInstallFiles = false, bool isViewer = false)
        {
            AddFile(ExeName);

            var config = TypeRepository.GetItem<ISoftwareConfiguration>();
            var dbFile = Path.Combine(BuildPath, config.DatabaseName);
            AddFile(dbFile, SoftwareConfiguration.TempFolderDirectory);

            // The configuration resolved from TypeRepository is given configId before it is
            // serialized, so the packaged file carries that id.
            config.Id = configId;
            var configFile = Path.Combine(BuildPath, SoftwareConfiguration.FileName);
            ConfigurationBase.Serialize(configFile, config);
            AddFile(configFile);

            InstallId = installId;

            // Defaults are applied just before the build because WixExeBuilder receives this
            // builder with its properties: an empty Title becomes DataViewer, and an empty
            // IconPath becomes icon.ico beside the running executable.
            if (string.IsNullOrEmpty(Title))
            {
                Title = "DataViewer";
            }

            if (string.IsNullOrEmpty(IconPath))
            {
                IconPath = Path.Combine(Application.StartupPath, "icon.ico");
            }

            var exeFile = await new WixExeBuilder().BuildSoftware(this, includeInstallFiles);
            // A null or empty path counts as cancellation; a non-empty path whose file does not
            // exist produces no message.
            if (string.IsNullOrEmpty(exeFile))
            {
                EventPublisher.SendEvent(new ShowMessageEvent("Sharing", "Sharing was cancelled."));
            }
            else if (File.Exists(exeFile))
            {
                EventPublisher.SendEvent(new ShowMessageEvent("Sharing", "Setup file was built successfully."));
            }
        }

        public void AddInstallFiles(IProjectInstallation software)
        {
            AddBrireraFiles();
            AddXafCoreModule();

            var register = TypeRepository.GetItem<IVersion>();
            var addons = software.EnabledComponents;
            // A module is added only when the project enables it and HasAccess allows it; for
            // example, Reports enabled but not licensed adds nothing. Automation also adds its own
            // assembly.
            if (addons.Any(c => c.Addon == TigerSoftware.Core.Enums.SoftwareComponent.Automation) && register.HasAccess(TigerSoftware.Core.Enums.SoftwareComponent.Automation))
            {
                AddFile("Brirera.Automation.dll");
                AddAutomation();
            }

            if (addons.Any(c => c.Addon == TigerSoftware.Core.Enums.SoftwareComponent.Reports) && register.HasAccess(TigerSoftware.Core.Enums.SoftwareComponent.Reports))
            {
                AddReportModule();
            }

            if (addons.Any(c => c.Addon == TigerSoftware.Core.Enums.SoftwareComponent.Snap) && register.HasAccess(TigerSoftware.Core.Enums.SoftwareComponent.Snap))
            {
                AddSnapModule();
            }

            if (addons.Any(c => c.Addon == TigerSoftware.Core.Enums.SoftwareComponent.Dashboard) && register.HasAccess(TigerSoftware.Core.Enums.SoftwareComponent.Dashboard))
            {
                AddDashboardModule();
            }
        }

        private void AddBrireraFiles()
        {
            // These files and the PDF, Word and spreadsheet modules are added whatever components
            // are enabled.
            AddFile("Desktop.exe");
            AddFile("Brirera.Desktop.Module.dll");
            AddFile("Brirera.Documents.dll");

            AddFile(TigerSoftware.Installation.Enums.ReleaseFilesEnum.RestSharp);
            AddFile(TigerSoftware.Installation.Enums.ReleaseFilesEnum.XmlSigner);

            AddPdfModule();
            AddWordModule();
            AddSpreadsheetModule();
        }
    }
}
