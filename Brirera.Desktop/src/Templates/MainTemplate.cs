using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars.Navigation;
using View = DevExpress.ExpressApp.View;

namespace Brirera.Desktop.Templates
{
    /// <summary>
    /// The main window: the navigation (a tree of the groups and their items) on the left, a button
    /// per available action, the current view (in MDI: the child windows, a tab each) and a status line.
    /// </summary>
    public class MainTemplate : Form, IFrameTemplate, ISupportStoreSettings
    {
        private static Rectangle storedBounds;
        private static FormWindowState storedState;
        private readonly Panel navigationPanel = new Panel() { Name = "navigationPanel", Dock = DockStyle.Left, Width = 220 };
        private readonly Splitter navigationSplitter = new Splitter() { Dock = DockStyle.Left };
        private readonly Panel viewSite = new Panel() { Name = "viewSite", Dock = DockStyle.Fill };
        private readonly TabControl mdiTabs = new TabControl() { Name = "mdiTabs", Dock = DockStyle.Top, Height = 24, Visible = false };
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel() { Name = "statusLabel", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ActionButtons actionButtons;
        private SingleChoiceAction navigationAction;
        private bool selectingTab;

        public MainTemplate()
        {
            Name = "MainTemplate";
            Size = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;
            ToolStrip actionStrip = new ToolStrip() { Name = "actionStrip", GripStyle = ToolStripGripStyle.Hidden };
            StatusStrip statusStrip = new StatusStrip() { Name = "statusStrip" };
            statusStrip.Items.Add(statusLabel);
            Controls.AddRange(new Control[] { viewSite, mdiTabs, navigationSplitter, navigationPanel, actionStrip, statusStrip });
            actionButtons = new ActionButtons(actionStrip);
            mdiTabs.SelectedIndexChanged += delegate
            {
                Form child = mdiTabs.SelectedTab == null ? null : mdiTabs.SelectedTab.Tag as Form;
                if (!selectingTab && child != null && !child.IsDisposed)
                {
                    child.Activate();
                }
            };
        }

        public event EventHandler SettingsReloaded;

        public Control NavigationControl { get; private set; }

        public string StatusText
        {
            get { return statusLabel.Text; }
        }

        public void SetActions(IEnumerable<ActionBase> actions)
        {
            List<ActionBase> list = (actions ?? new ActionBase[0]).ToList();
            if (navigationAction != null)
            {
                navigationAction.Changed -= NavigationAction_Changed;
            }
            navigationAction = list.OfType<SingleChoiceAction>().FirstOrDefault(a => a.Id == "ShowNavigationItem");
            if (navigationAction != null)
            {
                navigationAction.Changed += NavigationAction_Changed;
            }
            actionButtons.SetActions(list.Where(a => a != navigationAction));
            UpdateNavigation();
        }

        public void SetView(View view)
        {
            ViewSite.Show(viewSite, view);
        }

        public void SetStatus(IEnumerable<string> statusMessages)
        {
            statusLabel.Text = string.Join(" | ", (statusMessages ?? new string[0]).Where(m => !string.IsNullOrEmpty(m)));
        }

        /// <summary>
        /// Puts the window where the last main window of this run was, then raises SettingsReloaded.
        /// </summary>
        public void ReloadSettings()
        {
            if (!storedBounds.IsEmpty)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = storedBounds;
                WindowState = storedState;
            }
            SettingsReloaded?.Invoke(this, EventArgs.Empty);
        }

        public void SaveSettings()
        {
            storedState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            storedBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
        }

