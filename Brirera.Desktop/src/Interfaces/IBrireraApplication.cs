using QuabeRa.Core.Settings;
using QuabeRa.Data.Interfaces;
using QuabeRa.Core.Interfaces;

namespace Brirera.Desktop.Interfaces
{
    /// <summary>
    /// Desktop application interface
    /// </summary>
    public interface IBrireraApplication : IApplication
    {
        /// <summary>
        /// Configuration information
        /// </summary>
        ISoftwareConfiguration Config { get; }

        /// <summary>
        /// Startup actions
        /// </summary>
        /// <param name="settings">Application settings</param>
        bool InitializeStartup(SoftwareSetting settings);

        /// <summary>
        /// Startup actions
        /// </summary>
        /// <param name="config">Configuration information</param>
        bool InitializeStartup(ISoftwareConfiguration config);
    }
}
