/*
 * Builds or loads the generated client UI assembly through DesktopAssemblyBuilder, using either
 * the software registered in TypeRepository or the software object passed in.
 */
using System.Reflection;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Utils;

namespace Brirera.Desktop.Builder {
    public class ClassAssemblyBuilder {
        public static Assembly GenerateAssembly() {
            var builder = new DesktopAssemblyBuilder(TypeRepository.GetItem<QuabeRa.Core.Interfaces.ISoftware>().Software);
            return builder.BuildAssembly();
        }

        public static Assembly GenerateAssembly(SoftwareObject software) {
            var builder = new DesktopAssemblyBuilder(software);
            return builder.BuildAssembly();
        }
    }
}
