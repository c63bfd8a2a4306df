/*
 * Changes the generated root navigation node so that navigation shows as an accordion without item
 * images; the cast assumes the node it receives is IModelRootNavigationItems.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Model.Core;

namespace Brirera.Desktop.Model
{
    public class NavigationStyleGenerator : ModelNodesGeneratorUpdater<NavigationItemNodeGenerator>

    {

        public override void UpdateNode(ModelNode node)

        {           

            IModelRootNavigationItems model = (IModelRootNavigationItems)node;

            model.NavigationStyle = DevExpress.ExpressApp.Templates.ActionContainers.NavigationStyle.Accordion;
            
            model.ShowImages = false;

        }

    }

}