        /// <summary>
        /// The control showing the navigation action's items: a tree, a node per group.
        /// </summary>
        protected virtual Control CreateNavigationControl(SingleChoiceAction action)
        {
            AccordionControl tree = new AccordionControl() { Name = "navigation", HideSelection = false, FullRowSelect = true, ShowLines = false };
            tree.ImageList = new ImageList() { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            tree.Nodes.AddRange(NavigationItems.Visible(action.Items).Select(i => CreateNode(i, tree.ImageList)).ToArray());
            tree.ExpandAll();
            tree.NodeMouseClick += (s, e) => ExecuteNavigation(e.Node.Tag as ChoiceActionItem);
            tree.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && tree.SelectedNode != null)
                {
                    ExecuteNavigation(tree.SelectedNode.Tag as ChoiceActionItem);
                }
            };
            return tree;
        }

        /// <summary>
        /// Shows the item's view (a group shows nothing).
        /// </summary>
        protected void ExecuteNavigation(ChoiceActionItem item)
        {
            if (item != null && navigationAction != null && item.Items.Count == 0 && item.Enabled.ResultValue)
            {
                navigationAction.DoExecute(item);
            }
        }

        /// <summary>
        /// Takes the font a CustomizeControl handler gave the control's appearance.
        /// </summary>
        protected virtual void ApplyNavigationAppearance(Control control)
        {
            AccordionControl accordion = control as AccordionControl;
            if (accordion != null && accordion.Appearance.Item.Normal.Font != null)
            {
                accordion.Font = accordion.Appearance.Item.Normal.Font;
            }
        }

        private static TreeNode CreateNode(ChoiceActionItem item, ImageList images)
        {
            TreeNode node = new TreeNode(item.Caption) { Tag = item, Name = item.Id ?? string.Empty };
            Image image = NavigationImages.Find(item.ImageName);
            if (image != null)
            {
                if (!images.Images.ContainsKey(item.ImageName))
                {
                    images.Images.Add(item.ImageName, image);
                }
                node.ImageKey = node.SelectedImageKey = item.ImageName;
            }
            node.Nodes.AddRange(NavigationItems.Visible(item.Items).Select(i => CreateNode(i, images)).ToArray());
            return node;
        }

