using System.Reflection;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Utils;

namespace Brirera.Desktop.Builder {
    public class ClassAssemblyBuilder {
        public static Assembly GenerateAssembly() {
            var builder = new DesktopAssemblyBuilder((SoftwareObject)TypeRepository.GetItem<QuabeRa.Core.Interfaces.ISoftware>());
            return builder.BuildAssembly();
        }

        public static Assembly GenerateAssembly(SoftwareObject software) {
            var builder = new DesktopAssemblyBuilder(software);
            return builder.BuildAssembly();
        }
    }
}
