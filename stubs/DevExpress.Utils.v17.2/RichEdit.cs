// Stand-in for the DevExpress RichEditControl: a RichTextBox showing RTF (or plain text when it is not RTF).
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditRulerVisibility
    {
        Auto,
        Visible,
        Hidden
    }

    public enum RichEditScrollbarVisibility
    {
        Auto,
        Visible,
        Hidden
    }

    public enum RichEditViewType
    {
        Simple,
        Draft,
        PrintLayout
    }

    public class RulerOptions
    {
        public RichEditRulerVisibility Visibility { get; set; }
    }

    public class ScrollbarOptions
    {
        private readonly RichTextBox owner;
        private RichEditScrollbarVisibility visibility;

        internal ScrollbarOptions(RichTextBox owner)
        {
            this.owner = owner;
        }

        public RichEditScrollbarVisibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                owner.ScrollBars = value == RichEditScrollbarVisibility.Hidden ? RichTextBoxScrollBars.None
                    : value == RichEditScrollbarVisibility.Visible ? RichTextBoxScrollBars.ForcedVertical : RichTextBoxScrollBars.Vertical;
            }
        }
    }

    public class RichEditControlOptions
    {
        internal RichEditControlOptions(RichTextBox owner)
        {
            VerticalRuler = new RulerOptions();
            HorizontalRuler = new RulerOptions();
            VerticalScrollbar = new ScrollbarOptions(owner);
        }

        public RulerOptions VerticalRuler { get; private set; }
        public RulerOptions HorizontalRuler { get; private set; }
        public ScrollbarOptions VerticalScrollbar { get; private set; }
    }

    /// <summary>
    /// Shows RTF text; the rulers and views of the real editor do not exist here, their settings are kept.
    /// </summary>
    public class RichEditControl : RichTextBox
    {
        private BorderStyles borderStyle;

        public RichEditControl()
        {
            Options = new RichEditControlOptions(this);
        }

        public RichEditControlOptions Options { get; private set; }
        public RichEditViewType ActiveViewType { get; set; }

        public string RtfText
        {
            get { return Rtf; }
            set
            {
                string text = value ?? string.Empty;
                if (text.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
                {
                    try
                    {
                        Rtf = text;
                        return;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                Text = text;
            }
        }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            // Every value other than NoBorder gives the same Fixed3D border here, whereas
            // DevExpress draws each BorderStyles value in its own way.
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            }
        }
    }
}
