/*
 * Replaces the generated My Details, role list and user list navigation items in the Default group
 * with new items under the Security group, made through ShowNavigationItemController. The new
 * items are created only when the software has the Security addon and the version grants access to
 * it. The old items are removed whenever they exist, so without the addon or access these entries
 * disappear from navigation. Each of the three items is handled on its own, so a missing one
 * doesn't stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Model
{
	public class NavigationSecurityModelGenerator : ModelNodesGeneratorUpdater<NavigationItemNodeGenerator>
	{
		public override void UpdateNode(DevExpress.ExpressApp.Model.Core.ModelNode node)
		{
			var defaultGroup = ((IModelRootNavigationItems)node).Items["Default"];
			if (defaultGroup != null)
			{
				var myDetails = defaultGroup.Items["MyDetails"];
				var role = defaultGroup.Items["Role_ListView"];
				var user = defaultGroup.Items["User_ListView"];
				var addon = TypeRepository.GetItem<ISoftware>().Software.Addons.FirstOrDefault(c => c.Addon == SoftwareComponent.Security);
				if (addon != null)
				{
					if (TypeRepository.GetItem<IVersion>().HasAccess(SoftwareComponent.Security))
					{
						if (myDetails != null)
						{
							var myDetailNavigationItem = ShowNavigationItemController.GenerateNavigationItem(node.Application, new ViewShortcut(myDetails.View.Id, null), "Security");
							myDetailNavigationItem.ImageName = "TigerMydetail";
							myDetailNavigationItem.Caption = "My Detail";
							// Index 0 puts My Detail first in its group; the role and user items
							// get no index and keep their default order.
							myDetailNavigationItem.Index = 0;
						}
						if (role != null)
							ShowNavigationItemController.GenerateNavigationItem(node.Application, new ViewShortcut(role.View.Id, null), "Security");
						if (user != null)
							ShowNavigationItemController.GenerateNavigationItem(node.Application, new ViewShortcut(user.View.Id, null), "Security");
					}
				}
				// Removal comes last because the new items take their view ids from these nodes.
				if (myDetails != null)
					myDetails.Remove();
				if (role != null)
					role.Remove();
				if (user != null)
					user.Remove();
			}
		}
	}
}
