/*
 * Backs a PDF viewer window. It holds one PDF object from a shared object space and the PdfViewer
 * that shows it, copying the object's Content bytes into the viewer on load and back out on save.
 * Content loads once both the object (set through the MVVM Parameter) and the viewer are present,
 * so either may be assigned first. Save and Delete commit the whole object space, then publish
 * events through EventPublisher. The XAF application used by Edit and QueryCanClose is fetched
 * lazily from the type repository.
 */
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Interfaces;
using DevExpress.Mvvm;
using DevExpress.XtraPdfViewer;
using System;
using System.IO;
using QuabeRa.Utils;
using QuabeRa.Core.Interfaces;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using QuabeRa.Commands.Interfaces;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Extensions;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;

namespace Brirera.Documents.ViewModels
{
    public class PdfViewModel : ViewModelBase, IUpdateUI, IPdfViewModel
    {
        private BrireraPdfObject pdfObject;
        private PdfViewer viewerControl;
        private XafApplication application;
        /// <summary>
        /// NeedSave returns true when this is set, alongside the viewer's file path and the object
        /// space state.
        /// </summary>
        private bool needSave;

        public event EventHandler UpdateUI;

        public PdfViewModel(IObjectSpace objectSpace)
        {
            ObjectSpace = objectSpace;
        }

        public IObjectSpace ObjectSpace { get; private set; }
        public BrireraPdfObject PdfObject
        {
            get
            {
                return pdfObject;
            }
            private set
            {
                // Reloads only when a different instance is assigned, so assigning the same object
                // again does not reload the viewer.
                if (pdfObject != value)
                {
                    pdfObject = value;
                    LoadContent();
                }
            }
        }
        public PdfViewer ViewerControl
        {
            get
            {
                return viewerControl;
            }
            set
            {
                // There is no equality check here, so assigning any viewer, even the same one,
                // reloads the stored content into it.
                viewerControl = value;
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
            // Does nothing until the object, its Content and the viewer are all present. A fresh
            // object with null Content leaves the viewer as it is.
            if (pdfObject != null && pdfObject.Content != null && viewerControl != null)
            {
                var stream = new MemoryStream(pdfObject.Content);
                viewerControl.LoadDocument(stream);
            }
        }
        public void Save()
        {
            // An unnamed object first gets the modal detail view, so a name can be entered before
            // the object is written.
            if (string.IsNullOrEmpty(PdfObject.Name))
            {
                Edit();
            }

            using (MemoryStream memStream = new MemoryStream())
            {
                // The viewer's current document is written out and replaces the object's stored
                // bytes.
                viewerControl.SaveDocument(memStream);
                pdfObject.Content = memStream.ToArray();
            }
            PdfObject.Save();
            // Commits every pending change in the shared object space, including edits accepted in
            // the Edit dialog, then announces the save.
            ObjectSpace.CommitChanges();
            EventPublisher.SendEvent(new SaveObjectEvent(PdfObject));
        }
        public void SaveAs()
        {
            using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                // The dialog offers only .pdf files. On cancel nothing is written, and the stored
                // object is never changed here.
                saveFileDialog.Filter = "PDF file (*.pdf)|*.pdf";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    viewerControl.SaveDocument(saveFileDialog.FileName);
                }
            }
        }
        public void New()
        {
            var os = TypeRepository.GetItem<IApplicationObjectSpace>().CreateObjectSpace();
            var app = TypeRepository.GetItem<IApplication>().Application;
            // The new object lives in its own object space and has the current object's runtime
            // type, so a subclass stays a subclass. It opens in a separate viewer window.
            var newPdfObject = (BrireraPdfObject)os.CreateObject(PdfObject.GetType());
            Brirera.Documents.Helper.PdfHelper.ShowDesigner(os, newPdfObject, app);
        }
        public void Edit()
        {
            DetailView detail = Application.CreateDetailView(ObjectSpace, PdfObject, false);
            detail.Caption = PdfObject.Name;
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
                // A non-empty file path reported by the viewer counts as unsaved work by itself,
                // checked before the flag and the object space.
                if (!string.IsNullOrEmpty(viewerControl.DocumentFilePath))
                {
                    return true;
                }
                if (needSave)
                {
                    return true;
                }
                // Uncommitted changes to the object in the shared object space, such as edits from
                // the Edit dialog, also count as unsaved.
                if (ObjectSpace.IsObjectToSave(PdfObject))
                {
                    return true;
                }
                return needSave;
            }
        }
        public void Delete()
        {
            if (XtraMessageBox.Show("Would you like to delete the current pdf?", "Delete Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                // The deleting event carries the object and is sent before the delete. The deleted
                // event is sent after the commit and carries only the type.
                EventPublisher.SendEvent(new DeletingObjectEvent(PdfObject));
                PdfObject.Delete();
                ObjectSpace.CommitChanges();
                EventPublisher.SendEvent(new DeletedObjectEvent(PdfObject.GetType()));
            }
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
            if (parameter.GetType().InheritsOrImplements(typeof(BrireraPdfObject)))
            {
                PdfObject = (BrireraPdfObject)parameter;
            }
        }
    }
}
