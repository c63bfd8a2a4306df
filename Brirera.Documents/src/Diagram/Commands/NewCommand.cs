/*
 * Toolbar commands for the diagram designer. Each is built around an IDiagramViewModel, supplies a
 * caption and an image name, and on Execute forwards to the view model method of the same name.
 * DiagramCommandBase gives every command one shared resource prefix, and each command adds its own
 * ImageName to it. Only SaveCommand makes its availability depend on state, through NeedSave; the
 * rest are always enabled.
 */
using Brirera.Documents.Interfaces;

namespace Brirera.Documents.Diagram.Commands
{
    #region :DiagramCommandBase
    /// <summary>
    /// Class DiagramCommandBase.
    /// </summary>
    public abstract class DiagramCommandBase : QuabeRa.Commands.CommandControl<IDiagramViewModel>
    {
        /// <summary>
        /// Derived commands act on the view model given here.
        /// </summary>
        public DiagramCommandBase(IDiagramViewModel source) : base(source)
        {
        }

        /// <summary>
        /// Resource prefix shared by every diagram command.
        /// </summary>
        protected override string ImageResourcePrefix => "Brirera.Documents.Images";
    }
    #endregion :DiagramCommandBase

    #region :NewCommand
    /// <summary>
    /// Class NewCommand.
    /// </summary>
    public class NewCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public NewCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "new"; }
        }

        public override string Caption
        {
            get { return "New"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Always true, so New stays available even while the current diagram has unsaved changes.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            // What happens to the current diagram and its object space is decided by the view
            // model's New.
            Control.New();
        }
    }
    #endregion :NewCommand

    #region :OpenCommand
    /// <summary>
    /// Class OpenCommand.
    /// </summary>
    public class OpenCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public OpenCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }


        public override string ImageName
        {
            get { return "open"; }
        }

        public override string Caption
        {
            get { return "Open"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Open is enabled unconditionally.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.Open();
        }
    }
    #endregion :OpenCommand

    #region :SaveCommand
    /// <summary>
    /// Class SaveCommand.
    /// </summary>
    public class SaveCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public SaveCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "save"; }
        }

        public override string Caption
        {
            get { return "Save"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Enabled only while the view model reports unsaved changes, so the command becomes
        /// unavailable as soon as NeedSave turns false.
        /// </summary>
        public override bool CanExecute()
        {
            return Control.NeedSave;
        }

        public override void Execute()
        {
            // Execute itself does not test NeedSave again.
            Control.Save();
        }
    }
    #endregion :SaveCommand

    #region :EditCommand
    /// <summary>
    /// Class EditCommand.
    /// </summary>
    public class EditCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public EditCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "edit"; }
        }

        public override string Caption
        {
            get { return "Edit"; }
        }

        #endregion public

        #endregion constructors

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.Edit();
        }
    }
    #endregion :EditCommand

    #region :SaveAsCommand
    /// <summary>
    /// Class SaveAsCommand.
    /// </summary>
    public class SaveAsCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public SaveAsCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "saveas"; }
        }

        public override string Caption
        {
            get { return "SaveAs"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Unlike Save, SaveAs is enabled even when there is nothing unsaved.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.SaveAs();
        }
    }
    #endregion :SaveAsCommand

    #region :PrintCommand
    /// <summary>
    /// Class PrintCommand.
    /// </summary>
    public class PrintCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public PrintCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "print"; }
        }

        public override string Caption
        {
            get { return "Print"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Print has no precondition here and reads nothing from the view model to decide.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.Print();
        }
    }
    #endregion :PrintCommand

    #region :DeleteCommand
    /// <summary>
    /// Class DeleteCommand.
    /// </summary>
    public class DeleteCommand : DiagramCommandBase
    {
        #region constructors

        #region public

        public DeleteCommand(IDiagramViewModel diagram) : base(diagram)
        {
        }

        public override string ImageName
        {
            get { return "delete"; }
        }

        public override string Caption
        {
            get { return "Delete"; }
        }

        #endregion public

        #endregion constructors

        /// <summary>
        /// Delete is enabled unconditionally, and the command adds no confirmation step of its own.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.Delete();
        }
    }
    #endregion :DeleteCommand

}
