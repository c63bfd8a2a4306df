/*
 * Backs a diagram editor. It holds one diagram object from a shared object space and the
 * DiagramControl that shows it, copying the object's Content bytes into the control on load and
 * back out on save. Content loads once both the object (set through the MVVM Parameter) and the
 * control are present, so either may be assigned first. Save and Delete commit the whole object
 * space, then publish events through EventPublisher. The XAF application used by Edit and
 * QueryCanClose is fetched lazily from the type repository.
 */
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Interfaces;
using DevExpress.Mvvm;
using DevExpress.XtraDiagram;
using System;
using System.IO;
using QuabeRa.Utils;
using QuabeRa.Core.Interfaces;
using DevExpress.ExpressApp;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using QuabeRa.Commands.Interfaces;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Extensions;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.SystemModule;

namespace Brirera.Documents.ViewModels
{
    public class DiagramViewModel : ViewModelBase, IUpdateUI, IDiagramViewModel
    {
        private BrireraDiagramObject diagramObject;
        private DiagramControl diagramControl;
        private XafApplication application;
        /// <summary>
        /// NeedSave returns this when neither the control nor the object space reports changes.
        /// </summary>
        private bool needSave;

        public event EventHandler UpdateUI;

        public DiagramViewModel(IObjectSpace objectSpace)
        {
            ObjectSpace = objectSpace;
        }

        public IObjectSpace ObjectSpace { get; private set; }
        public BrireraDiagramObject DiagramObject
        {
            get
            {
                return diagramObject;
            }
            private set
            {
                // Reloads only when a different instance is assigned, so assigning the same object
                // again keeps the edits in the control.
                if (diagramObject != value)
                {
                    diagramObject = value;
                    LoadContent();
                }
            }
        }
        public DiagramControl DiagramControl
        {
            get
            {
                return diagramControl;
            }
            set
            {
                diagramControl = value;
                // There is no equality check here, so assigning any control, even the same one,
                // reloads the stored content into it.
                LoadContent();
            }
        }
        private XafApplication Application
        {
            get
            {
                // Resolved on first use and cached, because the constructor receives only the
                // object space.
                if (application == null)
                {
                    application = TypeRepository.GetItem<IApplication>().Application;
                }
                return application;
            }
        }
        public void LoadContent()
        {
            // Does nothing until the object, its Content and the control are all present. A fresh
            // object with null Content leaves the control as it is.
            if (diagramObject != null && diagramObject.Content != null && diagramControl != null)
            {
                var stream = new MemoryStream(diagramObject.Content);
                diagramControl.LoadDocument(stream);
            }
        }
        public void Save()
        {
            // An unnamed object first gets the modal detail view, so a name can be entered before
            // the object is written.
            if (string.IsNullOrEmpty(DiagramObject.Name))
            {
                Edit();
            }

            using (MemoryStream memStream = new MemoryStream())
            {
                // The control's current document is serialized and replaces the object's stored
                // bytes.
                diagramControl.SaveDocument(memStream);
                diagramObject.Content = memStream.ToArray();
            }
            diagramObject.Save();
            // Commits every pending change in the shared object space, including edits accepted in
            // the Edit dialog, then announces the save.
            ObjectSpace.CommitChanges();
            EventPublisher.SendEvent(new SaveObjectEvent(diagramObject));
        }
        public void SaveAs()
        {
            // Writes to a file chosen in the control's own dialog. The stored object is not
            // changed.
            diagramControl.SaveFileAs();
        }
        public void Open()
        {
            diagramControl.OpenFile();
        }
        public void New()
        {
            var os = TypeRepository.GetItem<IApplicationObjectSpace>().CreateObjectSpace();
            var app = TypeRepository.GetItem<IApplication>().Application;
            // The new object lives in its own object space and has the current object's runtime
            // type, so a subclass stays a subclass. It opens in a separate designer.
            var newDiagramObject = (BrireraDiagramObject)os.CreateObject(DiagramObject.GetType());
            Brirera.Documents.Helper.DiagramHelper.ShowDesigner(os, newDiagramObject, app);
        }
        public void Edit()
        {
            DetailView detail = Application.CreateDetailView(ObjectSpace, DiagramObject, false);
            detail.Caption = DiagramObject.Name;
            ShowViewParameters parameters = new ShowViewParameters(detail);
            parameters.TargetWindow = TargetWindow.NewModalWindow;
            parameters.Context = TemplateContext.PopupWindow;
            DialogController controller = Application.CreateController<DialogController>();
            // Accepting the dialog does not commit, so its edits stay pending in the shared object
            // space until Save commits them.
            controller.SaveOnAccept = false;
            parameters.Controllers.Add(controller);
            Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
        }
        public bool NeedSave
        {
            get
            {
                // Counts as unsaved if the control reports changes or the object has uncommitted
                // changes in the object space.
                if (diagramControl.HasChanges || ObjectSpace.IsObjectToSave(DiagramObject))
                {
                    return true;
                }
                return needSave;
            }
        }
        public void Delete()
        {
            if (XtraMessageBox.Show("Would you like to delete the current diagram?", "Delete Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                // The deleting event carries the object and is sent before the delete. The deleted
                // event is sent after the commit and carries only the type.
                EventPublisher.SendEvent(new DeletingObjectEvent(DiagramObject));
                DiagramObject.Delete();
                ObjectSpace.CommitChanges();
                EventPublisher.SendEvent(new DeletedObjectEvent(DiagramObject.GetType()));
            }
        }
        public void Print()
        {
            DiagramControl.Print();
        }
        public bool QueryCanClose()
        {
            // Cancel keeps the window open. Yes saves before closing. Any other answer closes
            // without saving.
            ConfirmationResult result = Application.AskConfirmation(ConfirmationType.NeedSaveChanges);
            if (result == ConfirmationResult.Cancel)
            {
                return false;
            }
            if (result == ConfirmationResult.Yes)
            {
                Save();
            }
            return true;
        }
        protected override void OnParameterChanged(object parameter)
        {
            // A parameter of any other type is ignored, and the current object stays.
            if (parameter.GetType().InheritsOrImplements(typeof(BrireraDiagramObject)))
            {
                DiagramObject = (BrireraDiagramObject)parameter;
            }
        }
    }
}
