// Stand-in for the XAF Windows Forms model editor: a window over the application model whose captions can be edited.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;

namespace DevExpress.ExpressApp.Win.Core.ModelEditor
{
    /// <summary>
    /// Shows the navigation items and the views of the model in a tree; the caption of the
    /// selected node can be edited, and each change goes into the model's user layer.
    /// </summary>
    public class ModelEditorForm : Form, IModelEditorSettings
    {
        /// <summary>
        /// A tree and one caption text box are the whole editor in this stub, whereas the XAF model
        /// editor edits each node's properties in a property grid.
        /// </summary>
        private readonly TreeView tree;
        private readonly TextBox captionEdit;
        private bool selecting;

        public ModelEditorForm(IModelApplication model)
        {
            Model = model;
            Text = "Model Editor";
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterScreen;
            tree = new TreeView() { Name = "modelTree", Dock = DockStyle.Fill, HideSelection = false };
            captionEdit = new TextBox() { Name = "captionEdit", Dock = DockStyle.Fill, Enabled = false };
            Label captionLabel = new Label() { Text = "Caption", Dock = DockStyle.Left, Width = 70, TextAlign = ContentAlignment.MiddleLeft };
            Panel editPanel = new Panel() { Dock = DockStyle.Bottom, Height = 28, Padding = new Padding(4) };
            editPanel.Controls.Add(captionEdit);
            editPanel.Controls.Add(captionLabel);
            Button closeButton = new Button() { Name = "closeButton", Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(tree);
            Controls.Add(editPanel);
            Controls.Add(closeButton);
            AcceptButton = closeButton;
            tree.AfterSelect += Tree_AfterSelect;
            captionEdit.TextChanged += CaptionEdit_TextChanged;
            FillTree();
        }

        public IModelApplication Model { get; private set; }

        private void FillTree()
        {
            IModelApplicationNavigationItems navigation = Model as IModelApplicationNavigationItems;
            if (navigation != null && navigation.NavigationItems != null)
            {
                TreeNode navigationNode = tree.Nodes.Add("NavigationItems");
                AddNavigationItems(navigationNode, navigation.NavigationItems.Items);
                navigationNode.Expand();
            }
            TreeNode viewsNode = tree.Nodes.Add("Views");
            foreach (IModelView view in Model.Views)
            {
                viewsNode.Nodes.Add(NodeFor(view, view.Id));
            }
        }

        private void AddNavigationItems(TreeNode parent, IModelNavigationItems items)
        {
            foreach (IModelNavigationItem item in items)
            {
                TreeNode node = NodeFor(item, item.Id);
                parent.Nodes.Add(node);
                AddNavigationItems(node, item.Items);
                node.Expand();
            }
        }

        private static TreeNode NodeFor(IModelNode modelNode, string id)
        {
            string caption = GetCaption(modelNode);
            return new TreeNode(caption == id || string.IsNullOrEmpty(caption) ? id : string.Format("{0} ({1})", id, caption)) { Tag = modelNode, Name = id };
        }

        private static string GetCaption(IModelNode node)
        {
            if (node is IModelNavigationItem)
            {
                return ((IModelNavigationItem)node).Caption;
            }
            if (node is IModelView)
            {
                return ((IModelView)node).Caption;
            }
            return null;
        }

        private static void SetCaption(IModelNode node, string caption)
        {
            if (node is IModelNavigationItem)
            {
                ((IModelNavigationItem)node).Caption = caption;
            }
            else if (node is IModelView)
            {
                ((IModelView)node).Caption = caption;
            }
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            selecting = true;
            IModelNode node = e.Node.Tag as IModelNode;
            captionEdit.Enabled = node != null;
            captionEdit.Text = node != null ? GetCaption(node) : string.Empty;
            selecting = false;
        }

        private void CaptionEdit_TextChanged(object sender, EventArgs e)
        {
            TreeNode selected = tree.SelectedNode;
            IModelNode node = selected == null ? null : selected.Tag as IModelNode;
            if (selecting || node == null)
            {
                return;
            }
            SetCaption(node, captionEdit.Text);
            selected.Text = string.Format("{0} ({1})", selected.Name, captionEdit.Text);
        }
    }
}
