using DevExpress.ExpressApp.Model;

namespace Brirera.Desktop.DetailItems
{
    public interface IModelBannerItem : IModelViewItem
    {
    }
}
