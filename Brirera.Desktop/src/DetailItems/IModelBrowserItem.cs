/*
 * Detail view model item that carries a single URL setting.
 */
using DevExpress.ExpressApp.Model;

namespace Brirera.Desktop.DetailItems
{
    public interface IModelBrowserItem : IModelViewItem
    {
        string Url { get; set; }
    }
}
