/*
 * Configuration for the desktop executable that lets a caller override the database path. The
 * override can come directly as a string or from a SoftwareSetting, which also supplies the
 * test-mode flag.
 */
using QuabeRa.Core.Settings;
using QuabeRa.ModuleBase.Configuration;

namespace Brirera.Desktop.Module.Configuration
{
    public class BrireraDesktopConfiguration : SoftwareConfiguration
    {
        private string databasePath;

        public BrireraDesktopConfiguration()
            : base()
        {
            ExeName = "Desktop.exe";
            DatabaseName = "SelleZa.brirera";
            Profile = BrireraDesktopConfiguration.BrireraProfile;
            BackupFormat = "ekp";
        }

        /// <summary>
        /// Chaining to this() sets the default names first, so only the path differs from a
        /// parameterless instance.
        /// </summary>
        public BrireraDesktopConfiguration(string dataLocation)
            : this()
        {
            databasePath = dataLocation;
        }

        public BrireraDesktopConfiguration(SoftwareSetting setting)
            : this()
        {
            databasePath = setting.Datalocation;
            IsTestMode = setting.Test;
        }

        /// <summary>
        /// A null or empty override falls back to the base path; for example, new
        /// BrireraDesktopConfiguration("") reports base.DatabasePath.
        /// </summary>
        public override string DatabasePath
        {
            get
            {
                if (string.IsNullOrEmpty(databasePath))
                    return base.DatabasePath;

                return databasePath;
            }
        }

        public static string BrireraProfile => "YOUR_DESKTOP_PROFILE_KEY";

    }
}
