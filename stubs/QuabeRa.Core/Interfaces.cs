// Stand-in for the QuabeRa service interfaces (core, data and data builder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.Xpo;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Settings;
using QuabeRa.Data.Interfaces;

namespace QuabeRa.Core.Interfaces
{
    /// <summary>
    /// The software that runs: its definition read from the data file and its generated classes.
    /// </summary>
    public interface ISoftware
    {
        SoftwareObject Software { get; }
        Assembly ClassAssembly { get; set; }
        Font SystemFont { get; }
    }

    /// <summary>
    /// The running application program.
    /// </summary>
    public interface IApplication
    {
        string ApplicationName { get; }
        WinApplication Application { get; }
        bool Test { get; set; }
        string ImageLocation { get; }
        bool Customizeable { get; }
        string DataLocation { get; set; }
        bool ExitApp { get; set; }
        SoftwareNameType Version { get; }
        bool InitializeStartup();
        bool InitializeStartup(SoftwareSetting settings);
        void StartApplication();
        void RestartSoftware();
        void ShowModel();
        void ShowNotification(MessageOptions options);
        MessageOptions GetMessageOptions(string message, string caption);
        void SetStatusMessage(string message);
        void Close();
        bool IsTestMode();
        void RepairDatabase();
        void RestoreDatabase();
        bool IsFormOpen(string title);
    }

    public interface IApplicationObjectSpace
    {
        IList<IObjectSpaceProvider> ObjectSpaceProviders { get; }
        IObjectSpace CreateObjectSpace();
        IObjectSpace CreateObjectSpace(Type type);
    }

    /// <summary>
    /// The edition licence: which components the installed edition may use.
    /// </summary>
    public interface IVersion
    {
        bool HasAccess(SoftwareComponent component);
    }

    public interface ICustomizingService
    {
        void DisableCustomization(Type type);
        bool CanCustomize(Type type);
    }

    /// <summary>
    /// Maintenance of a data file.
    /// </summary>
    public interface IDatabaseTools
    {
        void DropTables(string dataPath, string password);
        void DropTables(string dataPath, string password, List<string> tables);
        void RepairDatabase(string dataPath, string password);
        void PurgeDeletedRecords(Session session);
    }

    public interface IPropertyEditorFactory
    {
    }

    public interface IListViewFactory
    {
    }

    public interface ISystem
    {
    }

    public interface IApiObject
    {
        object ApiSession { get; set; }
    }

    /// <summary>
    /// Marks account classes, which are kept in the testing store in test mode.
    /// </summary>
    public interface IAccount
    {
    }

    public interface IClassAssemblyBuilder
    {
    }

    public interface IMainObject
    {
    }

    public interface IForm
    {
    }

    public interface IPropertyEditor
    {
    }

    public interface IRelationship
    {
    }

    public interface IWebDataForm
    {
    }

    public interface IRestForm
    {
    }

    public interface IWebDataSession
    {
    }
}

namespace QuabeRa.Data.Interfaces
{
    /// <summary>
    /// The settings of one data file.
    /// </summary>
    public interface ISoftwareConfiguration
    {
        string DatabaseName { get; }
        string DatabasePath { get; }
        string Id { get; set; }
    }

    public interface IVersionConfiguration
    {
        string GetVersion();
    }

    /// <summary>
    /// A wrapper over an XPO unit of work.
    /// </summary>
    public interface IDbSession : IDisposable
    {
        Session Session { get; }
        ICollection GetDeletedRecords(Type type);
        object GetObjectByKey(Type type, object key);
        void PurgeDeleted();
    }

    public interface IConnectionManager
    {
        IDbSession GetSession(ISoftwareConfiguration config);
        QuabeRa.Data.IConnection GetConnection(ISoftwareConfiguration config);
    }

    public interface ILibraryConnection
    {
        IDbSession GetSession();
    }

    /// <summary>
    /// A persistent record as the update service handles it.
    /// </summary>
    public interface IDatabaseObject
    {
        object GetKey();
        void DeleteObject();
        void SaveChanges(bool commit);
    }

    public interface IDataObjectSpace : IObjectSpace
    {
        Session Session { get; }
        Session GetSession(Type objectType);
    }

    public interface IDataObjectSpaceProvider
    {
        IDataObjectSpace CreateDataObjectSpace();
    }

    public interface IMainObjectSpaceProvider : IDataObjectSpaceProvider
    {
        IDataObjectSpaceProvider PersistentObjectSpaceProvider { get; }
    }

    public interface IMainObjectSpace
    {
        Session GetSession(Type objectType);
        void RollbackTransactions();
    }

    public interface ITestingObjectSpaceProvider
    {
        IDataObjectSpace CreateDataObjectSpace();
    }

    /// <summary>
    /// A module that copies its own data from a software update.
    /// </summary>
    public interface IUpdateModuleDataService
    {
        void UpdateDatabase(QuabeRa.Data.Helper.CloneHelper service);
    }
}

namespace QuabeRa.Data
{
    /// <summary>
    /// A connection to a data file.
    /// </summary>
    public interface IConnection : IDisposable
    {
        IDbConnection GetConnection();
        IDbSession GetSession();
        Session GetUnitOfWork();
        IObjectSpace GetObjectSpace();
        void Close();
    }
}

namespace QuabeRa.DataBuilder.Interfaces
{
    /// <summary>
    /// The settings of the data file that holds test data.
    /// </summary>
    public interface ITestingConfiguration : ISoftwareConfiguration
    {
    }
}
