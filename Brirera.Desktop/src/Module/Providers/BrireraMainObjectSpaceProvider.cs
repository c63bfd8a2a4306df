/*
 * Non-persistent object space provider that pairs each object space with a persistent one. Each
 * CreateObjectSpace call returns a MainObjectSpace built from this provider's types info and
 * entity store, plus a new data object space from PersistentObjectSpaceProvider.
 */
using Brirera.Desktop.Interfaces;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using QuabeRa.Data.Interfaces;
using QuabeRa.Data.Providers;
using QuabeRa.Utils;

namespace Brirera.Desktop.Module.Providers
{
    public class BrireraMainObjectSpaceProvider : NonPersistentObjectSpaceProvider, IMainObjectSpaceProvider
    {
        public IDataObjectSpaceProvider PersistentObjectSpaceProvider { get; private set; }

        /// <summary>
        /// Builds the persistent provider from the running application's Config, wrapped in an
        /// AutoCreateConnectionProvider.
        /// </summary>
        public BrireraMainObjectSpaceProvider(ITypesInfo typesInfo, NonPersistentTypeInfoSource typeInfoSource)
            : base(typesInfo, typeInfoSource)
        {
            var brireraApplication = TypeRepository.GetItem<QuabeRa.Core.Interfaces.IApplication>() as IBrireraApplication;
            // The registered application must implement IBrireraApplication, otherwise the cast yields
            // null and reading Config throws.
            PersistentObjectSpaceProvider = new BrireraPersistentObjectSpaceProvider(new AutoCreateConnectionProvider(brireraApplication.Config));
        }

        /// <summary>
        /// Uses the caller's persistent provider as given and does not consult the application
        /// registry.
        /// </summary>
        public BrireraMainObjectSpaceProvider(ITypesInfo typesInfo, NonPersistentTypeInfoSource typeInfoSource, IDataObjectSpaceProvider persistentObjectSpaceProvider)
            : base(typesInfo, typeInfoSource)
        {
            PersistentObjectSpaceProvider = persistentObjectSpaceProvider;
        }

        public IDataObjectSpace CreateDataObjectSpace()
        {
            return new MainObjectSpace(TypesInfo, EntityStore, PersistentObjectSpaceProvider.CreateDataObjectSpace());
        }

        /// <summary>
        /// Routing the base entry point here means object spaces from either method are
        /// MainObjectSpace instances.
        /// </summary>
        public override IObjectSpace CreateObjectSpace()
        {
            return CreateDataObjectSpace();
        }
    }
}
