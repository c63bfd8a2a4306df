/*
 * Turns the Save and Close and Save and New actions on or off for each view, based on the form
 * entry whose name matches the view's object type. Both actions always get the same value. Popup
 * forms hide them, and types with no form entry get them enabled. The plain Save action is not
 * touched here.
 */
#region Using Directives

using System.Linq;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.Base;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class SaveViewActionController : ViewActionController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            FormObject form = TypeRepository.GetItem<ISoftware>().Software.Forms.Where(c => c.GetName() == View.ObjectTypeInfo.Name).FirstOrDefault();
            if (form != null)
            {
                // IsVisible is called once per action, and both calls get the same form type, so
                // the two results always agree.
                Frame.GetController<WinModificationsController>().SaveAndCloseAction.Active.SetItemValue("", IsVisible(form.FormType));
                Frame.GetController<WinModificationsController>().SaveAndNewAction.Active.SetItemValue("", IsVisible(form.FormType));
            }
            else
            {
                Frame.GetController<WinModificationsController>().SaveAndCloseAction.Active.SetItemValue("", true);
                Frame.GetController<WinModificationsController>().SaveAndNewAction.Active.SetItemValue("", true);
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
