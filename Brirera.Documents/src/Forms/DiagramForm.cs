using Brirera.Documents.Diagram.Commands;
using Brirera.Documents.ViewModels;
using DevExpress.XtraDiagram;

namespace Brirera.Documents.Forms
{
    /// <summary>
    /// Window of one stored diagram: its diagram control, handed to the view model, under the
    /// toolbar of the diagram commands (New, Open, Save, Edit, Save As, Print, Delete).
    /// </summary>
    public class DiagramForm : DocumentForm
    {
        private readonly DiagramControl diagramControl;
        private DiagramViewModel viewModel;

        public DiagramForm() : this(new DiagramControl())
        {
        }

        private DiagramForm(DiagramControl diagramControl) : base("Diagram", diagramControl)
        {
            this.diagramControl = diagramControl;
        }

        public DiagramViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                if (viewModel != null)
                {
                    viewModel.UpdateUI -= ViewModel_UpdateUI;
                }
                viewModel = value;
                ClearCommands();
                if (viewModel != null)
                {
                    viewModel.DiagramControl = diagramControl;
                    viewModel.UpdateUI += ViewModel_UpdateUI;
                    foreach (DiagramCommandBase command in new DiagramCommandBase[] { new NewCommand(viewModel), new OpenCommand(viewModel), new SaveCommand(viewModel), new EditCommand(viewModel), new SaveAsCommand(viewModel), new PrintCommand(viewModel), new DeleteCommand(viewModel) })
                    {
                        AddCommand(command.Caption, command.Image, command.CanExecute, command.Execute);
                    }
                }
                RefreshCommands();
            }
        }

        protected override string DocumentName
        {
            get { return viewModel != null && viewModel.DiagramObject != null ? viewModel.DiagramObject.Name : null; }
        }

        protected override bool DocumentDeleted
        {
            get { return viewModel != null && viewModel.DiagramObject != null && viewModel.DiagramObject.IsDeleted; }
        }

        protected override bool QueryCanClose()
        {
            return viewModel == null || viewModel.QueryCanClose();
        }
    }
}
