/*
 * Shows a borderless, transparent hyperlink in a detail view, with its caption and target taken
 * from its model node. A click starts the URL with Process.Start, which hands it to the shell, and
 * an empty URL does nothing. The click handler attached in CreateControlCore is detached again in
 * Dispose.
 */
using System;
using DevExpress.ExpressApp.Editors;

namespace Brirera.Desktop.DetailItems
{
    [ViewItem(typeof(IBrandModelHyperlinkItem))]
    public class HyperlinkItem : ViewItem
    {
        private IBrandModelHyperlinkItem model;
        private DevExpress.XtraEditors.HyperLinkEdit link;

        public HyperlinkItem(IBrandModelHyperlinkItem info, Type classType) : base(classType, info.Id)
        {
            model = info;
        }

        /// <summary>
        /// Exposes the model node so other code can read or set the caption and URL of this item.
        /// </summary>
        public IBrandModelHyperlinkItem Model
        {
            get
            {
                return model;
            }
        }

        void link_Click(object sender, EventArgs e)
        {
            // The URL is read at click time, so a change made to the node after the control was
            // built applies to the next click.
            if (!String.IsNullOrEmpty(model.Url))
            {
                System.Diagnostics.Process.Start(model.Url);
            }
        }

        protected override object CreateControlCore()
        {
            link = new DevExpress.XtraEditors.HyperLinkEdit();
            link.Click += link_Click;
            link.Text = model.Text;
            link.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            link.BackColor = System.Drawing.Color.Transparent;

            return link;
        }

        protected override void Dispose(bool disposing)
        {
            // The link is null when the control was never created, and then there is no handler to
            // detach.
            if (link != null)
            {
                link.Click -= link_Click;
            }

            base.Dispose(disposing);
        }
    }
}
