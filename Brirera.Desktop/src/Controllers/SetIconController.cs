/*
 * Sets the main window's icon each time its template changes. It uses the software's configured
 * icon file, or icon.ico in the startup folder when that file does not exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Controllers {
    public class SetIconController : WindowController {
        private IContainer components;

        public SetIconController() {
            InitializeComponent();

            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated() {
            base.OnActivated();

            // Subscribed here and removed in OnDeactivated, so the handler runs only while the
            // controller is active.
            Frame.TemplateChanged += Frame_TemplateChanged;
        }

        private void Frame_TemplateChanged(object sender, EventArgs e) {
            try {
                // Any failure, such as a template that is not a Form or an icon file that cannot
                // be read, is swallowed and the window keeps its current icon.
                var form = (Form) Frame.Template;
                string iconPath = TypeRepository.GetItem<ISoftware>().Software.IconPath;
                if (File.Exists(iconPath)) {
                    form.Icon = new Icon(iconPath);
                }
                else {
                    // Used only when the configured path does not exist. If neither file exists,
                    // the icon is left as it is.
                    iconPath = string.Format("{0}\\{1}", System.Windows.Forms.Application.StartupPath, "icon.ico");
                    if (File.Exists(iconPath)) {
                        form.Icon = new Icon(iconPath);
                    }
                }
            }
            catch (Exception) {
            }
        }

        protected override void OnDeactivated() {
            Frame.TemplateChanged -= Frame_TemplateChanged;
            base.OnDeactivated();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }
    }
}
