/*
 * Routes creating and opening items in the PDF list view to the PDF designer instead of the
 * standard detail view, and refreshes the list after saves and deletes. Handlers on the frame's
 * NewObjectViewController and ListViewProcessCurrentObjectController, along with the event
 * listener registration, are attached in OnActivated and removed in OnDeactivated as matching
 * pairs. Each UI path passes a PDF object together with its owning object space to
 * PdfHelper.ShowDesigner.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using QuabeRa.Utils.Events;
using QuabeRa.Utils.Extensions;
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Helper;

namespace Brirera.Documents.Controllers
{
    public partial class PdfListViewController : ViewController, IEventListener<SaveObjectEvent>, IEventListener<DeletedObjectEvent>
    {
        private NewObjectViewController newObjectViewController;
        /// <summary>
        /// Stored so the handler can be removed from this very controller when the view
        /// deactivates.
        /// </summary>
        private ListViewProcessCurrentObjectController processCurrentObjectController;

        public PdfListViewController()
        {
            InitializeComponent();

            // The controller activates only for list views of PDF objects and their descendants.
            TargetObjectType = typeof(BrireraPdfObject);
            TargetViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            newObjectViewController = Frame.GetController<NewObjectViewController>();
            if (newObjectViewController != null)
            {
                newObjectViewController.ObjectCreating += newObjectViewController_ObjectCreating;
            }
            processCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
            if (processCurrentObjectController != null)
            {
                processCurrentObjectController.CustomProcessSelectedItem += processCurrentObjectController_CustomProcessSelectedItem;
            }
            EventPublisher.RegisterListener(this);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (newObjectViewController != null)
            {
                newObjectViewController.ObjectCreating -= newObjectViewController_ObjectCreating;
                newObjectViewController = null;
            }
            if (processCurrentObjectController != null)
            {
                processCurrentObjectController.CustomProcessSelectedItem -= processCurrentObjectController_CustomProcessSelectedItem;
                processCurrentObjectController = null;
            }
            EventPublisher.UnregisterListener(this);
        }

        private void newObjectViewController_ObjectCreating(object sender, ObjectCreatingEventArgs e)
        {
            // Outside lookup windows and lookup editors, a non-cancelled request for a PDF type is
            // taken over here; in lookups the default creation is kept for picking a value.
            if (!e.Cancel && typeof(BrireraPdfObject).IsAssignableFrom(e.ObjectType) && Frame.Context != TemplateContext.LookupControl && Frame.Context != TemplateContext.LookupWindow)
            {
                // Setting ShowDetailView to false and supplying NewObject replaces the default
                // flow, so the designer is the only editor of the new object.
                e.ShowDetailView = false;
                var pdfObject = (BrireraPdfObject)e.ObjectSpace.CreateObject(e.ObjectType);
                e.NewObject = pdfObject;
                ShowDesigner(pdfObject, e.ObjectSpace);
            }
        }
        void processCurrentObjectController_CustomProcessSelectedItem(object sender, CustomProcessListViewSelectedItemEventArgs e)
        {
            if (!e.Handled && Frame.Context != TemplateContext.LookupControl && Frame.Context != TemplateContext.LookupWindow)
            {
                // Handled suppresses the default opening of the selected row.
                e.Handled = true;
                // A separate object space, with the row fetched into it by GetObject, keeps the
                // designer's edits apart from the objects the list shows.
                var space = Application.CreateObjectSpace(typeof(BrireraPdfObject));
                var pdfObject = (BrireraPdfObject)space.GetObject(View.CurrentObject);
                ShowDesigner(pdfObject, space);
            }
        }

        private void ShowDesigner(BrireraPdfObject pdfObject, IObjectSpace objectSpace)
        {
            PdfHelper.ShowDesigner(objectSpace, pdfObject, Application);
        }

        public void Handle(SaveObjectEvent message)
        {
            if (message.ObjectType == TargetObjectType || message.ObjectType.InheritsOrImplements(TargetObjectType))
            {
                ObjectSpace.Refresh();
            }
        }

        public void Handle(DeletedObjectEvent message)
        {
            // Delete events for the target type, or for any type that inherits or implements it,
            // trigger a reload, so removed rows drop out of the list.
            if (message.ObjectType == TargetObjectType || message.ObjectType.InheritsOrImplements(TargetObjectType))
            {
                ObjectSpace.Refresh();
            }
        }
    }
}
