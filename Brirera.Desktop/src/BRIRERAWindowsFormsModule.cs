/*
 * Configures the Windows Forms application module. The constructor first registers a fixed set of
 * exported types and required modules. It then adds the types from the generated class assembly
 * and the module types of each enabled add-on. Setup hooks logon, to scope notifications to the
 * current user, and per-user model difference storage. CustomizeTypesInfo hides core business
 * object types from design time, builds attributes for each software form backed by a class, and
 * finally hides several nodes from the model editor.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Scheduler;
using DevExpress.ExpressApp.Notifications;
namespace Brirera.Desktop {
	/// <summary>
	/// Limits this module to the Windows platform section of the designer toolbox.
	/// </summary>
	[ToolboxItemFilter("Xaf.Platform.Win")]
	public sealed class BRIRERAWindowsFormsModule : ModuleBase {
		/// <summary>
		/// Disposed in Dispose only when it has been set.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public BRIRERAWindowsFormsModule() {
			// Runs first, so the fixed exported types and required modules are in place before the
			// dynamic ones are appended.
			InitializeComponent();

			// Runs in the constructor so that generated types and add-on modules are already on
			// RequiredModuleTypes when the application collects modules.
			InitializeAssembly();
		}

		/// <summary>
		/// Appends dynamic content to the module's type lists: exported types from the generated
		/// class assembly, filtered through IsExportedType, and the module types found in the
		/// assemblies of each enabled add-on.
		/// </summary>
		private void InitializeAssembly()
		{
			var assembly = QuabeRa.Utils.TypeRepository.GetItem<QuabeRa.Core.Interfaces.ISoftware>().ClassAssembly;
			// A missing generated assembly stops module construction, so the application cannot
			// start without it.
			if (assembly == null)
				throw new Exception("Class generation failed");

			AdditionalExportedTypes.AddRange(DevExpress.ExpressApp.ModuleHelper.CollectExportedTypesFromAssembly(assembly, IsExportedType));

			var software = QuabeRa.Utils.TypeRepository.GetItem<QuabeRa.Core.Interfaces.ISoftware>().Software;
			// Reload runs before Addons is read, so the loop sees the reloaded add-on list.
			software.Reload();
			foreach (var addon in software.Addons)
			{
				// Disabled add-ons and entries left at NotSelected contribute no modules.
				if (addon.IsEnabled && addon.Addon != QuabeRa.Core.Enums.SoftwareComponent.NotSelected)
				{
					var modules = Brirera.Desktop.Factory.ComponentFactory.GetModules(addon.Addon);
					// Add-ons without assemblies of their own give no modules.
					foreach (var module in modules ?? new System.Collections.Generic.List<System.Reflection.Assembly>())
					{
						var types = Brirera.Desktop.Factory.ComponentFactory.GetModuleTypes(module);
						foreach (var type in types)
						{
							RequiredModuleTypes.Add(type);
						}
					}
				}
			}
		}

		/// <summary>
		/// Subscribes to application events once the module is attached to its application; the
		/// handlers act at logon and when the user's model store is created.
		/// </summary>
		public override void Setup(ApplicationModulesManager moduleManager)
		{
			base.Setup(moduleManager);
			Application.LoggedOn += application_LoggedOn;
			Application.CreateCustomUserModelDifferenceStore += application_CreateCustomUserModelDifferenceStore;
		}

		/// <summary>
		/// Every user gets a database-backed model difference store for "Win"; only the user named
		/// "Admin" gets the store with the flag set to true. Setting Handled keeps the default
		/// store from being used.
		/// </summary>
		private void application_CreateCustomUserModelDifferenceStore(object sender, CreateCustomModelDifferenceStoreEventArgs e)
		{
			if (SecuritySystem.CurrentUserName == "Admin")
				e.Store = new Model.ModelDBStore((XafApplication)sender, typeof(ModelDifference), true, "Win");
			else
				e.Store = new Model.ModelDBStore((XafApplication)sender, typeof(ModelDifference), false, "Win");
		
			e.Handled = true;
		}

		private void application_CreateCustomModelDifferenceStore(object sender, CreateCustomModelDifferenceStoreEventArgs e)
		{
			if (SecuritySystem.CurrentUserName == "Admin")
			{
				e.Store = new Model.ModelDBStore((XafApplication)sender, typeof(ModelDifference), true, "Win");
				e.Handled = true;
			}
		}

		/// <summary>
		/// Attaches the same criteria handler to both the scheduler's provider and the default
		/// notifications provider, so both apply the same owner filter.
		/// </summary>
		private void application_LoggedOn(object sender, LogonEventArgs e)
		{
			Application.Modules.FindModule<SchedulerModuleBase>().NotificationsProvider.CustomizeNotificationCollectionCriteria += notificationsProvider_CustomizeNotificationCollectionCriteria;
			Application.Modules.FindModule<NotificationsModule>().DefaultNotificationsProvider.CustomizeNotificationCollectionCriteria += notificationsProvider_CustomizeNotificationCollectionCriteria;
		}

		/// <summary>
		/// Changes criteria only for types that expose an OwnerID property; other types keep their
		/// criteria. "Admin" sees unowned items plus their own, while every other user sees only
		/// items whose OwnerID equals their id. The id is passed as a string parameter, not as a
		/// Guid.
		/// </summary>
		void notificationsProvider_CustomizeNotificationCollectionCriteria(object sender, CustomizeCollectionCriteriaEventArgs e)
		{
			// Return reminders for the current user only.
			if (e.Type.GetProperty("OwnerID") != null)
			{
				var userName = SecuritySystem.CurrentUserName;
				var userID = (Guid)SecuritySystem.CurrentUserId;

				if (userName == "Admin")
				{
					e.Criteria = CriteriaOperator.Parse(
								"OwnerID is null || OwnerID == ?", userID.ToString());
				}
				else
				{
					e.Criteria = CriteriaOperator.Parse(
									"OwnerID == ?", userID.ToString());
				}
			}
		}

		/// <summary>
		/// Supplies no updaters, so this module makes no database changes on version updates.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<DevExpress.ExpressApp.Updating.ModuleUpdater> GetModuleUpdaters(DevExpress.ExpressApp.IObjectSpace objectSpace, Version versionFromDB)
		{
			return DevExpress.ExpressApp.Updating.ModuleUpdater.EmptyModuleUpdaters;
		}
		public override void Setup(DevExpress.ExpressApp.XafApplication application)
		{
			base.Setup(application);
		}
		/// <summary>
		/// Adds the project's navigation, image source and detail view generator updaters after the
		/// base ones, in the order listed.
		/// </summary>
		public override void AddGeneratorUpdaters(DevExpress.ExpressApp.Model.Core.ModelNodesGeneratorUpdaters updaters)
		{
			base.AddGeneratorUpdaters(updaters);
			updaters.Add(new Model.NavigationSecurityModelGenerator());
			updaters.Add(new Model.NavigationReportModelGenerator());
			updaters.Add(new Model.ImageSourceModelGenerator());
			updaters.Add(new DetailItems.RichTextDetailViewGeneratorUpdater());
			updaters.Add(new DetailItems.BrowserDetailViewGeneratorUpdater());
			updaters.Add(new DetailItems.BannerDetailViewGeneratorUpdater());
			updaters.Add(new DetailItems.HyperlinkDetailViewGeneratorUpdater());
		}

		/// <summary>
		/// Hides six core business object types via MemberDesignTimeVisibility(false), refreshing
		/// the shared types info after each change. It then builds class attributes for each form
		/// whose object type is a class, and calls SetModelEditor last.
		/// </summary>
		public override void CustomizeTypesInfo(DevExpress.ExpressApp.DC.ITypesInfo typesInfo)
		{
			base.CustomizeTypesInfo(typesInfo);

			var typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.SoftwareObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.FormObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.BrowserObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.StaticHyperlinkObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.StaticImageObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			typeInfo = typesInfo.FindTypeInfo("QuabeRa.Core.BusinessObjects.StaticTextObject");
			typeInfo.AddAttribute(new DevExpress.Xpo.MemberDesignTimeVisibilityAttribute(false));
			DevExpress.ExpressApp.XafTypesInfo.Instance.RefreshInfo(typeInfo);

			var software = QuabeRa.Utils.TypeRepository.GetItem<QuabeRa.Core.Interfaces.ISoftware>();
			foreach (QuabeRa.Core.BusinessObjects.FormObject form in software.Software.Forms)
			{
				var type = QuabeRa.Core.Helpers.SoftwareTypeHelper.GetObjectType(form);

				// Forms with no resolved type, or whose type is not a class, get no attributes
				// built.
				if (type != null && type.IsClass)
				{
					QuabeRa.Core.Builder.ClassAttributeBuilder.BuildObject(form, typesInfo);
					typeInfo = typesInfo.FindTypeInfo("QuabeRa.Builder.Client.UI." + form.Name.Replace(" ", ""));
				}
			}
			SetModelEditor(typesInfo);
		}

		/// <summary>
		/// Marks these model application members, the CreatableItems member and the IModelViews
		/// type as not browsable, so those nodes are hidden from the model editor.
		/// </summary>
		private void SetModelEditor(DevExpress.ExpressApp.DC.ITypesInfo typesInfo)
		{
			var applicationTypeInfo = typesInfo.FindTypeInfo(typeof(DevExpress.ExpressApp.Model.IModelApplication));

			applicationTypeInfo.FindMember("BOModel").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
			applicationTypeInfo.FindMember("ActionDesign").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));

			applicationTypeInfo.FindMember("ImageSources").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
			applicationTypeInfo.FindMember("ViewItems").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
			applicationTypeInfo.FindMember("Options").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));

			applicationTypeInfo.FindMember("Views").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
			typesInfo.FindTypeInfo(typeof(DevExpress.ExpressApp.SystemModule.IModelApplicationCreatableItems)).FindMember("CreatableItems").AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
			typesInfo.FindTypeInfo(typeof(DevExpress.ExpressApp.Model.IModelViews)).AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Fixed base exported types and the required platform and project modules;
		/// InitializeAssembly appends to these same lists afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.BaseObject));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.Notifications.PostponeTime));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPCustomObject));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.XPBaseObject));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Xpo.PersistentBase));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.Address));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.Country));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.Person));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.Party));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.PhoneNumber));
			this.AdditionalExportedTypes.Add(typeof(DevExpress.Persistent.BaseImpl.Task));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Core.CoreModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Security.SecurityModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Desktop.Common.EditorsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.PivotGrid.PivotGridModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.PivotGrid.Win.PivotGridWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.TreeListEditors.Win.TreeListEditorsWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Scheduler.Win.SchedulerWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Objects.BusinessClassLibraryCustomizationModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.FileAttachments.Win.FileAttachmentsWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Word.Module.DesktopWordModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Import.Module.ImportModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Images.Module.ImagesModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Security.QuabeRaSecurityModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.CloneObject.CloneObjectModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Notifications.Win.NotificationsWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Notifications.NotificationsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.ValidationModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.Win.ValidationWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ViewVariantsModule.ViewVariantsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
			this.RequiredModuleTypes.Add(typeof(Brirera.Documents.BrireraDocumentsModule));
			this.RequiredModuleTypes.Add(typeof(QuabeRa.Spreadsheet.Module.SpreadsheetModule));
		}
	}
}
