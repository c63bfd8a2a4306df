/*
 * Contract that a diagram designer view model fulfils for the commands: the actions they forward
 * to, a NeedSave flag, a close check, and the object space, diagram record and diagram control it
 * works with.
 */
using DevExpress.ExpressApp;
using DevExpress.XtraDiagram;
using Brirera.Documents.BusinessObjects;

namespace Brirera.Documents.Interfaces
{
    public interface IDiagramViewModel
    {
        #region commands
        void New();
        void Open();
        /// <summary>
        /// Read by SaveCommand.CanExecute.
        /// </summary>
        bool NeedSave { get; }
        void Save();
        void Edit();
        void SaveAs();
        void Print();
        void Delete();
        #endregion commands
        bool QueryCanClose();
        #region properties
        IObjectSpace ObjectSpace { get; }
        BrireraDiagramObject DiagramObject { get; }
        DiagramControl DiagramControl { get; set; }
        #endregion
    }
}
