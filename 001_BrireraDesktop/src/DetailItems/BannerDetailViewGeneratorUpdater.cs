using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
namespace Brirera.Desktop.DetailItems
{
	/// <summary>
	/// Updater bound to the detail-view items generator.
	/// </summary>
	public class BannerDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
	{
	}
}
