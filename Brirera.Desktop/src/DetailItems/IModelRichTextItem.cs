/*
 * Detail view model item that carries the text of a rich text item.
 */
using DevExpress.ExpressApp.Model;

namespace Brirera.Desktop.DetailItems
{
    public interface IModelRichTextItem : IModelViewItem
    {
        string Text { get; set; }
    }
}
