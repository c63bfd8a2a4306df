/*
 * Designer-side configuration, marked as a testing configuration. Its constructor sets the
 * executable, database file, storage folder, profile and backup format, and
 * BrireraConnectionManager builds one for its default sessions.
 */
using QuabeRa.ModuleBase.Configuration;
using QuabeRa.DataBuilder.Interfaces;

namespace Brirera.Desktop.Module.Configuration
{
    public class BrireraDesignerConfiguration : SoftwareConfiguration, ITestingConfiguration
    {
        public BrireraDesignerConfiguration()
            : base()
        {
            ExeName = "BRIRERA.exe";
            DatabaseName = "builder.brirera";
            StorageDirectoryName = "SoftwareBuilder";
            Profile = "YOUR_DESIGNER_PROFILE_KEY";
            BackupFormat = "ekp";
        }
    }
}
