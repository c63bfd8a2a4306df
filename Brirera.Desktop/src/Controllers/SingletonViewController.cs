/*
 * Opens forms of the singleton type as one detail view instead of a list. On activation the
 * controller hooks CustomShowNavigationItem. When an item leads to a list view whose class matches
 * a software form marked Singleton, the handler shows that class's stored object in the current
 * window. If no object exists yet, it first creates and commits one. All other items keep the
 * default navigation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Controllers {
    public class SingletonViewController : WindowController {
        private IContainer components;

        public SingletonViewController() {
            InitializeComponent();

            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated() {
            base.OnActivated();
            Frame.GetController<ShowNavigationItemController>().CustomShowNavigationItem +=
                ShowNavigationItemController_CustomShowNavigationItem;
        }

        private void ShowNavigationItemController_CustomShowNavigationItem(object sender, CustomShowNavigationItemEventArgs e) {
            if (e.ActionArguments.SelectedChoiceActionItem.Model is IModelNavigationItem)
            {
                var navigationItem = e.ActionArguments.SelectedChoiceActionItem.Model as IModelNavigationItem;
                // Items that open something other than a list view keep the default behaviour.
                var listViewModel = navigationItem.View as IModelListView;
                if (listViewModel == null) {
                    return;
                }

                Type type = listViewModel.ModelClass.TypeInfo.Type;

                // Forms are matched by GetName() against the type name without its namespace.
                FormObject softwareForm =
                    TypeRepository.GetItem<ISoftware>().Software.Forms.FirstOrDefault(c => c.GetName() == type.Name);

                if (softwareForm != null && softwareForm.FormType == FormObjectType.Singleton) {
                    var objectSpace = TypeRepository.GetItem<IApplicationObjectSpace>().CreateObjectSpace(type);
                    // An empty criteria string sets no condition, so any stored object of the type
                    // is returned.
                    object obj = objectSpace.FindObject(type, CriteriaOperator.Parse(string.Empty));

                    if (obj == null) {
                        obj = objectSpace.CreateObject(type);
                        // Committed straight away so the object exists in storage and later
                        // navigations find it instead of creating another.
                        objectSpace.CommitChanges();
                    }

                    e.ActionArguments.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, obj);
                    e.ActionArguments.ShowViewParameters.TargetWindow = TargetWindow.Current;
                    // Marking the event handled stops the default list view from opening.
                    e.Handled = true;
                }
            }
        }


        protected override void OnDeactivated() {
            base.OnDeactivated();

            Frame.GetController<ShowNavigationItemController>().CustomShowNavigationItem -=
                ShowNavigationItemController_CustomShowNavigationItem;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }
    }
}
