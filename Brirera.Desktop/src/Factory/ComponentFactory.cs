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
	/// <summary>
	/// Maps a component to the assemblies holding its XAF modules, loaded by file name from the
	/// startup folder, with names taken from the InstallationFiles descriptions.
	/// </summary>
	public class ComponentFactory
	{
		private static List<Assembly> GetSnapModule()
		{
			// Assembly.LoadFile throws when the file is missing, so each requested component's
			// file must be installed.
			var SnapModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.SnapModule.GetDescription()));
			return new List<Assembly> { SnapModule };
		}

		private static List<Assembly> GetReportsModule()
		{
			var ReportsModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.ReportsModule.GetDescription()));
			return new List<Assembly> { ReportsModule };
		}

		private static List<Assembly> GetReportsV2Module()
		{
			var ReportsV2Module = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.ReportsV2Module.GetDescription()));
			return new List<Assembly> { ReportsV2Module };
		}

		private static List<Assembly> GetKpiModule()
		{
			var KPIModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.KPIModule.GetDescription()));
			return new List<Assembly> { KPIModule };
		}

		private static List<Assembly> GetAuditModule()
		{
			var AuditModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.AuditTrailModule.GetDescription()));
			return new List<Assembly> { AuditModule };
		}

		private static List<Assembly> GetStateMachineModule()
		{
			var StateMachine = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.StateMachineModule.GetDescription()));
			return new List<Assembly> { StateMachine };
		}

		private static List<Assembly> GetAnalysisModule()
		{
			var AnalysisModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.AnalysisModule.GetDescription()));
			return new List<Assembly> { AnalysisModule };
		}

		private static List<Assembly> GetDashboardsModule()
		{
			var DashboardsModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.DashboardModule.GetDescription()));
			return new List<Assembly> { DashboardsModule };
		}

		private static List<Assembly> GetAutomationModule()
		{
			var listModules = new List<Assembly>();
			var automationDesigners = Path.Combine(Application.StartupPath, InstallationFiles.AutomationDesigners.GetDescription());
			// The designers assembly is optional and, when present, comes before the automation
			// assembly, which is required.
			if(File.Exists(automationDesigners))
				listModules.Add(Assembly.LoadFile(automationDesigners));
			var ProducerModule = Assembly.LoadFile(Path.Combine(Application.StartupPath, InstallationFiles.BrireraAutomation.GetDescription()));
			listModules.Add(ProducerModule);
			return listModules;
		}

		public static List<Type> GetModuleTypes(Assembly assembly)
		{
			// Only classes whose direct base is ModuleBase count; a module derived from another
			// module class is skipped. GetTypes throws if a referenced assembly cannot be loaded.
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
				// Components with no add-on assemblies return null rather than an empty list, so
				// callers must check for null.
				default: 
					return null;
			}
		}
	}
}
