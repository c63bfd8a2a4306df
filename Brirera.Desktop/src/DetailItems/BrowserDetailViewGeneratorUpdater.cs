using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using QuabeRa.Core.BusinessObjects;
namespace Brirera.Desktop.DetailItems
{
	/// <summary>
	/// Gives the detail view of a form one browser item per browser object of the form.
	/// </summary>
	public class BrowserDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
	{
		public override void UpdateNode(ModelNode node)
		{
			FormObject form = BannerDetailViewGeneratorUpdater.FindForm(node);
			if (form != null)
			{
				foreach (BrowserObject browser in form.Browser)
				{
					node.AddNode<IModelBrowserItem>(browser.Oid.ToString()).Url = browser.Url;
				}
			}
		}
	}
}
