using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.DetailItems
{
    /// <summary>
    /// Gives the detail view of a form one hyperlink item per static hyperlink of the form, and the
    /// About view the help link that AboutViewController fills.
    /// </summary>
    public class HyperlinkDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
    {
        public override void UpdateNode(ModelNode node)
        {
            FormObject form = BannerDetailViewGeneratorUpdater.FindForm(node);
            if (form != null)
            {
                foreach (StaticHyperlinkObject hyperlink in form.Hyperlinks)
                {
                    IBrandModelHyperlinkItem item = node.AddNode<IBrandModelHyperlinkItem>(hyperlink.Oid.ToString());
                    item.Text = hyperlink.Caption;
                    item.Url = hyperlink.Url;
                }
            }
            else if (((IModelDetailView)node.Parent).ModelClass.TypeInfo.Type == typeof(AboutInfo))
            {
                node.AddNode<IBrandModelHyperlinkItem>("HelpHyperlink");
            }
        }
    }
}
