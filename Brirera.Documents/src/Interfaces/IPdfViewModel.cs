/*
 * Contract for the PDF designer's view model: the diagram one without Open and Print, exposing a
 * PdfObject and a PdfViewer instead.
 */
using DevExpress.ExpressApp;
using DevExpress.XtraPdfViewer;
using Brirera.Documents.BusinessObjects;

namespace Brirera.Documents.Interfaces
{
    public interface IPdfViewModel
    {
        #region commands
        void New();
        bool NeedSave { get; }
        void Save();
        void Edit();
        void SaveAs();
        void Delete();
        #endregion commands
        bool QueryCanClose();
        #region properties
        IObjectSpace ObjectSpace { get; }
        BrireraPdfObject PdfObject { get; }
        PdfViewer ViewerControl { get; set; }
        #endregion
    }
}
