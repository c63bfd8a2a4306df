/*
 * Fills the About dialog from the registered ISoftware service. OnActivated writes the software
 * title and version into the AboutInfo object. OnAboutInfoViewControlsCreated runs once the
 * controls exist: it hides the logo, writes the same text into the about label, and shows the help
 * link only when a help path is set. It also sets up the hosting popup form so that a plain Escape
 * key closes it. Both methods build the version text the same way, with "Version 1.0" as the
 * fallback.
 */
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
    public class AboutViewController : AboutInfoFormController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            // Without a current object nothing is written, and the dialog keeps whatever the base
            // controller put there.
            AboutInfo aboutInfo = (AboutInfo)View.CurrentObject;
            if (aboutInfo != null)
            {
                SoftwareObject software = TypeRepository.GetItem<ISoftware>().Software;
                // Used when SoftwareVersion is null or empty; for example, a SoftwareVersion of
                // "2.3" gives "Version 2.3".
                String version = "Version 1.0";
                if (!String.IsNullOrEmpty(software.SoftwareVersion))
                {
                    version = String.Format("Version {0}", software.SoftwareVersion);
                }
                aboutInfo.AboutInfoString = String.Format("{0} <br> {1}", software.SoftwareTitle, version);
                aboutInfo.ProductName = software.SoftwareTitle;
                // Version gets the raw value, so it stays empty when no version is set, unlike the
                // display text above.
                aboutInfo.Version = software.SoftwareVersion;
            }
        }

        /// <summary>
        /// Closes the popup only on Escape with no Ctrl, Shift or Alt held. Setting Handled stops
        /// the key from being processed any further.
        /// </summary>
        void popupForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && !e.Control && !e.Shift && !e.Alt)
            {
                ((Form)sender).Close();
                e.Handled = true;
            }
        }

        protected override void OnAboutInfoViewControlsCreated(object sender, EventArgs e)
        {
            SoftwareObject software = TypeRepository.GetItem<ISoftware>().Software;
            System.Drawing.Font font = TypeRepository.GetItem<ISoftware>().SystemFont;
            String version = "Version 1.0";
            if (!String.IsNullOrEmpty(software.SoftwareVersion))
            {
                version = String.Format("Version {0}", software.SoftwareVersion);
            }
            // The logo item is looked up so its layout item can be hidden, and layout
            // customization is turned off for this dialog.
            StaticImageViewItem logoItem = ((DetailView)View).FindItem("Logo") as StaticImageViewItem;
            LayoutControl layoutControl = View.Control as LayoutControl;
            if (layoutControl != null)
            {
                layoutControl.HideItem(layoutControl.GetItemByControl((Control)logoItem.Control));
                layoutControl.AllowCustomization = false;
            }

            LabelControl aboutLabel = ((ViewItem)(((DetailView)View).FindItem("AboutText") as StaticTextViewItem)).Control as LabelControl;

            if (aboutLabel != null)
            {
                // HTML must be allowed so that the "<br>" in the text below renders as a line
                // break instead of literal markup.
                aboutLabel.AllowHtmlString = true;
                aboutLabel.Font = font;
                aboutLabel.Text = string.Format("{0} <br> {1}", software.SoftwareTitle, version);
            }

            HyperlinkItem helpLinkItem = ((DetailView)View).FindItem("HelpHyperlink") as HyperlinkItem;

            if (helpLinkItem != null)
            {
                // An empty help path hides the link's layout item. Otherwise the model URL, the
                // visible text, the border and the font of the link are all set from that path.
                if (String.IsNullOrEmpty(software.HelpFilePath))
                {
                    layoutControl.HideItem(layoutControl.GetItemByControl((Control)helpLinkItem.Control));
                }
                else
                {
                    helpLinkItem.Model.Url = software.HelpFilePath;
                    ((HyperLinkEdit)helpLinkItem.Control).Text = software.HelpFilePath;
                    ((HyperLinkEdit)helpLinkItem.Control).BorderStyle = BorderStyles.NoBorder;
                    ((Control)helpLinkItem.Control).Font = font;
                }

            }

            // The form tweaks apply only when the frame is a WinForms window hosted in a
            // PopupForm.
            WinWindow win = Frame as WinWindow;

            if (win != null)
            {
                PopupForm popupForm = win.Form as PopupForm;
                if (popupForm != null)
                {
                    popupForm.ShowInTaskbar = false;
                    popupForm.Text = String.Format("{0} - About", software.SoftwareTitle);
                    popupForm.ShowIcon = false;
                    // KeyPreview lets the form see key presses before the focused control does,
                    // which is what lets popupForm_KeyDown catch Escape.
                    popupForm.KeyPreview = true;
                    popupForm.KeyDown += new KeyEventHandler(popupForm_KeyDown);
                    popupForm.PerformAutoScale();
                }
            }
        }
    }
}
