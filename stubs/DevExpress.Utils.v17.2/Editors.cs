// Stand-in for the DevExpress XtraEditors (message box, form, label, text and link editors) on plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
        Flat
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings of an editor (its Properties); the editor applies them when they change.
    /// </summary>
    public class RepositoryItem : ISupportInitialize
    {
        private bool readOnly;

        internal event EventHandler Changed;

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// What an editor's StyleController can be (a LayoutControl is one).
    /// </summary>
    public interface IStyleController
    {
    }

    /// <summary>
    /// Message box. A test can queue answers in Answers: while the queue holds one, Show returns it
    /// without showing a window; otherwise the standard message box is shown.
    /// </summary>
    public static class XtraMessageBox
    {
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

        public static DialogResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            lock (Answers)
            {
                if (Answers.Count > 0)
                {
                    return Answers.Dequeue();
                }
            }
            return MessageBox.Show(text, caption ?? string.Empty, buttons, icon);
        }
    }

    public class XtraForm : Form
    {
    }

    /// <summary>
    /// A label; with AllowHtmlString the text's &lt;br&gt; tags become line breaks and other tags are dropped.
    /// </summary>
    public class LabelControl : Label
    {
        private string rawText = string.Empty;
        private bool allowHtmlString;

        public LabelControl()
        {
            AutoSize = true;
        }

        public bool AllowHtmlString
        {
            get { return allowHtmlString; }
            set
            {
                allowHtmlString = value;
                Text = rawText;
            }
        }

        /// <summary>
        /// Reads back the text as shown (painting reads it too).
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                rawText = value ?? string.Empty;
                base.Text = allowHtmlString ? ToPlain(rawText) : rawText;
            }
        }

        private static string ToPlain(string html)
        {
            string text = Regex.Replace(html, @"<\s*br\s*/?\s*>", Environment.NewLine, RegexOptions.IgnoreCase);
            return Regex.Replace(text, "<[^>]*>", string.Empty).Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
        }
    }

    /// <summary>
    /// A single-line text editor.
    /// </summary>
    public class TextEdit : TextBox
    {
        private readonly RepositoryItem properties = new RepositoryItem();
        private BorderStyles borderStyle;

        public TextEdit()
        {
            properties.Changed += delegate { ReadOnly = properties.ReadOnly; };
        }

        public RepositoryItem Properties
        {
            get { return properties; }
        }

        public IStyleController StyleController { get; set; }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            }
        }
    }

    /// <summary>
    /// A multi-line text editor.
    /// </summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        }
    }

    /// <summary>
    /// A link shown as underlined blue text; clicking it raises Click (its owner opens the address).
    /// </summary>
    public class HyperLinkEdit : Label
    {
        private readonly RepositoryItem properties = new RepositoryItem();
        private BorderStyles borderStyle;

        public HyperLinkEdit()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            AutoSize = true;
            Cursor = Cursors.Hand;
            ForeColor = Color.Blue;
            Font = new Font(Font, Font.Style | FontStyle.Underline);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            if (!Font.Underline)
            {
                Font = new Font(Font, Font.Style | FontStyle.Underline);
                return;
            }
            base.OnFontChanged(e);
        }

        public RepositoryItem Properties
        {
            get { return properties; }
        }

        public IStyleController StyleController { get; set; }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }
    }
}
