using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates.Navigation;
using DevExpress.XtraNavBar;

namespace Brirera.Desktop.Templates
{
    /// <summary>
    /// The main window of the Outlook and Modern interfaces: MainTemplate with the navigation as the
    /// model's root groups style says: a list of the items (List), a tab per group (Tabs) or the tree (Auto).
    /// </summary>
    public class MainOutlookTemplate : MainTemplate
    {
        public MainOutlookTemplate()
        {
            Name = "MainOutlookTemplate";
        }

        protected override Control CreateNavigationControl(SingleChoiceAction action)
        {
            IModelApplicationNavigationItems model = action.Application == null ? null : action.Application.Model as IModelApplicationNavigationItems;
            IModelRootGroupsStyle style = model == null ? null : model.NavigationItems as IModelRootGroupsStyle;
            if (style != null && style.RootGroupsStyle == RootGroupsStyle.List)
            {
                return CreateItemList(NavigationItems.Leaves(action.Items), "navigation");
            }
            if (style == null || style.RootGroupsStyle != RootGroupsStyle.Tabs)
            {
                return base.CreateNavigationControl(action);
            }
            // A tab per root group with the list of its items (an item outside a group: a tab of its own).
            TabControl tabs = new TabControl() { Name = "navigation" };
            foreach (ChoiceActionItem group in NavigationItems.Visible(action.Items))
            {
                TabPage page = new TabPage(group.Caption) { Name = group.Id ?? string.Empty };
                page.Controls.Add(CreateItemList(group.Items.Count == 0 ? new[] { group } : NavigationItems.Leaves(group.Items), "navigation_" + group.Id));
                tabs.TabPages.Add(page);
            }
            return tabs;
        }

        protected override void ApplyNavigationAppearance(Control control)
        {
            base.ApplyNavigationAppearance(control);
            NavBarControl list = control as NavBarControl;
            if (list != null && list.Appearance.Item.Font != null)
            {
                list.Font = list.Appearance.Item.Font;
                list.ItemHeight = System.Math.Max(22, list.Font.Height + 6);
            }
        }

        private NavBarControl CreateItemList(IEnumerable<ChoiceActionItem> items, string name)
        {
            NavBarControl list = new NavBarControl() { Name = name, Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 22, IntegralHeight = false, BorderStyle = BorderStyle.None, BackColor = SystemColors.Window };
            foreach (ChoiceActionItem item in items)
            {
                list.Items.Add(item);
            }
            list.DrawItem += List_DrawItem;
            list.MouseClick += (s, e) =>
            {
                int index = list.IndexFromPoint(e.Location);
                ExecuteNavigation(index >= 0 ? list.Items[index] as ChoiceActionItem : null);
            };
            list.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    ExecuteNavigation(list.SelectedItem as ChoiceActionItem);
                }
            };
            return list;
        }

        /// <summary>
        /// An item: its image, then its caption.
        /// </summary>
        private static void List_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            ChoiceActionItem item = e.Index >= 0 ? ((ListBox)sender).Items[e.Index] as ChoiceActionItem : null;
            if (item != null)
            {
                Image image = NavigationImages.Find(item.ImageName);
                if (image != null)
                {
                    e.Graphics.DrawImage(image, e.Bounds.Left + 4, e.Bounds.Top + (e.Bounds.Height - 16) / 2, 16, 16);
                }
                Rectangle text = new Rectangle(e.Bounds.Left + 26, e.Bounds.Top, e.Bounds.Width - 26, e.Bounds.Height);
                TextRenderer.DrawText(e.Graphics, item.Caption, e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
            e.DrawFocusRectangle();
        }
    }
}
