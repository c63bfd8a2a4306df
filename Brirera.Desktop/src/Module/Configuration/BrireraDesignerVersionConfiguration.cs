/*
 * Version configuration that reports the fixed string in Version and loads its version file
 * through the generic base GetFile, with this class as the type argument.
 */
using QuabeRa.Data.Configuration;
using QuabeRa.Data.Interfaces;

namespace Brirera.Desktop.Module.Configuration
{
    public class BrireraDesignerVersionConfiguration : VersionConfiguration
    {
        #region Attributes
        public static string Version => "4.1.2";
        #endregion Attributes
        public BrireraDesignerVersionConfiguration() : base() { }

        /// <summary>
        /// The instance override only forwards to the static GetVersionFile, so code with or
        /// without an instance reaches the same lookup.
        /// </summary>
        public override IVersionConfiguration GetFile(ISoftwareConfiguration config)
        {
            return GetVersionFile(config);
        }

        public override string GetVersion()
        {
            return Version;
        }

        public static BrireraDesignerVersionConfiguration GetVersionFile(ISoftwareConfiguration config)
        {
            return GetFile<BrireraDesignerVersionConfiguration>(config);
        }
    }
}
