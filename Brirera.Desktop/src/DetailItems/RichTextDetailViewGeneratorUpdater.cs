using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.DetailItems
{
    /// <summary>
    /// Gives the detail view of a form one rich text item per static text of the form.
    /// </summary>
    public class RichTextDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
    {
        public override void UpdateNode(ModelNode node)
        {
            FormObject form = BannerDetailViewGeneratorUpdater.FindForm(node);
            if (form != null)
            {
                foreach (StaticTextObject text in form.StaticTexts)
                {
                    node.AddNode<IModelRichTextItem>(text.Oid.ToString()).Text = text.Text;
                }
            }
        }
    }
}
