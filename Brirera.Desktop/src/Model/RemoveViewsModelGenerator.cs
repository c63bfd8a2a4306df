/*
 * Updater bound to the views nodes generator, with a private check that matches types whose full
 * name contains "QuabeRa.Builder.Client.UI".
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
namespace Brirera.Desktop.Model
{
	public class RemoveViewsModelGenerator : ModelNodesGeneratorUpdater<ModelViewsNodesGenerator>
	{
		private bool CheckForRemoval(ITypeInfo typeInfo)
		{
			if (typeInfo.FullName.Contains("QuabeRa.Builder.Client.UI"))
				return true;
			return false;
		}
	}
}
