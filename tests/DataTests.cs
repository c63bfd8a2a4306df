using System.IO;
using NUnit.Framework;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Tests
{
    public class DataTests
    {
        [Test]
        public void FirstStartMovesTheShippedUpdateFileIntoTheDataFolder()
        {
            var application = ExampleSoftware.Start();
            Assert.That(application.DataLocation, Does.EndWith("ZenbeVo.brirera"));
            Assert.That(File.Exists(application.DataLocation), Is.True);
            Assert.That(File.Exists(Path.Combine(DesktopConfiguration.UpdateDataDirectory, "ZenbeVo.brirera")), Is.False);
            Assert.That(TypeRepository.GetItem<ISoftware>().Software.SoftwareTitle, Is.EqualTo("Example Shop"));
        }
    }
}
