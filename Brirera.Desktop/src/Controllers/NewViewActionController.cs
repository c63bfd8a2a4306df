/*
 * Turns the new-object action on or off for each view, based on the form entry whose name matches
 * the view's object type. Popup forms hide it, and types with no matching form always get it
 * enabled under the empty key.
 */
#region Using Directives

using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class NewViewActionController : ViewActionController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            FormObject form = TypeRepository.GetItem<ISoftware>().Software.Forms.Where(c => c.GetName() == View.ObjectTypeInfo.Name).FirstOrDefault();
            if (form != null)
            {
                Frame.GetController<NewObjectViewController>().NewObjectAction.Active.SetItemValue("", IsVisible(form.FormType));
            }
            else
            {
                // No form entry: creating new objects is allowed unconditionally.
                Frame.GetController<NewObjectViewController>().NewObjectAction.Active.SetItemValue("", true);
            }
        }

        protected override bool IsVisible(FormObjectType formType)
        {
            if (formType == FormObjectType.PopupView)
                return false;
            return base.IsVisible(formType);
        }
    }
}
