using System;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Helpers;
namespace Brirera.Desktop.DetailItems
{
	/// <summary>
	/// Gives the detail view of a form that has static images one banner item showing them.
	/// </summary>
	public class BannerDetailViewGeneratorUpdater : ModelNodesGeneratorUpdater<ModelDetailViewItemsNodesGenerator>
	{
		public override void UpdateNode(ModelNode node)
		{
			FormObject form = FindForm(node);
			if (form != null && form.StaticImages.Count > 0)
			{
				node.AddNode<IModelBannerItem>("Banner");
			}
		}

		/// <summary>
		/// The form whose generated class the detail view of these items shows, or null.
		/// </summary>
		internal static FormObject FindForm(ModelNode items)
		{
			Type type = ((IModelDetailView)items.Parent).ModelClass.TypeInfo.Type;
			FormObject form = SoftwareTypeHelper.GetSoftwareForm(type);
			return form != null && SoftwareTypeHelper.GetObjectType(form) == type ? form : null;
		}
	}
}
