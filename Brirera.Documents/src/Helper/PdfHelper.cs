/*
 * Opens a non-modal viewer window for one PDF object, backed by a view model that works in the
 * object space the caller passes in.
 */
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Documents.Helper
{
    public class PdfHelper
    {
        public static void ShowDesigner(IObjectSpace os, BrireraPdfObject data, XafApplication application)
        {
            var viewModel = new Brirera.Documents.ViewModels.PdfViewModel(os);
            // Setting Parameter runs the view model's OnParameterChanged, which adopts the object.
            viewModel.Parameter = data;
            PdfForm designerForm = new PdfForm();
            designerForm.ViewModel = viewModel;
            if (TypeRepository.GetItem<ISoftware>().Software.SoftwareInterface == SoftwareObject.DocumentInterface.Mdi)
            {
                // In MDI mode the main window's template must be a WinForms Form, or this cast
                // throws.
                designerForm.MdiParent = (System.Windows.Forms.Form)((WinApplication)application).MainWindow.Template;
            }
            designerForm.Show();
        }
    }
}
