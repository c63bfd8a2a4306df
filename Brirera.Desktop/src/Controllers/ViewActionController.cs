/*
 * Base class for the action controllers: IsVisible decides, from a form's type, whether a standard
 * action stays active.
 */
#region Using Directives

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    public class ViewActionController : ViewController
    {
        /// <summary>
        /// The default keeps every form type visible; the subclasses override it to return false
        /// for popup views.
        /// </summary>
        protected virtual bool IsVisible(FormObjectType formType)
        {
            return true;
        }
    }
}
