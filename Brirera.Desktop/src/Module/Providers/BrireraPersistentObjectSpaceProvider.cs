/*
 * Creates XPO object spaces that are always BrireraPersistentObjectSpace instances, with
 * main-store units of work built as XpoUnitOfWork on this provider's data layer. In test mode each
 * new space also gets its own testing object space, built from the testing configuration, to hold
 * IAccount types. XAF's own space creation goes through the same method, so both paths give the
 * same kind of space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using Brirera.Desktop.Interfaces;
using System.Data;
using QuabeRa.Data.Interfaces;
using QuabeRa.Data.Providers;
using QuabeRa.Data.Sessions;
using QuabeRa.DataBuilder.Interfaces;
using QuabeRa.Core.Interfaces;
using QuabeRa.Utils;

namespace Brirera.Desktop.Module.Providers {
    public class BrireraPersistentObjectSpaceProvider : DevExpress.ExpressApp.Xpo.XPObjectSpaceProvider, IDataObjectSpaceProvider {
        public BrireraPersistentObjectSpaceProvider(string connectionString) : base(connectionString) {
        }

        public BrireraPersistentObjectSpaceProvider(IDbConnection connection) : base(connection) {
        }

        public BrireraPersistentObjectSpaceProvider(IDbConnection connection, ITypesInfo typeInfo) : base(connection) {
        }

        public BrireraPersistentObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider) : base(dataStoreProvider) {
        }

        public BrireraPersistentObjectSpaceProvider(string connectionString, IDbConnection connection) : base(connectionString, connection) {
        }

        public BrireraPersistentObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, bool threadSafe) : base(dataStoreProvider, threadSafe) {
        }

        public BrireraPersistentObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource) : base(dataStoreProvider, typesInfo, xpoTypeInfoSource) {
        }

        public BrireraPersistentObjectSpaceProvider(string connectionString, IDbConnection connection, bool threadSafe) : base(connectionString, connection, threadSafe) {
        }

        public BrireraPersistentObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, bool threadSafe) : base(dataStoreProvider, typesInfo, xpoTypeInfoSource, threadSafe) {
        }

        /// <summary>
        /// Creates the data layer on first use through CreateObjectSpace. In test mode each call
        /// builds a new testing provider and testing object space.
        /// </summary>
        public IDataObjectSpace CreateDataObjectSpace() {
            // CreateObjectSpace is called only for its side effect of setting up DataLayer. The
            // space it returns is disposed at once.
            if(DataLayer == null) {
                CreateObjectSpace().Dispose();
            }

            // Test mode needs both conditions: the registered application must be an
            // IBrireraApplication, and IsTestMode must return true. Otherwise the plain space
            // below is returned.
            if(TypeRepository.GetItem<IApplication>() is IBrireraApplication brireraApplication && brireraApplication.IsTestMode()) {
                var provider = new BrireraTestingObjectSpaceProvider(new AutoCreateConnectionProvider(TypeRepository.GetItem<ITestingConfiguration>()));

                // The lambda reads DataLayer each time it creates a unit of work, so later
                // sessions use the provider's current data layer.
                return new BrireraPersistentObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer), provider.CreateDataObjectSpace());
            }

            // No testing space is passed here, so every type, IAccount types included, stays in
            // the main store.
            return new BrireraPersistentObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer));
        }

        /// <summary>
        /// Every unit of work the provider creates is an XpoUnitOfWork.
        /// </summary>
        protected override UnitOfWork CreateUnitOfWork(IDataLayer dataLayer) {
            // Each unit of work is built from the data layer that the delegate passes in.
            return new XpoUnitOfWork(dataLayer);
        }

        /// <summary>
        /// Routes XAF object space creation through CreateDataObjectSpace, so test-mode routing
        /// applies to every space.
        /// </summary>
        protected override IObjectSpace CreateObjectSpaceCore() {
            // Every IObjectSpace from this provider is therefore a BrireraPersistentObjectSpace.
            return CreateDataObjectSpace();
        }
    }
}
