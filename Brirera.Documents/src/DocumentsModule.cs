/*
 * Registers the Documents module with the XAF framework: it requires the system module, supplies a
 * single database updater, and lets calculated persistent aliases adjust the type metadata.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.Updating;
using Brirera.Documents.DatabaseUpdate;

namespace Brirera.Documents
{    
    public sealed class DocumentsModule : ModuleBase {
        private System.ComponentModel.IContainer components;
        public DocumentsModule() {
            InitializeComponent();
            // This is set on the type, so it applies to every BaseObject in the application, not
            // only to this module's objects.
            BaseObject.OidInitializationMode = OidInitializationMode.AfterConstruction;
        }
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            // The updater receives the database's stored version so it can decide which schema or
            // data updates to run.
            ModuleUpdater updater = new Updater(objectSpace, versionFromDB);
            return new ModuleUpdater[] { updater };
        }
        public override void Setup(XafApplication application) {
            base.Setup(application);
        }
        public override void CustomizeTypesInfo(ITypesInfo typesInfo) {
            base.CustomizeTypesInfo(typesInfo);
            // Runs after the base customization so that the alias handling sees the types already
            // registered.
            CalculatedPersistentAliasHelper.CustomizeTypesInfo(typesInfo);
        }
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule));
        }
    }
}
