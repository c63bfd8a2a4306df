/*
 * Builds the Windows Forms module that puts the desktop application together from generated
 * classes and enabled add-ons. The constructor reads the ISoftware definition from TypeRepository,
 * exports the types that IsExportedType selects from its generated class assembly, and adds the
 * module types of each enabled add-on, then a fixed set of platform modules, to
 * RequiredModuleTypes. During type customization it applies each form's definition to the types
 * info, registers the generated types behind forms, Web API forms and REST forms, and keeps that
 * ITypesInfo. Types announced later through AvailableTypeAddedEvent are registered into it. The
 * module also supplies a database model store for user model differences and hides several nodes
 * in the model editor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.FileAttachments.Win;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Notifications;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Scheduler;
using DevExpress.ExpressApp.Scheduler.Win;
using DevExpress.ExpressApp.TreeListEditors;
using DevExpress.ExpressApp.TreeListEditors.Win;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Validation;
using DevExpress.ExpressApp.ViewVariantsModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.BaseImpl;
using Brirera.Desktop.DetailItems;
using Brirera.Desktop.Factory;
using Brirera.Documents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using QuabeRa.CodeParser.Builder;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Helper;
using QuabeRa.Core.Interfaces;
using QuabeRa.DataBuilder.Model;
using QuabeRa.ModuleBase.Interfaces;
using QuabeRa.ModuleBase.Module;
using QuabeRa.Modules.Controls;
using QuabeRa.Modules.Controls.Model;
using QuabeRa.Modules.Images;
using QuabeRa.Pdf.Module;
using QuabeRa.Rest;
using QuabeRa.Spreadsheet.Module;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Interfaces;
using QuabeRa.Utils.Repository;
using QuabeRa.WebApi;
using QuabeRa.Word.Module;

namespace Brirera.Desktop.Module {
    [ToolboxItemFilter("Xaf.Platform.Win")]
	public sealed class DesktopWindowsFormsModule : ModuleBase, IEventListener<AvailableTypeAddedEvent> {
        /// <summary>
        /// Set at the end of CustomizeTypesInfo and read by Handle, which registers types that
        /// become available after customization into it.
        /// </summary>
        ITypesInfo softwareTypeInfo;
        private IContainer components;

		public DesktopWindowsFormsModule() {
            // Add-on module types are added to RequiredModuleTypes here, before
            // InitializeComponent adds the fixed platform modules.
            InitializeAssembly();

            InitializeComponent();

            // The listener is removed again in the Disposed handler, so the static EventPublisher
            // does not keep delivering events to a disposed module.
            EventPublisher.RegisterListener(this);            
            Disposed += DesktopWindowsFormsModule_Disposed;
        }
		
		public override IEnumerable<DevExpress.ExpressApp.Updating.ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
			// No updaters are returned, so this module adds no schema or data updates of its own.
			return ModuleUpdater.EmptyModuleUpdaters;
		}

        public override void Setup(XafApplication application) {
            base.Setup(application);
        }
        /// <summary>
        /// Throws when the software definition has no generated class assembly, which stops module
        /// construction. Reload refreshes the software object before its add-ons are read. For each
        /// enabled add-on, ComponentFactory resolves its module assemblies, skipping a null list,
        /// and every module type found in those assemblies becomes a required module.
        /// </summary>
        private void InitializeAssembly() {
            IApplication application = TypeRepository.GetItem<IApplication>();            
           
            ISoftware software = TypeRepository.GetItem<ISoftware>();
            var assembly = software.ClassAssembly;
            if(assembly == null) {
                throw new Exception("Class generation failed");
            }

            AdditionalExportedTypes.AddRange( ModuleHelper.CollectExportedTypesFromAssembly(assembly,IsExportedType));
            

            SoftwareObject softwareObject = software.Software;
            softwareObject.Reload();

            ComponentFactory componentFactory = new ComponentFactory();

            foreach(SoftwareAddonObject addonObject in softwareObject.Addons) {
                if(addonObject.IsEnabled) {
                    List<Assembly> moduleAssemblies = componentFactory.GetModules(addonObject.Addon);
                    if(moduleAssemblies != null) {
                        foreach(Assembly addonAssembly in moduleAssemblies) {
                            List<Type> types = componentFactory.GetModuleTypes(addonAssembly);

                            foreach(Type type in types) {
                                RequiredModuleTypes.Add(type);
                            }
                        }
                    }
                }
            }

        }

        public override void Setup(ApplicationModulesManager moduleManager) {
            base.Setup(moduleManager);
            // Uses the Application that is available once base setup has run, so the custom user
            // model store can be supplied when the application asks for one.
            this.Application.CreateCustomUserModelDifferenceStore += new EventHandler<CreateCustomModelDifferenceStoreEventArgs>(Application_CreateCustomUserModelDifferenceStore);
        }

        private void Application_CreateCustomUserModelDifferenceStore(object sender, CreateCustomModelDifferenceStoreEventArgs e) {
            // A store set by an earlier handler is kept. Otherwise a ModelDBStore is created for
            // ModelDifference objects, and Handled is set so that this store is used.
            if(e.Store == null) {
                e.Store = new ModelDBStore((XafApplication)sender, typeof(ModelDifference), false, "Win");
                e.Handled = true;
            }
        }

        private void Application_LoggedOn(object sender, LogonEventArgs e) {
            this.Application.Modules.FindModule<SchedulerModuleBase>().NotificationsProvider.CustomizeNotificationCollectionCriteria += NotificationsProvider_CustomizeNotificationCollectionCriteria;
            this.Application.Modules.FindModule<NotificationsModule>().DefaultNotificationsProvider.CustomizeNotificationCollectionCriteria += NotificationsProvider_CustomizeNotificationCollectionCriteria;
        }

        /// <summary>
        /// Types without an OwnerID property keep their criteria unchanged. For the user named
        /// Admin, both unowned items and items owned by the current user match. Every other user
        /// sees only their own items. The user id is cast to Guid and formatted into the criteria
        /// string as a quoted GUID, so the current user id must be a Guid.
        /// </summary>
        private void NotificationsProvider_CustomizeNotificationCollectionCriteria(object sender, DevExpress.Persistent.Base.General.CustomizeCollectionCriteriaEventArgs e) {
            var ownerProperty = e.Type.GetProperty("OwnerID");
            if(ownerProperty != null) {
                string userName = SecuritySystem.CurrentUserName;
                Guid userId = (Guid)SecuritySystem.CurrentUserId;
                if(userName == "Admin") {
                    e.Criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(
                        string.Format("OwnerID is null || OwnerID == '{0}'", userId.ToString())
                        );

                } else {
                    e.Criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(
                        string.Format("OwnerID == '{0}'", userId.ToString())
                        );
                }
            }
        }

        /// <summary>
        /// These updaters are added after the base updaters and take part in generating the
        /// application model nodes.
        /// </summary>
        public override void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters) {
            base.AddGeneratorUpdaters(updaters);
            updaters.Add(new NavigationStyleGenerator());
            updaters.Add(new RichTextDetailViewGeneratorUpdater());
            updaters.Add(new BrowserDetailViewGeneratorUpdater());
            updaters.Add(new BannerDetailViewGeneratorUpdater());
            updaters.Add(new HyperlinkDetailViewGeneratorUpdater());
            updaters.Add(new ListEditorModelUpdater());
        }
        /// <summary>
        /// Each form list is processed the same way. The form name is resolved to its generated
        /// type, and only class types go on. BuildObject applies the form's definition to
        /// typesInfo. The type is then registered as an entity only when no type info exists yet
        /// under the client DLL name plus the form name.
        /// </summary>
        public override void CustomizeTypesInfo(ITypesInfo typesInfo) {
            base.CustomizeTypesInfo(typesInfo);

            ISoftware software = TypeRepository.GetItem<ISoftware>();

            foreach(FormObject form in software.Forms) {
                Type type = SoftwareTypeHelper.GetObjectType(form.Name);
                if(type != null) {
                    if(type.IsClass) {
                        ClassAttributeBuilder.BuildObject(form, typesInfo);                        
                        // Spaces are removed from the name before the lookup. A form named "Sales
                        // Order" is looked up as ClientDllName + "SalesOrder".
                        if(typesInfo.FindTypeInfo(ClassAttributeBuilder.ClientDllName + form.Name.Replace(" ", "")) == null) {                            
                            typesInfo.RegisterEntity(type);
                        }
                    }
                }
            }

            foreach(WebDataFormObject webForm in software.WebApiForms) {
                Type type = SoftwareTypeHelper.GetObjectType(webForm.Name);
                if(type != null) {
                    if(type.IsClass) {
                        ClassAttributeBuilder.BuildObject(webForm, typesInfo);

                        if(typesInfo.FindTypeInfo(ClassAttributeBuilder.ClientDllName + webForm.Name.Replace(" ", "")) == null) {
                            typesInfo.RegisterEntity(type);
                        }
                    }
                }
            }

            foreach(RestFormObject restForm in software.RestForms) {
                Type type = SoftwareTypeHelper.GetObjectType(restForm.Name);
                if(type != null) {
                    if(type.IsClass) {
                        ClassAttributeBuilder.BuildObject(restForm, typesInfo);

                        if(typesInfo.FindTypeInfo(ClassAttributeBuilder.ClientDllName + restForm.Name.Replace(" ", "")) == null) {
                            typesInfo.RegisterEntity(type);
                        }
                    }
                }
            }            

            // Registers the ModelDifference type that the ModelDBStore created above is built
            // with.
            typesInfo.RegisterEntity(typeof(ModelDifference));

            // Captured only after every generated type is registered, so Handle adds only types
            // that arrive later.
            softwareTypeInfo = typesInfo;
            SetModelEditor(typesInfo);
        }

        /// <summary>
        /// Marks the listed application model members, the Validation and CreatableItems members
        /// and the IModelViews type as non-browsable. This hides them in the model editor without
        /// removing them from the model.
        /// </summary>
        private void SetModelEditor(ITypesInfo typesInfo) {
            ITypeInfo modelTypeInfo = typesInfo.FindTypeInfo(typeof(IModelApplication));
            modelTypeInfo.FindMember("BOModel").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("ActionDesign").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("ViewItems").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("Options").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("ImageSources").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("Localization").AddAttribute(new BrowsableAttribute(false));
            modelTypeInfo.FindMember("Views").AddAttribute(new BrowsableAttribute(false));

            typesInfo.FindTypeInfo(typeof(IModelApplicationValidation)).FindMember("Validation").AddAttribute(new BrowsableAttribute(false));
            typesInfo.FindTypeInfo(typeof(DevExpress.ExpressApp.SystemModule.IModelApplicationCreatableItems)).FindMember("CreatableItems").AddAttribute(new BrowsableAttribute(false));
           typesInfo.FindTypeInfo(typeof(IModelViews)).AddAttribute(new BrowsableAttribute(false));
        }
        public void Handle(AvailableTypeAddedEvent message) {
            Type type = message.AddedType;

            // Null types are ignored, and a type the types info already knows is not registered
            // again. Repeated announcements of one type therefore register it once.
            if(type != null) {                
                if (softwareTypeInfo.FindTypeInfo(type) == null) {
                    softwareTypeInfo.RegisterEntity(type);                    
                }
            }          
        }

        private void DesktopWindowsFormsModule_Disposed(object sender, EventArgs e) {
            EventPublisher.UnregisterListener(this);            
        }

        protected override void Dispose(bool disposing) {
            // Designer components are disposed only on explicit disposal. The base class always
            // gets the call afterwards.
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lists the fixed platform and project modules this module depends on. They are added
        /// after the add-on modules that InitializeAssembly already placed in RequiredModuleTypes.
        /// </summary>
        private void InitializeComponent() {
            RequiredModuleTypes.Add(typeof(SystemWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(CloneObjectModule));
            RequiredModuleTypes.Add(typeof(SchedulerModuleBase));
            RequiredModuleTypes.Add(typeof(NotificationsModule));

            RequiredModuleTypes.Add(typeof(EditorsModule));
            RequiredModuleTypes.Add(typeof(DesktopWordModule));
            RequiredModuleTypes.Add(typeof(PivotGridModule));
            RequiredModuleTypes.Add(typeof(PivotGridWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(TreeListEditorsModuleBase));
            RequiredModuleTypes.Add(typeof(TreeListEditorsWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(FileAttachmentsWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Notifications.Win.NotificationsWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(ValidationModule));
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.Win.ValidationWindowsFormsModule));
            RequiredModuleTypes.Add(typeof(ConditionalAppearanceModule));
            RequiredModuleTypes.Add(typeof(ViewVariantsModule));
            RequiredModuleTypes.Add(typeof(SpreadsheetModule));
            RequiredModuleTypes.Add(typeof(PdfModule));
            RequiredModuleTypes.Add(typeof(WebApiModule));
            RequiredModuleTypes.Add(typeof(RestModule));
            RequiredModuleTypes.Add(typeof(ImagesSvgModule));
            RequiredModuleTypes.Add(typeof(DesktopModuleBase));
            RequiredModuleTypes.Add(typeof(DocumentsModule));
            RequiredModuleTypes.Add(typeof(SchedulerWindowsFormsModule));
        }
    }
}
