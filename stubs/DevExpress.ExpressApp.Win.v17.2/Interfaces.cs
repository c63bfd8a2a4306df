// Stand-in for the XAF Windows Forms interfaces and enums (splash screen, model options, MDI mode, navigation style, model editor).
using System;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>
    /// A splash screen the application shows while it sets up and starts.
    /// </summary>
    public interface ISplash
    {
        bool IsStarted { get; }
        void Start();
        void Stop();
        void SetDisplayText(string displayText);
    }
}

namespace DevExpress.ExpressApp.Win.SystemModule
{
    /// <summary>
    /// The Windows Forms options of the application model (Model.Options).
    /// </summary>
    public interface IModelOptionsWin
    {
        RibbonFormStyle FormStyle { get; set; }
        UIType UIType { get; set; }
    }

    /// <summary>
    /// How the main window shows the root navigation groups (Model.NavigationItems).
    /// </summary>
    public interface IModelRootGroupsStyle
    {
        DevExpress.ExpressApp.Win.Templates.Navigation.RootGroupsStyle RootGroupsStyle { get; set; }
    }
}

namespace DevExpress.ExpressApp.Win.Templates
{
    public enum MdiMode
    {
        Standard,
        Tabbed
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Navigation
{
    /// <summary>
    /// Auto: a tree of groups; List: a list of items (Outlook); Tabs: one tab per group (Modern).
    /// </summary>
    public enum RootGroupsStyle
    {
        Auto,
        List,
        Tabs
    }
}

namespace DevExpress.ExpressApp.Win.Core.ModelEditor
{
    /// <summary>
    /// A model editor window: it edits the application model it was opened over.
    /// </summary>
    public interface IModelEditorSettings
    {
        DevExpress.ExpressApp.Model.IModelApplication Model { get; }
    }
}
