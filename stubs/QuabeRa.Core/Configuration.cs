// Stand-in for the QuabeRa configurations: data folders, data file settings and start settings.
using System;
using System.IO;
using System.Xml;
using QuabeRa.Data.Interfaces;

namespace QuabeRa.Core.Brirera.Configuration
{
    /// <summary>
    /// The installed desktop program: the id of its software (from desktop.xml beside the
    /// program) and the folders of its data under the user's local application data folder.
    /// </summary>
    public class DesktopConfiguration
    {
        /// <summary>
        /// The software id of a program that has no desktop.xml (a build folder, test mode).
        /// </summary>
        public const string TestSoftwareID = "test";

        public DesktopConfiguration()
        {
            SoftwareID = TestSoftwareID;
        }

        public string SoftwareID { get; set; }

        public static string DataRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuabeRa"); }
        }

        public static string StorageDirectory
        {
            get { return Path.Combine(DataRoot, "Data"); }
        }

        /// <summary>
        /// Where a software update (ZenbeVo.brirera) and a staged backup are put.
        /// </summary>
        public static string UpdateDataDirectory
        {
            get { return Path.Combine(DataRoot, "Update"); }
        }

        /// <summary>
        /// The data folder of the older program, written under the TigerSoftware name.
        /// </summary>
        public static string OldStorageDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TigerSoftware", "Data"); }
        }

        /// <summary>
        /// A scratch folder (generated class assemblies); its contents may be deleted at any time.
        /// </summary>
        public static string BrireraTestingFolder()
        {
            return Path.Combine(DataRoot, "Testing");
        }

        /// <summary>
        /// The configuration in desktop.xml beside the program (its SoftwareID element, or the Id
        /// element the setup writes), or the test configuration when there is no such file.
        /// </summary>
        public static DesktopConfiguration GetLocalConfigFile()
        {
            DesktopConfiguration configuration = new DesktopConfiguration();
            string file = Path.Combine(System.Windows.Forms.Application.StartupPath, "desktop.xml");
            if (File.Exists(file))
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                XmlNode id = document.DocumentElement.SelectSingleNode("SoftwareID") ?? document.DocumentElement.SelectSingleNode("Id");
                if (id == null || string.IsNullOrWhiteSpace(id.InnerText))
                {
                    throw new InvalidOperationException("desktop.xml names no software id.");
                }
                configuration.SoftwareID = id.InnerText.Trim();
            }
            return configuration;
        }
    }
}

namespace QuabeRa.ModuleBase.Configuration
{
    /// <summary>
    /// The settings of a program's data file: its name and folder under the user's local
    /// application data folder.
    /// </summary>
    public class SoftwareConfiguration : ISoftwareConfiguration
    {
        public SoftwareConfiguration()
        {
        }

        public string ExeName { get; set; }
        public string DatabaseName { get; set; }
        public string StorageDirectoryName { get; set; }
        public string Profile { get; set; }
        public string BackupFormat { get; set; }
        public string Id { get; set; }
        public bool IsTestMode { get; set; }

        public virtual string DatabasePath
        {
            get { return Path.Combine(StorageDirectory(), DatabaseName); }
        }

        /// <summary>
        /// The folder named StorageDirectoryName, or the desktop data folder when none is named.
        /// </summary>
        public virtual string StorageDirectory()
        {
            if (string.IsNullOrEmpty(StorageDirectoryName))
            {
                return QuabeRa.Core.Brirera.Configuration.DesktopConfiguration.StorageDirectory;
            }
            return Path.Combine(QuabeRa.Core.Brirera.Configuration.DesktopConfiguration.DataRoot, StorageDirectoryName);
        }
    }
}

namespace QuabeRa.Core.Settings
{
    /// <summary>
    /// Start settings (saved as XML): the data file, the images folder and what to do at start.
    /// </summary>
    public class SoftwareSetting
    {
        public string Datalocation { get; set; }
        public string ImageLocation { get; set; }
        public bool CanCustomize { get; set; }
        public bool Test { get; set; }
        public bool RestoreDatabase { get; set; }
        public bool RepairDatabase { get; set; }
    }
}
