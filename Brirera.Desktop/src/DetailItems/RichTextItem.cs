/*
 * Shows the text stored in a model node in a read-only, borderless rich-text control. Both rulers
 * are hidden, the vertical scrollbar appears only when needed, and the simple view type is used.
 */
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraRichEdit;

namespace Brirera.Desktop.DetailItems
{
    [ViewItem(typeof(IModelRichTextItem))]
    public class RichTextItem : DevExpress.ExpressApp.Editors.ViewItem
    {
        private IModelRichTextItem model;

        public RichTextItem(IModelRichTextItem info, Type classType) : base(classType, info.Id)
        {
            model = info;
        }

        protected override object CreateControlCore()
        {
            // The node's text is assigned as RtfText, so it has to hold RTF markup rather than
            // plain text.
            RichEditControl control = new RichEditControl()
            {
                RtfText = model.Text,
                ReadOnly = true,
                BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder
            };

            control.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            control.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            control.Options.VerticalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Auto;
            control.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;

            return control;
        }
    }
}
