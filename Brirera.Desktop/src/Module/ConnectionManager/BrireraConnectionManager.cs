/*
 * Connection manager that sends some object types to a designer-side default session and all
 * others to the base multi-project logic. Both GetSession overloads ask CheckForDefaultSession
 * first. When it answers yes, GetDefaultSession builds a fresh BrireraDesignerConfiguration, gets
 * a connection for it from the IConnectionManager registered in TypeRepository, and opens a
 * session from that pair. The GetConnection overrides only forward to the base.
 */
using System;
using QuabeRa.ModuleBase.Interfaces;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Data;
using QuabeRa.Data.ConnectionManagers;
using QuabeRa.Data.Interfaces;
using QuabeRa.Core.Helper;
using QuabeRa.Core.Settings;
using Brirera.Desktop.Module.Configuration;

namespace Brirera.Desktop.Module.ConnectionManager
{
    [QuabeRa.Utils.Attributes.Singleton]
    public class BrireraConnectionManager : VistaMultiProjectConnectionManager
    {
        /// <summary>
        /// Hides the inherited Instance and creates a BrireraConnectionManager on the first read,
        /// keeping it in the private static field below.
        /// </summary>
        public new static ConnectionManagerBase Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BrireraConnectionManager();
                }

                return instance;
            }
        }

        private static ConnectionManagerBase instance;

        public BrireraConnectionManager()
        {
        }

        /// <summary>
        /// ProjectObject always uses the default session. Any other type does so only when the
        /// registered ICustomizingService allows customizing and LocalDatabaseCheckHelper marks the
        /// type for the local database.
        /// </summary>
        protected override bool CheckForDefaultSession(Type objectType)
        {
            if (objectType == typeof(ProjectObject))
                return true;
            else
            {
                var customizingService = QuabeRa.Utils.Repository.TypeRepository.GetItem<ICustomizingService>();
                return customizingService.CanCustomize() && LocalDatabaseCheckHelper.StoreInLocalDatabase(objectType);
            }
        }

        protected override IDbSession GetDefaultSession()
        {
            var config = new BrireraDesignerConfiguration();
            var connection = QuabeRa.Utils.Repository.TypeRepository.GetItem<IConnectionManager>().GetConnection(config);
            return GetSession(config, connection);
        }

        public override IDbSession GetSession<T>()
        {
            if (CheckForDefaultSession(typeof(T)))
                return GetDefaultSession();
            return base.GetSession<T>();
        }

        public override IDbSession GetSession(Type objectType)
        {
            if (CheckForDefaultSession(objectType))
                return GetDefaultSession();

            return base.GetSession(objectType);
        }

        public override IConnection GetConnection(bool isReadOnly = false)
        {
            return base.GetConnection(isReadOnly);
        }

        public override IConnection GetConnection(ISoftwareConfiguration config, bool isReadOnly = false)
        {
            return base.GetConnection(config, isReadOnly);
        }

    }
}
