/*
 * When the software has the Reports addon and the version grants access to it, this creates a new
 * navigation item for the Reports view through ShowNavigationItemController, under the group name
 * "Reports" and with its own image. It then removes the generated Reports item whenever it exists,
 * so without the addon or access the entry disappears from navigation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using System.Collections.Generic;
using System.Linq;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Model
{
	public class NavigationReportModelGenerator : ModelNodesGeneratorUpdater<NavigationItemNodeGenerator>
	{
		public override void UpdateNode(DevExpress.ExpressApp.Model.Core.ModelNode node)
		{
			var reportsGroup = ((IModelRootNavigationItems)node).Items["Reports"];
			if (reportsGroup != null)
			{
				var reportsItem = reportsGroup.Items["Reports"];
				var addon = TypeRepository.GetItem<ISoftware>().Software.Addons.FirstOrDefault(c => c.Addon == SoftwareComponent.Reports);
				if (addon != null && reportsItem != null)
				{
					if (QuabeRa.Utils.TypeRepository.GetItem<IVersion>().HasAccess(SoftwareComponent.Reports))
					{
						var reportsNavigationItem = ShowNavigationItemController.GenerateNavigationItem(node.Application, new ViewShortcut(reportsItem.View.Id, null), "Reports");
						reportsNavigationItem.ImageName = "TigerReportObject";
					}
				}
				// Removal comes after generation because the new item takes its view id from this
				// node.
				if (reportsItem != null)
					reportsItem.Remove();
			}
		}
	}
}
