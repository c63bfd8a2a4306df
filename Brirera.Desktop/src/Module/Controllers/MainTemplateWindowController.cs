/*
 * Main-window controller that hooks the template's settings-reloaded event each time the template
 * changes, and then puts the form back to the normal window state. Deactivation unhooks both
 * events.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;

namespace Brirera.Desktop.Module.Controllers
{
    public class MainTemplateWindowController : WindowController
    {
        public MainTemplateWindowController()
        {
            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            Frame.TemplateChanged += Frame_TemplateChanged;
        }

        /// <summary>
        /// The new template must implement ISupportStoreSettings, or this cast throws.
        /// </summary>
        private void Frame_TemplateChanged(object sender, EventArgs e)
        {
            ((ISupportStoreSettings)Frame.Template).SettingsReloaded += new EventHandler(Template_SettingsReloaded);
        }

        /// <summary>
        /// The sender is cast to Form, so the template raising the event must be a form.
        /// </summary>
        private void Template_SettingsReloaded(object sender, EventArgs e)
        {
            ((Form)sender).WindowState = FormWindowState.Normal;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Removing a newly created delegate works because delegates compare by target and
            // method.
            if (Frame.Template != null)
            {
                ((ISupportStoreSettings)Frame.Template).SettingsReloaded -= new EventHandler(Template_SettingsReloaded);
            }
            Frame.TemplateChanged -= Frame_TemplateChanged;
        }
    }
}
