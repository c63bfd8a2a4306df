using System.IO;
using Brirera.Desktop.Utilities;
using NUnit.Framework;

namespace Brirera.Tests
{
    public class StartTests
    {
        [Test]
        public void WithoutInstalledConfigurationTheProgramIsInTestMode()
        {
            string config = Path.Combine(System.Windows.Forms.Application.StartupPath, "desktop.xml");
            Assert.That(File.Exists(config), Is.False);
            Assert.That(ApplicationUtility.TestModeCheck(), Is.True);
            File.WriteAllText(config, "<DesktopConfiguration />");
            try
            {
                Assert.That(ApplicationUtility.TestModeCheck(), Is.False);
            }
            finally
            {
                File.Delete(config);
            }
        }
    }
}
