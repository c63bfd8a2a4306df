// Stand-in for the DevExpress look and feel, appearances, flyout messages and navigation controls on plain Windows Forms.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.LookAndFeel
{
    /// <summary>
    /// Remembers the chosen skin; the stand-in controls draw with the system look whatever its name.
    /// </summary>
    public class UserLookAndFeel
    {
        private static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel();

        public static UserLookAndFeel Default
        {
            get { return defaultLookAndFeel; }
        }

        public string SkinName { get; private set; }

        public void SetSkinStyle(string skinName)
        {
            SkinName = skinName;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonFormStyle
    {
        Default,
        Standard,
        Ribbon
    }
}

namespace DevExpress.Utils
{
    /// <summary>
    /// Colour and font of one element of a control.
    /// </summary>
    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Font Font { get; set; }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.WindowsUI
{
    public enum FlyoutStyle
    {
        Popup,
        MessageBox
    }

    /// <summary>
    /// A flyout message: caption, text and one button per answer.
    /// </summary>
    public class FlyoutAction
    {
        public FlyoutAction(DialogResult[] commands)
        {
            Commands = commands ?? new DialogResult[] { DialogResult.OK };
        }

        public DialogResult[] Commands { get; private set; }
        public string Caption { get; set; }
        public string Description { get; set; }
    }

    public class FlyoutProperties
    {
        public ContentAlignment Alignment { get; set; }
        public bool ShowCaption { get; set; }
        public FlyoutStyle Style { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>
    /// Shows a flyout message as a borderless modal window over its owner and answers the button
    /// pressed. Like XtraMessageBox it answers from XtraMessageBox.Answers when a test queued one.
    /// </summary>
    public static class FlyoutDialog
    {
        public static DialogResult Show(Form owner, FlyoutAction action, FlyoutProperties properties)
        {
            lock (XtraMessageBox.Answers)
            {
                if (XtraMessageBox.Answers.Count > 0)
                {
                    return XtraMessageBox.Answers.Dequeue();
                }
            }
            using (Form form = new Form())
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                form.ShowInTaskbar = false;
                form.Size = new Size(owner != null ? Math.Max(owner.Width, 320) : 480, 170);
                if (!properties.Appearance.BackColor.IsEmpty)
                {
                    form.BackColor = properties.Appearance.BackColor;
                }
                FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
                for (int i = action.Commands.Length - 1; i >= 0; i--)
                {
                    Button button = new Button() { Text = action.Commands[i].ToString(), DialogResult = action.Commands[i], BackColor = SystemColors.Control };
                    buttons.Controls.Add(button);
                    if (action.Commands[i] == DialogResult.OK || action.Commands[i] == DialogResult.Yes)
                    {
                        form.AcceptButton = button;
                    }
                    if (action.Commands[i] == DialogResult.Cancel || action.Commands[i] == DialogResult.No)
                    {
                        form.CancelButton = button;
                    }
                }
                Label text = new Label() { Dock = DockStyle.Fill, Text = action.Description, Padding = new Padding(16, 4, 16, 4) };
                form.Controls.Add(text);
                form.Controls.Add(buttons);
                if (properties.ShowCaption)
                {
                    Label caption = new Label() { Dock = DockStyle.Top, Height = 36, Text = action.Caption, Padding = new Padding(16, 8, 16, 0) };
                    caption.Font = new Font(caption.Font.FontFamily, 14f);
                    form.Controls.Add(caption);
                }
                return owner != null ? form.ShowDialog(owner) : form.ShowDialog();
            }
        }
    }
}

namespace DevExpress.XtraBars.Navigation
{
    public class AccordionItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
    }

    public class AccordionAppearance
    {
        public AccordionItemAppearance Item { get; } = new AccordionItemAppearance();
    }

    /// <summary>
    /// Navigation tree; holds the fonts of its items.
    /// </summary>
    public class AccordionControl : TreeView
    {
        public AccordionAppearance Appearance { get; } = new AccordionAppearance();
    }
}

namespace DevExpress.XtraNavBar
{
    public class NavBarAppearance
    {
        public AppearanceObject Item { get; } = new AppearanceObject();
        public AppearanceObject ItemPressed { get; } = new AppearanceObject();
    }

    /// <summary>
    /// Navigation list; holds the fonts of its items.
    /// </summary>
    public class NavBarControl : ListBox
    {
        public NavBarAppearance Appearance { get; } = new NavBarAppearance();
    }
}

namespace DevExpress.XtraTreeList
{
    public class TreeListAppearance
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A tree; holds the font of its rows.
    /// </summary>
    public class TreeList : TreeView
    {
        public TreeListAppearance Appearance { get; } = new TreeListAppearance();
    }
}
