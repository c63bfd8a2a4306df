// Stand-in for QuabeRa.Desktop.Common (the desktop editors module and its factories).
using QuabeRa.Core.Interfaces;

namespace QuabeRa.Desktop.Common
{
    /// <summary>
    /// The module of the maker's desktop editors; the stand-in's views use the framework's own.
    /// </summary>
    public class EditorsModule : DevExpress.ExpressApp.ModuleBase
    {
    }
}

namespace QuabeRa.Desktop.Common.Factory
{
    /// <summary>
    /// The maker's property editor factory (registered as the service; its editors are the framework's).
    /// </summary>
    public class PropertyEditorFactory : IPropertyEditorFactory
    {
    }

    public class ListViewFactory : IListViewFactory
    {
    }
}
