/*
 * Sets a Segoe UI 9-point font on the main window's navigation control. On activation it hooks the
 * CustomizeControl event of the ShowNavigationItemController's action, when that controller is
 * present, and deactivation unhooks it. The handler checks the control's type and styles an
 * AccordionControl, a NavBarControl or a TreeList.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraNavBar;
using DevExpress.XtraTreeList;

namespace Brirera.Desktop.Module.Controllers
{
    public partial class NavigationImageController : WindowController
    {
        public NavigationImageController()
        {
            InitializeComponent();

            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (Frame.GetController<ShowNavigationItemController>() != null)
                Frame.GetController<ShowNavigationItemController>().ShowNavigationItemAction.CustomizeControl += new EventHandler<CustomizeControlEventArgs>(ShowNavigationItemAction_CustomizeControl);
        }

        protected override void OnDeactivated()
        {
            if (Frame.GetController<ShowNavigationItemController>() != null)
                Frame.GetController<ShowNavigationItemController>().ShowNavigationItemAction.CustomizeControl -= new EventHandler<CustomizeControlEventArgs>(ShowNavigationItemAction_CustomizeControl);
            base.OnDeactivated();
        }

        /// <summary>
        /// The type checks run in order and return after the first match, so only one branch
        /// applies; a control of any other type keeps its fonts.
        /// </summary>
        private void ShowNavigationItemAction_CustomizeControl(object sender, CustomizeControlEventArgs e)
        {
            if (e.Control is AccordionControl)
            {
                AccordionControl accordionControl = (AccordionControl)e.Control;
                // Normal and pressed items get the same face and size, so pressing an item does
                // not change its font.
                accordionControl.Appearance.Item.Normal.Font = GetFont();
                accordionControl.Appearance.Item.Pressed.Font = GetFont();
                return;
            }
            if (e.Control is NavBarControl)
            {
                NavBarControl navBarControl = (NavBarControl)e.Control;
                navBarControl.Appearance.Item.Font = GetFont();
                navBarControl.Appearance.ItemPressed.Font = GetFont();
                return;
            }
            if (e.Control is TreeList)
            {
                ((TreeList)e.Control).Appearance.Row.Font = GetFont();
            }
        }

        /// <summary>
        /// Each call builds a new Font, so every appearance setting receives its own instance.
        /// </summary>
        private System.Drawing.Font GetFont()
        {
            return new System.Drawing.Font("Segoe UI", 9f);
        }
    }

}