        private void NavigationAction_Changed(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                UpdateNavigation();
            }
        }

        private void UpdateNavigation()
        {
            bool visible = navigationAction != null && navigationAction.Available;
            navigationPanel.Visible = navigationSplitter.Visible = visible;
            NavigationControl?.Dispose();
            NavigationControl = null;
            if (!visible)
            {
                return;
            }
            NavigationControl = CreateNavigationControl(navigationAction);
            NavigationControl.Dock = DockStyle.Fill;
            navigationPanel.Controls.Add(NavigationControl);
            // Tabs hold a list per group: each list is customized as a navigation control.
            TabControl tabs = NavigationControl as TabControl;
            IEnumerable<Control> customized = tabs == null ? new[] { NavigationControl } : tabs.TabPages.Cast<TabPage>().SelectMany(p => p.Controls.Cast<Control>());
            foreach (Control control in customized.ToList())
            {
                navigationAction.OnCustomizeControl(control);
                ApplyNavigationAppearance(control);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            ReloadSettings();
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// In MDI the child windows fill the content area, under their tabs.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is MdiClient)
            {
                viewSite.Visible = false;
                e.Control.BringToFront();
            }
        }

        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            Form child = ActiveMdiChild;
            if (child == null)
            {
                return;
            }
            TabPage page = mdiTabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == child);
            if (page == null)
            {
                page = new TabPage(child.Text) { Tag = child };
                mdiTabs.TabPages.Add(page);
                child.TextChanged += (s, a) => page.Text = child.Text;
                child.FormClosed += (s, a) =>
                {
                    mdiTabs.TabPages.Remove(page);
                    mdiTabs.Visible = mdiTabs.TabCount > 0;
                };
            }
            mdiTabs.Visible = true;
            selectingTab = true;
            mdiTabs.SelectedTab = page;
            selectingTab = false;
        }
    }

    internal static class ViewSite
    {
        /// <summary>
        /// Puts the view's control (made now if needed) into the site; no view: an empty site.
        /// </summary>
        public static void Show(Panel site, View view)
        {
            site.Controls.Clear();
            view?.CreateControls();
            Control control = view == null || view.IsDisposed ? null : view.Control as Control;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                site.Controls.Add(control);
            }
        }
    }

    /// <summary>
    /// A button per simple action, shown while the action is available; follows the actions' changes.
    /// </summary>
    internal class ActionButtons
    {
        private static readonly string[] categoryOrder = { "ObjectsCreation", "Edit", "View", "Tools" };
        private readonly ToolStrip strip;
        private readonly Dictionary<ActionBase, ToolStripItem> items = new Dictionary<ActionBase, ToolStripItem>();

        public ActionButtons(ToolStrip strip)
        {
            this.strip = strip;
        }

        public void SetActions(IEnumerable<ActionBase> actions)
        {
            foreach (ActionBase action in items.Keys)
            {
                action.Changed -= Action_Changed;
            }
            items.Clear();
            strip.Items.Clear();
            foreach (SimpleAction action in actions.OfType<SimpleAction>().OrderBy(a => (uint)Array.IndexOf(categoryOrder, a.Category)))
            {
                ToolStripButton button = new ToolStripButton(action.Caption, NavigationImages.Find(action.ImageName)) { Name = action.Id, ToolTipText = action.ToolTip };
                button.Click += delegate { action.DoExecute(); };
                items[action] = button;
                strip.Items.Add(button);
                action.Changed += Action_Changed;
                Update(action);
            }
        }

        private void Action_Changed(object sender, EventArgs e)
        {
            if (!strip.IsDisposed)
            {
                Update((ActionBase)sender);
            }
        }

        private void Update(ActionBase action)
        {
            items[action].Text = action.Caption;
            items[action].Available = action.Available;
            strip.PerformLayout();
        }
    }

    internal static class NavigationItems
    {
        public static IEnumerable<ChoiceActionItem> Visible(IEnumerable<ChoiceActionItem> items)
        {
            return items.Where(i => i.Active.ResultValue);
        }

        /// <summary>
        /// The visible items that show a view, in order (groups left out).
        /// </summary>
        public static IEnumerable<ChoiceActionItem> Leaves(IEnumerable<ChoiceActionItem> items)
        {
            return Visible(items).SelectMany(i => i.Items.Count == 0 ? new[] { i } : Leaves(i.Items));
        }
    }

    /// <summary>
    /// An image by name: the file of that name (.png, .ico, .bmp) in the program's images folder,
    /// else a badge with the name's last word's initial in a colour of the name's own.
    /// </summary>
    internal static class NavigationImages
    {
        private static readonly Dictionary<string, Image> cache = new Dictionary<string, Image>();

        public static Image Find(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }
            Image image;
            if (!cache.TryGetValue(imageName, out image))
            {
                string path = new[] { ".png", ".ico", ".bmp" }.Select(x => Path.Combine(Application.StartupPath, "images", imageName + x)).FirstOrDefault(File.Exists);
                image = cache[imageName] = (path != null ? Load(path) : null) ?? Badge(imageName);
            }
            return image;
        }

        private static Image Load(string path)
        {
            try
            {
                using (Image file = Image.FromFile(path))
                {
                    return new Bitmap(file, new Size(16, 16));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Image Badge(string imageName)
        {
            int hash = imageName.Aggregate(17, (h, c) => unchecked(h * 31 + c));
            string word = imageName.Split('_').LastOrDefault(w => w.Length > 0) ?? "?";
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(Color.FromArgb(60 + (hash & 0x7F), 60 + ((hash >> 7) & 0x7F), 60 + ((hash >> 14) & 0x7F))))
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold))
            {
                graphics.FillRectangle(brush, 1, 1, 14, 14);
                TextRenderer.DrawText(graphics, word.Substring(0, 1).ToUpperInvariant(), font, new Rectangle(0, 0, 16, 16), Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            return bitmap;
        }
    }
}
