/*
 * Dialog showing company name, version, help link and description. Each row stays hidden until its
 * write-only property receives a non-empty value. The constructor hides all four rows after
 * InitializeComponent and sets the form icon; each setter then reveals its row and fills its
 * editor.
 */
using DevExpress.XtraEditors;
using QuabeRa.ModuleBase.Helper;
using QuabeRa.Utils.Extensions;

namespace Brirera.Desktop.Module.Forms
{
    public partial class AboutForm : XtraForm
    {
        private string help;

        public AboutForm()
        {
            InitializeComponent();

            layoutCompanyName.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutVersion.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutHelp.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            groupDescription.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            FormHelper.SetIcon(this);
        }

        /// <summary>
        /// Null or empty values are ignored, so the row keeps its earlier state: hidden if never
        /// set, or showing the last non-empty value.
        /// </summary>
        public string CompanyName
        {
            set
            {
                if (value.IsNotNullOrEmpty())
                {
                    layoutCompanyName.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    txtCompanyName.Text = value;
                }
            }
        }

        /// <summary>
        /// The description sits inside its own group, so the whole group is made visible, not a
        /// single item.
        /// </summary>
        public string Description
        {
            set
            {
                if (value.IsNotNullOrEmpty())
                {
                    groupDescription.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    txtDescription.Text = value;
                }
            }
        }

        /// <summary>
        /// Besides becoming the hyperlink text, the value is also kept in the help field.
        /// </summary>
        public string Help
        {
            set
            {
                if (value.IsNotNullOrEmpty())
                {
                    layoutHelp.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    help = value;
                    hyperlinkHelp.Text = value;
                }
            }
        }

        public string Version
        {
            set
            {
                if (value.IsNotNullOrEmpty())
                {
                    layoutVersion.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    txtVersion.Text = value;
                }
            }
        }


        private void hyperlinkHelp_Click(object sender, System.EventArgs e)
        {
        }
    }
}
