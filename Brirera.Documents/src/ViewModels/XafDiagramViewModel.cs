using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.XtraDiagram;
using DevExpress.XtraEditors;
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Helper;
using Brirera.Documents.Interfaces;
using System.IO;
using System.Windows.Forms;
using TigerSoftware.Data.Interfaces;
using TigerSoftware.ModuleBase.Interfaces;
using TigerSoftware.ModuleBase.ViewModels;
using TigerSoftware.Utils.Repository;
using TigerSoftware.Utils.Extensions;

namespace Brirera.Documents.ViewModels {
    /// <summary>
    /// Binds a BrireraDiagramObject to a DiagramControl and stores the diagram as a byte array in
    /// its Content property.
    /// </summary>
    public class XafDiagramViewModel : DocumentBaseViewModel, IDiagramViewModel {
        private IObjectSpace objectSpace;
        private XafApplication application;
        private DiagramControl diagramControl;
        private bool needSave;
        
        public XafDiagramViewModel(BrireraDiagramObject diagram, IObjectSpace objectSpace, XafApplication application) {
            base.ViewModelObject = diagram;
            
            this.objectSpace = objectSpace;
            this.application = application;
        }

        private BrireraDiagramObject DiagramData {
            get { return (BrireraDiagramObject)ViewModelObject; }
        }

        public DiagramControl DiagramControl {
            get { return diagramControl; }
            // Setting the control loads the stored content at once, so the view model must already
            // hold its diagram.
            set {
                diagramControl = value;
                LoadContent();
            }
        }

        /// <summary>
        /// Load diagram data
        /// </summary>
        public void LoadContent() {
            // Nothing is loaded when Content is null or no control is attached yet, which leaves
            // the control as it was.
            if (DiagramData.Content != null && diagramControl != null) {
                var stream = new MemoryStream(DiagramData.Content);
                diagramControl.LoadDocument(stream);
            }
        }

        /// <summary>
        /// Save diagram data
        /// </summary>
        public override void Save() {
            //if the design has no name then ask it, and save nothing when that is cancelled
            if (string.IsNullOrEmpty(DiagramData.Name) && !Edit())
                return;
            //use memorystream to get the diagram content
            using (var stream = new MemoryStream()) {
                //save all data of document into the stream
                diagramControl.SaveDocument(stream);
                //store the data into the diagram object
                DiagramData.Content = stream.ToArray();
            }
            //save the diagram object by its object space
            DiagramData.SaveChanges(true);
        }

        /// <summary>
        /// Save diagram data in the local file system
        /// </summary>
        public void SaveAs() {
            // Writes only to a local file; the database copy changes only through Save.
            diagramControl.SaveFileAs();
        }

        /// <summary>
        /// Load data from the local file system
        /// </summary>
        public void Open() {
            diagramControl.OpenFile();
        }

        /// <summary>
        /// New diagram
        /// </summary>
        public void New() {
            // Opens the new diagram in its own object space, so saving or discarding it leaves the
            // current one untouched.
            var newObjectSpace = TypeRepository.GetItem<IApplicationObjectSpace>().CreateObjectSpace(DiagramData.GetType());
            var app = TypeRepository.GetItem<IApplication>().Application as WinApplication;
            DiagramHelper.ShowDesigner((BrireraDiagramObject)newObjectSpace.CreateObject(DiagramData.GetType()), newObjectSpace, app);
        }

        /// <summary>
        /// Editing diagram properties
        /// </summary>
        public override bool Edit() {
            var accepted = false;
            var detailView = application.CreateDetailView(objectSpace, DiagramData, false);
            detailView.Caption = DiagramData.Name;
            var showViewParameters = new ShowViewParameters(detailView) {
                TargetWindow = TargetWindow.NewModalWindow,
                Context = TemplateContext.PopupWindow
            };
            
            var dialogController = application.CreateController<DialogController>();
            // The dialog never commits; accepting only edits the object in memory, and Save
            // persists it later.
            dialogController.SaveOnAccept = false;
            // The modal window blocks in ShowView, so accepted already holds the user's choice
            // when it is returned.
            dialogController.AcceptAction.Executed += (s, e) => accepted = true;
            showViewParameters.Controllers.Add(dialogController);
            application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
            return accepted;
        }

        public override bool NeedSave {
            get {
                // Unsaved shape edits or unsaved property edits each count as pending changes.
                if (diagramControl.HasChanges || objectSpace.IsObjectToSave(DiagramData))
                    return true;
                return needSave;
            }
        }
        
        public override void Delete() {
            if (XtraMessageBox.Show("Would you like to delete the current diagram?", "Delete Confirmation",
                MessageBoxButtons.YesNo) == DialogResult.Yes) {
                // Only marks the object deleted; the next call commits the deletion.
                DiagramData.DeleteObject();
                DiagramData.SaveChanges(true);
            }
        }

        public void Print() {
            DiagramControl.Print();
        }

        protected override void OnParameterChanged(object parameter) {
            // The parameter must be non-null; any other type is ignored and the current diagram
            // stays.
            if (parameter.GetType().InheritsOrImplements(typeof(BrireraDiagramObject)))
                ViewModelObject = (BrireraDiagramObject)parameter;
        }

        protected override Type GetObjectType() {
            return typeof(BrireraDiagramObject);
        }
    }
}
