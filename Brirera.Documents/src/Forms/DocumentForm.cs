using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Brirera.Documents.Forms
{
    /// <summary>
    /// Window of one stored document: a toolbar of the document's commands above the document's
    /// control. Each button is enabled by its command's CanExecute, checked whenever the program is
    /// idle and after every command, and runs the command's Execute.
    /// </summary>
    public abstract class DocumentForm : Form
    {
        private readonly ToolStrip toolStrip;
        private readonly List<Func<bool>> canExecuteChecks = new List<Func<bool>>();
        private readonly string documentKind;

        protected DocumentForm(string documentKind, Control documentControl)
        {
            this.documentKind = documentKind;
            Text = documentKind;
            Size = new Size(900, 650);
            StartPosition = FormStartPosition.CenterScreen;
            toolStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden };
            documentControl.Dock = DockStyle.Fill;
            Controls.Add(documentControl);
            Controls.Add(toolStrip);
            Application.Idle += Application_Idle;
        }

        /// <summary>
        /// The name of the document shown, null or empty while it has none.
        /// </summary>
        protected abstract string DocumentName { get; }

        /// <summary>
        /// True once the document has been deleted; its window then closes without asking.
        /// </summary>
        protected abstract bool DocumentDeleted { get; }

        protected abstract bool QueryCanClose();

        protected void ClearCommands()
        {
            toolStrip.Items.Clear();
            canExecuteChecks.Clear();
        }

        /// <summary>
        /// Adds a button with the command's caption, and its image when it has one.
        /// </summary>
        protected void AddCommand(string caption, Image image, Func<bool> canExecute, Action execute)
        {
            ToolStripButton button = new ToolStripButton(caption, image)
            {
                DisplayStyle = image != null ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text
            };
            button.Click += delegate
            {
                try
                {
                    execute();
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (DocumentDeleted)
                {
                    Close();
                    return;
                }
                RefreshCommands();
            };
            toolStrip.Items.Add(button);
            canExecuteChecks.Add(canExecute);
        }

        /// <summary>
        /// Enables each button by its command's CanExecute (a command that fails to answer is
        /// disabled) and shows the document's name in the title.
        /// </summary>
        public void RefreshCommands()
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < canExecuteChecks.Count; i++)
            {
                bool enabled;
                try
                {
                    enabled = canExecuteChecks[i]();
                }
                catch (Exception)
                {
                    enabled = false;
                }
                if (toolStrip.Items[i].Enabled != enabled)
                {
                    toolStrip.Items[i].Enabled = enabled;
                }
            }
            string name = DocumentName;
            string title = string.IsNullOrEmpty(name) ? documentKind : string.Format("{0} - {1}", name, documentKind);
            if (Text != title)
            {
                Text = title;
            }
        }

        protected void ViewModel_UpdateUI(object sender, EventArgs e)
        {
            RefreshCommands();
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            RefreshCommands();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A deleted document has nothing left to save.
            if (!e.Cancel && !DocumentDeleted && !QueryCanClose())
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            Application.Idle -= Application_Idle;
            base.Dispose(disposing);
        }
    }
}
