/*
 * Produces the assembly that holds one generated class per software form. BuildAssembly prefers a
 * prebuilt client UI DLL found next to the executable. Only when that DLL is missing does
 * CreateAssembly generate source with a fixed set of using directives and references, compile it
 * into dllBuildPath, and load the result from there. The one-argument constructor gives every
 * builder a fresh GUID-named folder under the testing folder; the other constructor writes to a
 * path the caller chooses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Builder;
using QuabeRa.CodeParser.Builder;
using QuabeRa.Core.Brirera.Configuration;
using QuabeRa.Utils;

namespace Brirera.Desktop.Builder {
    public class DesktopAssemblyBuilder {
        /// <summary>
        /// Output folder for the compiled DLL; AssemblyPath points into it.
        /// </summary>
        private string dllBuildPath;
        private bool testMode = true;
        private SoftwareObject software;

        public DesktopAssemblyBuilder(SoftwareObject software) {
            this.software = software;
            // Each read of the property creates a new GUID-named folder, so two builders made this
            // way get different folders.
            dllBuildPath = GetUniqueBuilderPath;
        }

        public DesktopAssemblyBuilder(SoftwareObject software, string buildPath) {
            dllBuildPath = buildPath;
            testMode = false;
            this.software = software;
        }

        public string AssemblyPath {
            get { return Path.Combine(dllBuildPath, "QuabeRa.Builder.Client.UI.dll"); }
        }

        private string GetUniqueBuilderPath {
            get {
                string path = Path.Combine(DesktopConfiguration.BrireraTestingFolder(), "builder" + Guid.NewGuid().ToString());

                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        public Assembly BuildAssembly() {
            // If a DLL of this name ships beside the executable, it is returned as is, and the
            // software's forms play no part.
            string filePath = Path.Combine(Application.StartupPath, "QuabeRa.Builder.Client.UI.dll");

            if (File.Exists(filePath)) {
                return Assembly.LoadFrom(filePath);
            }
            CreateAssembly();
            // Loads from the build folder, so CreateAssembly must have written the DLL there.
            return Assembly.LoadFrom(AssemblyPath);
        }

        private void CreateAssembly() {
            try {
                // Removes the whole testing folder, including the output of earlier builders. Any
                // failure, such as a file in use, is ignored and the build goes on.
                if (Directory.Exists(DesktopConfiguration.BrireraTestingFolder())) {
                    Directory.Delete(DesktopConfiguration.BrireraTestingFolder(), true);
                }
            }
            catch (Exception) {
            }
            // Needed because the delete above also removes a dllBuildPath that lies inside the
            // testing folder, which is always the case for the one-argument constructor.
            Directory.CreateDirectory(dllBuildPath);

            var assemblyBuilder = new AssemblyBuilder();
            // Generated classes are placed in the namespace named by
            // ClassAttributeBuilder.ClientDllName.
            assemblyBuilder.Namespace = ClassAttributeBuilder.ClientDllName;
            assemblyBuilder.AddUsingStatement("DevExpress.ExpressApp");
            assemblyBuilder.AddUsingStatement("DevExpress.ExpressApp.Model");
            assemblyBuilder.AddUsingStatement("DevExpress.Persistent.Base");
            assemblyBuilder.AddUsingStatement("DevExpress.Persistent.BaseImpl");
            assemblyBuilder.AddUsingStatement("DevExpress.Persistent.Base.General");
            assemblyBuilder.AddUsingStatement("DevExpress.Xpo");
            assemblyBuilder.AddUsingStatement("System");
            assemblyBuilder.AddUsingStatement("System.Collections.Generic");
            assemblyBuilder.AddUsingStatement("System.Collections.ObjectModel");
            assemblyBuilder.AddUsingStatement("System.ComponentModel");
            assemblyBuilder.AddUsingStatement("System.Drawing");
            assemblyBuilder.AddUsingStatement("QuabeRa.Core.BusinessObjects");
            assemblyBuilder.AddUsingStatement("Brirera.Documents.BusinessObjects");
            assemblyBuilder.AddUsingStatement("QuabeRa.Api.BusinessObjects");

            // One generated class per form; a software object with no forms gives an assembly with
            // no form classes.
            foreach (FormObject form in software.Forms) {
                assemblyBuilder.AddClassBuilder(new FormClassBuilder(form));
            }

            // Every DevExpress reference below is built from this suffix, so it has to match the
            // DevExpress DLL file names in the startup folder.
            string xafVersion = "v17.2";

            var referencedAssemblies = new List<string>();
            // Framework assemblies are given by bare file name; the others are full paths into the
            // startup folder.
            referencedAssemblies.Add(@"system.dll");
            referencedAssemblies.Add(@"system.drawing.dll");
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "QuabeRa.Core.dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "Brirera.Documents.dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "QuabeRa.Desktop.Common.dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "QuabeRa.Api.dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "DevExpress.Data." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "DevExpress.Utils." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "DevExpress.ExpressApp." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath,
                                                  "DevExpress.ExpressApp.Win." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath,
                                                  "DevExpress.Persistent.Base." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath,
                                                  "DevExpress.Persistent.BaseImpl." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath,
                                                  "DevExpress.ExpressApp.Validation." + xafVersion + ".dll"));
            referencedAssemblies.Add(Path.Combine(Application.StartupPath, "DevExpress.Xpo." + xafVersion + ".dll"));

            // Writes the DLL under the same file name that AssemblyPath and BuildAssembly load.
            assemblyBuilder.CreateAssembly(referencedAssemblies, "QuabeRa.Builder.Client.UI.dll", dllBuildPath);
        }

        private string GetConcatName(string name) {
            return name.Replace(" ", "");
        }
    }
}
