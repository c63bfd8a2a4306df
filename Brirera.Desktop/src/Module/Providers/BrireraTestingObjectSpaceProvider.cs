/*
 * Test-data provider whose constructors pass their arguments straight to XPObjectSpaceProvider,
 * with the thread-safe overloads adding a fixed false. CreateDataObjectSpace first makes sure a
 * data layer exists, then builds each object space with a factory that opens units of work on that
 * layer. The base CreateObjectSpaceCore path is routed through it, and the data-layer and
 * unit-of-work overrides keep the base behaviour.
 */
using System.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using QuabeRa.Data.Interfaces;

namespace Brirera.Desktop.Module.Providers
{
    /// <summary>
    /// XPO provider for test data whose object spaces are always BrireraTestingObjectSpace instances.
    /// </summary>
    public class BrireraTestingObjectSpaceProvider : XPObjectSpaceProvider, ITestingObjectSpaceProvider
    {
        private IDataLayer TestingDataLayer { get; set; }

        #region Constructors

        public BrireraTestingObjectSpaceProvider(string connectionString)
            : base(connectionString)
        {
        }

        public BrireraTestingObjectSpaceProvider(IDbConnection connection)
            : base(connection)
        {
        }

        public BrireraTestingObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider)
            : base(dataStoreProvider)
        {
        }

        public BrireraTestingObjectSpaceProvider(string connectionString, IDbConnection connection)
            : base(connectionString, connection)
        {
        }

        public BrireraTestingObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, bool threadSafe)
            : base(dataStoreProvider, threadSafe, false)
        {
        }

        public BrireraTestingObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource)
            : base(dataStoreProvider, typesInfo, xpoTypeInfoSource)
        {
        }

        public BrireraTestingObjectSpaceProvider(string connectionString, IDbConnection connection, bool threadSafe)
            : base(connectionString, connection, threadSafe, false)
        {
        }

        public BrireraTestingObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, bool threadSafe)
            : base(dataStoreProvider, typesInfo, xpoTypeInfoSource, threadSafe, false)
        {
        }

        #endregion Constructors

        /// <summary>
        /// When DataLayer is still null, CreateObjectSpace is called only for its effect on
        /// DataLayer, and the object space it returns is dropped.
        /// </summary>
        public IDataObjectSpace CreateDataObjectSpace()
        {
            if (DataLayer == null)
                CreateObjectSpace();

            // The lambda reads DataLayer each time a unit of work is needed, not when the object
            // space is built.
            return new BrireraTestingObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer));
        }

        /// <summary>
        /// Base requests for an object space end up here, so they get the same type as direct
        /// CreateDataObjectSpace calls.
        /// </summary>
        protected override IObjectSpace CreateObjectSpaceCore()
        {
            return CreateDataObjectSpace();
        }

        protected override IDataLayer CreateDataLayer(IDataStore dataStore)
        {
            return base.CreateDataLayer(dataStore);
        }

        protected override UnitOfWork CreateUnitOfWork(IDataLayer dataLayer)
        {
            return base.CreateUnitOfWork(dataLayer);
        }
    }
}
