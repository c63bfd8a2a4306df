/*
 * Turns the clone action on or off for each view, based on the form entry whose name matches the
 * view's object type. A matched form is checked through IsVisible. A type with no form entry is
 * enabled unless it carries NonCloneableAttribute.
 */
#region Using Directives

using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.Persistent.Base;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class CloneViewActionController : ViewActionController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            // The first form whose GetName equals the type name wins; no match gives null.
            FormObject form = TypeRepository.GetItem<ISoftware>().Software.Forms.Where(c => c.GetName() == View.ObjectTypeInfo.Name).FirstOrDefault();
            if (form != null)
            {
                // Stored under the empty key, so this value replaces any earlier one set under
                // that same key. Popup views get false.
                Frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.SetItemValue("", IsVisible(form.FormType));
            }
            else
            {
                // With NonCloneableAttribute present and no form entry, the action's state is left
                // unchanged.
                if (View.ObjectTypeInfo.FindAttribute<NonCloneableAttribute>() == null)
                    Frame.GetController<CloneObjectViewController>().CloneObjectAction.Active.SetItemValue("", true);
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
