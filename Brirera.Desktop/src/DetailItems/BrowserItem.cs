/*
 * Hosts a browser control in a detail view item whose model node carries a URL. CreateControlCore
 * builds the browser through BrowserHelper only when the URL is non-empty and keeps it in a field,
 * and Dispose stops that browser before the base disposal runs.
 */
using System;

using DevExpress.ExpressApp.Editors;
using QuabeRa.Browser.Helper;
using QuabeRa.Browser.Interfaces;

namespace Brirera.Desktop.DetailItems
{
    [ViewItem(typeof(IModelBrowserItem))]
    public class BrowserItem : ViewItem
    {
        private IModelBrowserItem model;
        private IBrowserControl browser;

        public BrowserItem(IModelBrowserItem info, Type classType)
            : base(classType, info.Id)
        {
            model = info;
        }

        protected override object CreateControlCore()
        {
            if (!String.IsNullOrEmpty(model.Url))
            {
                browser = BrowserHelper.GetBrowser(model.Url);
                return browser;
            }
            // With no URL the item gets no control and the browser field stays null, so Dispose
            // has nothing to stop.
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Any exception from stopping the browser is discarded, and the finally block makes
            // sure base.Dispose still runs.
            try
            {
                if (browser != null)
                {
                    browser.BrowserStop();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void SaveModelCore()
        {
            base.SaveModelCore();
        }

    }

}
