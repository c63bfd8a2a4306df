/*
 * Detail view model item holding a hyperlink's URL and its displayed text.
 */
using DevExpress.ExpressApp.Model;

namespace Brirera.Desktop.DetailItems {
   public interface IBrandModelHyperlinkItem : IModelViewItem {
       string Url { get; set; }
       string Text { get; set; }
   }
}
