/*
 * Plugs the documents module into the XAF application. The constructor declares the framework's
 * system module as a dependency. Database updates go through one Updater, built from the object
 * space and the stored version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using Brirera.Documents.DatabaseUpdate;

namespace Brirera.Documents
{
    // For more typical usage scenarios, be sure to check out https://documentation.devexpress.com/eXpressAppFramework/DevExpressExpressAppModuleBasetopic.aspx.
    public sealed class BrireraDocumentsModule : ModuleBase
    {
        private IContainer components;

        public BrireraDocumentsModule()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The framework calls this during database update. The version read from the database is
        /// passed to the Updater unchanged, and it is the only updater returned.
        /// </summary>
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            ModuleUpdater updater = new Updater(objectSpace, versionFromDB);
            return new ModuleUpdater[] { updater };
        }

        static BrireraDocumentsModule()
        {
        }

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            // Manage various aspects of the application UI and behavior at the module level.
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on explicit disposal, not from a finalizer,
            // and always before the base class cleans up.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule));
        }

    }
}
