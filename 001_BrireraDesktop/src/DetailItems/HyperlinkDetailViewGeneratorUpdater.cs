using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;

namespace Brirera.Desktop.DetailItems
{
    /// <summary>
    /// Registered as a model generator updater for detail view items; it adds no changes of its
    /// own.
    /// </summary>
    public class HyperlinkDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
    {

    }
}
