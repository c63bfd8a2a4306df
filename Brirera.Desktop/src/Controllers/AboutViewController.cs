#region Using Directives

using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Brirera.Desktop.DetailItems;
using Brirera.Desktop.Properties;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;
#endregion

namespace Brirera.Desktop.Controllers
{
    /// <summary>
    /// Customizes the About dialog with the title, version and help link of the configured software
    /// instead of the defaults.
    /// </summary>
    public class AboutViewController : AboutInfoFormController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            AboutInfo ai = (AboutInfo)View.CurrentObject;
            if (ai != null)
            {
                // Title and version come from the software record, so the dialog and the AboutInfo
                // object show the same values.
                SoftwareObject so = TypeRepository.GetItem<ISoftware>().Software;
                // Used when the software record has no version, so the text never ends in a bare
                // "Version".
                String version = "Version 1.0";
                if (!String.IsNullOrEmpty(so.SoftwareVersion))
                {
                    version = String.Format("Version {0}", so.SoftwareVersion);
                }
                // The <br> tag is markup, rendered as a line break only where HTML is allowed, as
                // on the label below.
                ai.AboutInfoString = String.Format("{0} <br> {1}", so.SoftwareTitle, version);
                ai.ProductName = so.SoftwareTitle;
                // Stores the raw version, which may be empty even though the display string falls
                // back to "Version 1.0".
                ai.Version = so.SoftwareVersion;
            }
        }

        void popupForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Escape closes the form; Escape held with Ctrl, Shift or Alt is left to
            // other handlers.
            if (e.KeyCode == Keys.Escape && !e.Control && !e.Shift && !e.Alt)
            {
                ((Form)sender).Close();
                // Marks the key handled so the form's controls do not act on the same Escape.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs after the About view builds its controls, since the label, logo and hyperlink items
        /// need live controls here.
        /// </summary>
        protected override void OnAboutInfoViewControlsCreated(object sender, EventArgs e)
        {
            SoftwareObject so = TypeRepository.GetItem<ISoftware>().Software;
            System.Drawing.Font f = TypeRepository.GetItem<ISoftware>().SystemFont;
            String version = "Version 1.0";
            if (!String.IsNullOrEmpty(so.SoftwareVersion))
            {
                version = String.Format("Version {0}", so.SoftwareVersion);
            }
            StaticImageViewItem logoItem = ((DetailView)View).FindItem("Logo") as StaticImageViewItem;
            LayoutControl lc = View.Control as LayoutControl;
            if (lc != null)
            {
                // The logo is always hidden; logoItem is dereferenced without a null check, so the
                // view must contain a "Logo" item.
                lc.HideItem(lc.GetItemByControl((Control)logoItem.Control));
                // Stops users from rearranging the About layout.
                lc.AllowCustomization = false;
            }

            LabelControl lblContainer = ((ViewItem)(((DetailView)View).FindItem("AboutText") as StaticTextViewItem)).Control as LabelControl;

            if (lblContainer != null)
            {
                // Needed so the "<br>" in the text renders as a line break rather than literal
                // characters.
                lblContainer.AllowHtmlString = true;
                lblContainer.Font = f;
                lblContainer.Text = string.Format("{0} <br> {1}", so.SoftwareTitle, version);
            }

            HyperlinkItem helpLinkItem = ((DetailView)View).FindItem("HelpHyperlink") as HyperlinkItem;

            if (helpLinkItem != null)
            {
                // With no help path the link row is hidden instead of showing an empty link.
                if (String.IsNullOrEmpty(so.HelpFilePath))
                {
                    lc.HideItem(lc.GetItemByControl((Control)helpLinkItem.Control));
                }
                else
                {
                    // The model URL is what the link opens; the editor text only sets what is
                    // displayed.
                    helpLinkItem.Model.Url = so.HelpFilePath;
                    ((HyperLinkEdit)helpLinkItem.Control).Text = so.HelpFilePath;
                    ((HyperLinkEdit)helpLinkItem.Control).BorderStyle = BorderStyles.NoBorder;
                    ((Control)helpLinkItem.Control).Font = f;
                }

            }

            WinWindow win = Frame as WinWindow;

            if (win != null)
            {
                PopupForm pf = win.Form as PopupForm;
                if (pf != null)
                {
                    pf.ShowInTaskbar = false;
                    pf.Text = String.Format("{0} - About", so.SoftwareTitle);
                    pf.ShowIcon = false;
                    // KeyPreview lets the form see Escape before the focused control, which
                    // popupForm_KeyDown relies on.
                    pf.KeyPreview = true;
                    pf.KeyDown += new KeyEventHandler(popupForm_KeyDown);
                    // Rescales the form after its font and layout changes.
                    pf.PerformAutoScale();
                }
            }
        }
    }
}
