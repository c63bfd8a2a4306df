using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using View = DevExpress.ExpressApp.View;

namespace Brirera.Desktop.Templates
{
    /// <summary>
    /// A window for one view (a detail view, or a list view in a window of its own): a button per
    /// available action above the view, and a status line when there is a status.
    /// </summary>
    public class DetailTemplate : Form, IFrameTemplate
    {
        private readonly Panel viewSite = new Panel() { Name = "viewSite", Dock = DockStyle.Fill };
        private readonly StatusStrip statusStrip = new StatusStrip() { Name = "statusStrip", Visible = false };
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel() { Name = "statusLabel", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ActionButtons actionButtons;

        public DetailTemplate()
        {
            Name = "DetailTemplate";
            Size = new Size(720, 520);
            StartPosition = FormStartPosition.CenterParent;
            ToolStrip actionStrip = new ToolStrip() { Name = "actionStrip", GripStyle = ToolStripGripStyle.Hidden };
            statusStrip.Items.Add(statusLabel);
            Controls.AddRange(new Control[] { viewSite, actionStrip, statusStrip });
            actionButtons = new ActionButtons(actionStrip);
        }

        public void SetActions(IEnumerable<ActionBase> actions)
        {
            actionButtons.SetActions(actions ?? new ActionBase[0]);
        }

        public void SetView(View view)
        {
            ViewSite.Show(viewSite, view);
        }

        public void SetStatus(IEnumerable<string> statusMessages)
        {
            statusLabel.Text = string.Join(" | ", (statusMessages ?? new string[0]).Where(m => !string.IsNullOrEmpty(m)));
            statusStrip.Visible = statusLabel.Text.Length > 0;
        }
    }
}
