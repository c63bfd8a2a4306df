/*
 * Loads the assemblies for an optional software component from files in the application's startup
 * folder and finds the XAF module classes inside them. GetModules maps each SoftwareComponent to
 * one private loader. Each loader builds a path from the description of an InstallationFiles entry
 * and loads that file with Assembly.LoadFile, so a missing file makes the call throw.
 * GetModuleTypes then picks the module classes out of a loaded assembly.
 */
using DevExpress.ExpressApp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Installation.Enums;
using QuabeRa.Utils.Extensions;

namespace Brirera.Desktop.Factory
{
	public class ComponentFactory
	{
		private static List<Assembly> GetSnapModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.SnapModule.GetDescription())) };
		}

		private static List<Assembly> GetReportsModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.ReportsModule.GetDescription())) };
		}

		private static List<Assembly> GetReportsV2Module()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.ReportsV2Module.GetDescription())) };
		}

		private static List<Assembly> GetKpiModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.KPIModule.GetDescription())) };
		}

		private static List<Assembly> GetAuditModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.AuditTrailModule.GetDescription())) };
		}

		private static List<Assembly> GetStateMachineModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.StateMachineModule.GetDescription())) };
		}

		private static List<Assembly> GetAnalysisModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.AnalysisModule.GetDescription())) };
		}

		private static List<Assembly> GetDashboardsModule()
		{
			return new List<Assembly> { Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.DashboardModule.GetDescription())) };
		}

		/// <summary>
		/// Automation can bring two assemblies. The designers assembly is loaded first, and only
		/// when its file exists; the automation assembly is always loaded, so the list holds one or
		/// two entries.
		/// </summary>
		private static List<Assembly> GetAutomationModule()
		{
			var listModules = new List<Assembly>();
			var automationDesigners = Path.Combine(Application.StartupPath, InstallationFiles.AutomationDesigners.GetDescription());
			if(File.Exists(automationDesigners))
				listModules.Add(Assembly.LoadFile(automationDesigners));
			listModules.Add(Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.BrireraAutomation.GetDescription())));
			return listModules;
		}

		public static List<Type> GetModuleTypes(Assembly assembly)
		{
			// Only classes that derive directly from ModuleBase count, so a class whose base is
			// another module class is skipped. GetTypes throws ReflectionTypeLoadException if any
			// type in the assembly fails to load.
			return assembly.GetTypes().Where(mod => mod.IsClass && mod.BaseType == typeof(ModuleBase)).ToList();
		}

		public static List<Assembly> GetModules(SoftwareComponent component)
		{
			switch (component)
			{
				case SoftwareComponent.AuditTrail:
					return GetAuditModule();
				case SoftwareComponent.KPI:
					return GetKpiModule();
				case SoftwareComponent.Reports:
					return GetReportsModule();
				case SoftwareComponent.ReportsV2:
					return GetReportsV2Module();
				case SoftwareComponent.StateMachine:
					return GetStateMachineModule();
				case SoftwareComponent.Snap:
					return GetSnapModule();
				case SoftwareComponent.AnalysisServices:
					return GetAnalysisModule();
				case SoftwareComponent.Automation:
					return GetAutomationModule();
				case SoftwareComponent.Dashboards:
					return GetDashboardsModule();
				// A component without a case here gets null rather than an empty list, so callers
				// must check for null.
				default: 
					return null;
			}
		}
	}
}
