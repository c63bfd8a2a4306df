/*
 * Shows one PDF: a single PdfViewer fills the window and is handed to whichever view model is
 * assigned, whose five commands become the toolbar buttons. Assigning ViewModel rewires its
 * UpdateUI event, rebuilds the buttons and refreshes them. The name, deleted state and close check
 * come from the view model, and each gives a neutral answer when the view model or its PdfObject
 * is null.
 */
using Brirera.Documents.Pdf.Commands;
using Brirera.Documents.ViewModels;
using DevExpress.XtraPdfViewer;

namespace Brirera.Documents.Forms
{
    /// <summary>
    /// Window of one stored PDF: its viewer, handed to the view model, under the toolbar of the PDF
    /// commands (New, Save, Edit, Save As, Delete).
    /// </summary>
    public class PdfForm : DocumentForm
    {
        private readonly PdfViewer viewer;
        private PdfViewModel viewModel;

        public PdfForm() : this(new PdfViewer())
        {
        }

        /// <summary>
        /// The public constructor creates the viewer here, so the same instance is both the base's
        /// filling control and the field given to view models.
        /// </summary>
        private PdfForm(PdfViewer viewer) : base("PDF", viewer)
        {
            this.viewer = viewer;
        }

        public PdfViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                if (viewModel != null)
                {
                    // Detaching first stops a replaced view model from refreshing this form.
                    viewModel.UpdateUI -= ViewModel_UpdateUI;
                }
                viewModel = value;
                // Emptied even when value is null, so a form without a view model shows no
                // buttons.
                ClearCommands();
                if (viewModel != null)
                {
                    viewModel.ViewerControl = viewer;
                    viewModel.UpdateUI += ViewModel_UpdateUI;
                    foreach (PdfCommandBase command in new PdfCommandBase[] { new NewCommand(viewModel), new SaveCommand(viewModel), new EditCommand(viewModel), new SaveAsCommand(viewModel), new DeleteCommand(viewModel) })
                    {
                        AddCommand(command.Caption, command.Image, command.CanExecute, command.Execute);
                    }
                }
                RefreshCommands();
            }
        }

        protected override string DocumentName
        {
            get { return viewModel != null && viewModel.PdfObject != null ? viewModel.PdfObject.Name : null; }
        }

        protected override bool DocumentDeleted
        {
            get { return viewModel != null && viewModel.PdfObject != null && viewModel.PdfObject.IsDeleted; }
        }

        protected override bool QueryCanClose()
        {
            return viewModel == null || viewModel.QueryCanClose();
        }
    }
}
