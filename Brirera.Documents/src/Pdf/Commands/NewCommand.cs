/*
 * Toolbar commands for the PDF designer. Each is bound to an IPdfViewModel and forwards Execute to
 * the method of the same name. PdfCommandBase shares one image resource prefix across all of them.
 * The set mirrors the diagram commands without Open and Print, and again only Save depends on
 * state.
 */
using Brirera.Documents.Interfaces;

namespace Brirera.Documents.Pdf.Commands
{
    #region :PdfCommandBase
    /// <summary>
    /// Class PdfCommandBase.
    /// </summary>
    public abstract class PdfCommandBase : QuabeRa.Commands.CommandControl<IPdfViewModel>
    {
        /// <summary>
        /// Derived commands act on the view model given here.
        /// </summary>
        public PdfCommandBase(IPdfViewModel source) : base(source)
        {
        }

        /// <summary>
        /// Same prefix as the diagram commands, so both sets of commands draw on a single resource
        /// prefix.
        /// </summary>
        protected override string ImageResourcePrefix => "Brirera.Documents.Images";
    }
    #endregion :PdfCommandBase

    #region :NewCommand
    /// <summary>
    /// Class NewCommand.
    /// </summary>
    public class NewCommand : PdfCommandBase
    {
        #region constructors

        #region public

        public NewCommand(IPdfViewModel pdf) : base(pdf)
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
        /// New is offered at all times, and the command does not consult NeedSave before running.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            Control.New();
        }
    }
    #endregion :NewCommand

    #region :SaveCommand
    /// <summary>
    /// Class SaveCommand.
    /// </summary>
    public class SaveCommand : PdfCommandBase
    {
        #region constructors

        #region public

        public SaveCommand(IPdfViewModel pdf) : base(pdf)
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
        /// Tied to NeedSave: with nothing to save the command is unavailable, and it becomes
        /// available again once the view model reports a change.
        /// </summary>
        public override bool CanExecute()
        {
            return Control.NeedSave;
        }

        /// <summary>
        /// Execute does not re-check NeedSave itself.
        /// </summary>
        public override void Execute()
        {
            Control.Save();
        }
    }
    #endregion :SaveCommand

    #region :EditCommand
    /// <summary>
    /// Class EditCommand.
    /// </summary>
    public class EditCommand : PdfCommandBase
    {
        #region constructors

        #region public

        public EditCommand(IPdfViewModel pdf) : base(pdf)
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

        /// <summary>
        /// Edit is always enabled.
        /// </summary>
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
    public class SaveAsCommand : PdfCommandBase
    {
        #region constructors

        #region public

        public SaveAsCommand(IPdfViewModel pdf) : base(pdf)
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
        /// SaveAs stays enabled even when NeedSave is false, so it can run with no pending changes.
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

    #region :DeleteCommand
    /// <summary>
    /// Class DeleteCommand.
    /// </summary>
    public class DeleteCommand : PdfCommandBase
    {
        #region constructors

        #region public

        public DeleteCommand(IPdfViewModel pdf) : base(pdf)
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
        /// Deletion is offered unconditionally, and the command adds no confirmation step.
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
