// Stand-in for the DevExpress XtraLayout layout control: a panel that lays its items out top to bottom.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility
    {
        Always,
        Never
    }
}

namespace DevExpress.XtraLayout
{
    public abstract class BaseLayoutItem : ISupportInitialize
    {
        private LayoutVisibility visibility;

        public string Name { get; set; }
        public string Text { get; set; } = string.Empty;
        public bool TextVisible { get; set; } = true;
        /// <summary>
        /// Location and Size are stored but never read here, whereas the DevExpress layout control
        /// positions items from them; this stub always stacks items in the order of their
        /// collection.
        /// </summary>
        public Point Location { get; set; }
        public Size Size { get; set; }
        internal LayoutControlGroup Parent { get; set; }

        public LayoutVisibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                Relayout();
            }
        }

        internal virtual LayoutControl Owner
        {
            get { return Parent != null ? Parent.Owner : null; }
        }

        internal void Relayout()
        {
            Owner?.PerformLayout();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Relayout();
        }
    }

    /// <summary>
    /// An item showing one control with its caption on the left.
    /// </summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;

        internal Label Caption { get; set; }

        /// <summary>
        /// TextSize is stored only, while DevExpress uses it to size an item's caption area; here
        /// every caption takes the width of the widest visible caption found by MeasureCaptions,
        /// plus Gap.
        /// </summary>
        public Size TextSize { get; set; }

        public Control Control
        {
            get { return control; }
            set
            {
                control = value;
                Relayout();
            }
        }
    }

    public class LayoutItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutControlGroup group;

        internal LayoutItemCollection(LayoutControlGroup group)
        {
            this.group = group;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            item.Parent = group;
            group.Relayout();
        }
    }

    /// <summary>
    /// A group of items, shown under its caption when TextVisible.
    /// </summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup()
        {
            Items = new LayoutItemCollection(this);
        }

        public LayoutItemCollection Items { get; private set; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;

        internal Label Caption { get; set; }
        internal LayoutControl RootOwner { get; set; }

        internal override LayoutControl Owner
        {
            get { return RootOwner ?? base.Owner; }
        }
    }

    /// <summary>
    /// A panel that lays the items of its Root group out top to bottom, each control with its caption.
    /// </summary>
    public class LayoutControl : Panel, IStyleController, ISupportInitialize
    {
        private const int Gap = 6;
        private LayoutControlGroup root;
        private bool arranging;

        public LayoutControl()
        {
            AutoScroll = true;
            Root = new LayoutControlGroup() { Name = "Root", TextVisible = false, GroupBordersVisible = false };
        }

        /// <summary>
        /// Stored only: this stub offers no runtime layout customization, which the DevExpress
        /// control enables through this flag.
        /// </summary>
        public bool AllowCustomization { get; set; }

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                root = value;
                if (root != null)
                {
                    root.RootOwner = this;
                }
                PerformLayout();
            }
        }

        public void HideItem(BaseLayoutItem item)
        {
            if (item != null)
            {
                item.Visibility = LayoutVisibility.Never;
            }
        }

        public BaseLayoutItem GetItemByControl(Control control)
        {
            return FindItem(root, control);
        }

        private static BaseLayoutItem FindItem(LayoutControlGroup group, Control control)
        {
            if (group == null)
            {
                return null;
            }
            foreach (BaseLayoutItem item in group.Items)
            {
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (controlItem != null && controlItem.Control == control)
                {
                    return controlItem;
                }
                BaseLayoutItem found = FindItem(item as LayoutControlGroup, control);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (arranging || root == null)
            {
                return;
            }
            arranging = true;
            try
            {
                int captionWidth = MeasureCaptions(root, 0);
                int y = Gap + AutoScrollPosition.Y;
                Arrange(root, Gap + AutoScrollPosition.X, ClientSize.Width - 2 * Gap, captionWidth, true, ref y);
            }
            finally
            {
                arranging = false;
            }
        }

        private int MeasureCaptions(LayoutControlGroup group, int width)
        {
            foreach (BaseLayoutItem item in group.Items)
            {
                if (item is LayoutControlGroup)
                {
                    width = MeasureCaptions((LayoutControlGroup)item, width);
                }
                else if (item.TextVisible && item.Visibility != LayoutVisibility.Never && item.Text.Length > 0)
                {
                    width = Math.Max(width, TextRenderer.MeasureText(item.Text, Font).Width + Gap);
                }
            }
            return width;
        }

        private void Arrange(LayoutControlGroup group, int x, int width, int captionWidth, bool visible, ref int y)
        {
            visible = visible && group.Visibility != LayoutVisibility.Never;
            if (group != root && group.TextVisible)
            {
                group.Caption = Show(group.Caption, group.Text, visible);
                if (visible)
                {
                    group.Caption.Font = new Font(Font, FontStyle.Bold);
                    group.Caption.SetBounds(x, y, width, group.Caption.PreferredHeight);
                    y += group.Caption.Height + Gap;
                    x += Gap * 2;
                    width -= Gap * 2;
                }
            }
            foreach (BaseLayoutItem item in group.Items)
            {
                if (item is LayoutControlGroup)
                {
                    Arrange((LayoutControlGroup)item, x, width, captionWidth, visible, ref y);
                    continue;
                }
                LayoutControlItem controlItem = item as LayoutControlItem;
                if (controlItem == null || controlItem.Control == null)
                {
                    continue;
                }
                bool itemVisible = visible && controlItem.Visibility != LayoutVisibility.Never;
                bool captionVisible = itemVisible && controlItem.TextVisible && controlItem.Text.Length > 0;
                controlItem.Caption = Show(controlItem.Caption, controlItem.Text, captionVisible);
                Control control = controlItem.Control;
                if (control.Parent != this)
                {
                    control.Dock = DockStyle.None;
                    Controls.Add(control);
                }
                control.Visible = itemVisible;
                if (!itemVisible)
                {
                    continue;
                }
                int left = controlItem.TextVisible ? captionWidth : 0;
                int height = Math.Max(control.Height, control.MinimumSize.Height);
                if (captionVisible)
                {
                    controlItem.Caption.SetBounds(x, y + 3, left, controlItem.Caption.PreferredHeight);
                }
                control.SetBounds(x + left, y, Math.Max(width - left, 20), height);
                y += height + Gap;
            }
        }

        private Label Show(Label label, string text, bool visible)
        {
            if (label == null)
            {
                if (!visible)
                {
                    return null;
                }
                label = new Label() { AutoSize = false };
                Controls.Add(label);
            }
            label.Text = text;
            label.Visible = visible;
            return label;
        }
    }
}
