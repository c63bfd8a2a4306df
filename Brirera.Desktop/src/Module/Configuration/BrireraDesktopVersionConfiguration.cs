/*
 * Supplies the desktop module's version configuration, with the version fixed at 5.0. The GetFile
 * override delegates to the static GetVersionFile, which calls the base generic GetFile with this
 * type, so both paths return the same kind of file.
 */
using QuabeRa.Data.Configuration;
using QuabeRa.Data.Interfaces;

namespace Brirera.Desktop.Module.Configuration
{
    public class BrireraDesktopVersionConfiguration : VersionConfiguration
    {
        public static string Version => "5.0";

        public BrireraDesktopVersionConfiguration() : base()
        {
        }

        public override IVersionConfiguration GetFile(ISoftwareConfiguration config)
        {
            return GetVersionFile(config);
        }

        public override string GetVersion()
        {
            return Version;
        }

        public static BrireraDesktopVersionConfiguration GetVersionFile(ISoftwareConfiguration config)
        {
            return GetFile<BrireraDesktopVersionConfiguration>(config);
        }
    }
}
