using QuabeRa.ModuleBase.Configuration;

namespace Brirera.Desktop.Module.Configuration
{
    /// <summary>
    /// Its values match BrireraDesignerConfiguration, so both point at the same executable, database
    /// file and storage folder.
    /// </summary>
    public class BrireraDesignerUpdateConfiguration : SoftwareConfiguration
    {
        public BrireraDesignerUpdateConfiguration():base()
        {
            ExeName = "BRIRERA.exe";
            DatabaseName = "builder.brirera";
            StorageDirectoryName = "SoftwareBuilder";
            Profile = "YOUR_DESIGNER_PROFILE_KEY";
            BackupFormat = "ekp";
        }

        public override string StorageDirectory()
        {
            return base.StorageDirectory();
        }
    }
}
