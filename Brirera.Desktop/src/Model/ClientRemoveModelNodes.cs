/*
 * Hides parts of the XAF application model from the model editor by adding attributes through the
 * types info of the model interfaces. EditModelNodeSettings keeps the types info and the
 * IModelApplication type info and offers one protected step per node to hide.
 * ClientRemoveModelNodes.UpdateModel runs a fixed selection of these steps. Most steps add
 * BrowsableAttribute(false) to one named model member. RemoveAllNonGeneratedViews instead hides at
 * design time every view type that lacks GeneratedClassAttribute.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Validation;
using DevExpress.Xpo;
using System.ComponentModel;
using QuabeRa.Core.Attributes;
namespace Brirera.Desktop.Model
{
	public abstract class EditModelNodeSettings
	{
		private ITypesInfo typesInfo;
		private ITypeInfo modelInfo;
		public EditModelNodeSettings(ITypesInfo typesInfo)
		{
			this.typesInfo = typesInfo;
			// This is cached for SetBrowsableAttribute. RemoveViews, RemoveOptions and
			// RemoveViewItems look the same type up again instead.
			modelInfo = typesInfo.FindTypeInfo(typeof(IModelApplication));
		}
		protected void RemoveBONode()
		{
		}
		protected void RemoveActions()
		{
			SetBrowsableAttribute("ActionDesign", false);
		}
		protected void RemoveCreatableItems()
		{
			IMemberInfo memberInfo = typesInfo.FindTypeInfo(typeof(IModelApplicationCreatableItems)).FindMember("CreatableItems");
			memberInfo.AddAttribute(new BrowsableAttribute(false));
		}
		protected void RemoveViews()
		{
			IMemberInfo memberInfo = typesInfo.FindTypeInfo(typeof(IModelApplication)).FindMember("Views");
			memberInfo.AddAttribute(new BrowsableAttribute(false));
		}
		protected void RemoveOptions()
		{
			IMemberInfo memberInfo = typesInfo.FindTypeInfo(typeof(IModelApplication)).FindMember("Options");
			memberInfo.AddAttribute(new BrowsableAttribute(false));
		}
		protected void RemoveImageSources()
		{
			SetBrowsableAttribute("ImageSources", false);
		}
		protected void RemoveValidation()
		{
			IMemberInfo memberInfo = typesInfo.FindTypeInfo(typeof(IModelApplicationValidation)).FindMember("Validation");
			memberInfo.AddAttribute(new BrowsableAttribute(false));
		}
		protected void RemoveViewItems()
		{
			IMemberInfo memberInfo = typesInfo.FindTypeInfo(typeof(IModelApplication)).FindMember("ViewItems");
			memberInfo.AddAttribute(new BrowsableAttribute(false));
		}

		protected void RemoveAllNonGeneratedViews()
		{
			var views = typesInfo.FindTypeInfo(typeof(IModelApplication)).FindMember("Views");
			// This walks the members of the type of the Views member and tags each member's type
			// rather than the member itself.
			foreach (var view in views.MemberTypeInfo.Members)
			{
				if (view.MemberTypeInfo.FindAttribute<GeneratedClassAttribute>() == null)
					view.MemberTypeInfo.AddAttribute(new MemberDesignTimeVisibilityAttribute(false));
			}
		}
		private void SetBrowsableAttribute(string nodeName, bool value)
		{
			IMemberInfo memberInfo = modelInfo.FindMember(nodeName);
			memberInfo.AddAttribute(new BrowsableAttribute(value));
		}
	}

	public class ClientRemoveModelNodes : EditModelNodeSettings
	{
		public ClientRemoveModelNodes(ITypesInfo typesInfo) : base(typesInfo) { }
		/// <summary>
		/// RemoveViews and RemoveOptions are not called, so the Views and Options nodes stay
		/// browsable. RemoveBONode has an empty body and changes nothing.
		/// </summary>
		public void UpdateModel()
		{
			RemoveActions();
			RemoveBONode();
			RemoveCreatableItems();
			RemoveImageSources();
			RemoveAllNonGeneratedViews();
			RemoveViewItems();
			RemoveValidation();
		}
	}
}
