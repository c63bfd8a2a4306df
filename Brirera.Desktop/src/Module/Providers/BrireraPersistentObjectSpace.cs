/*
 * Builds an XPO object space that splits objects between two stores. When a testing object space
 * is supplied, every call about a type that implements IAccount goes to that testing space, and
 * all other types go to the main XPO session. Routing is decided per call from the type passed in,
 * or from the runtime type of the object passed in. Only OnCommitting touches both stores in one
 * call, committing the testing space before the main one. Without a testing space the class acts
 * as a plain XPObjectSpace.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using System;
using DevExpress.Data.Filtering;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Interfaces;
using QuabeRa.Data.Services;
using QuabeRa.Utils.Extensions;

namespace Brirera.Desktop.Module.Providers {
    /// <summary>
    /// Object space that sends IAccount types to a separate testing object space in test mode and
    /// leaves all other types to the base XPO space.
    /// </summary>
    public class BrireraPersistentObjectSpace : XPObjectSpace, IMainObjectSpace, IDataObjectSpace {
        /// <summary>
        /// Stays null when the three-argument constructor is used, and IsTestingType then returns
        /// false for every type.
        /// </summary>
        IDataObjectSpace testingObjectSpace;

        public BrireraPersistentObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate) : base(typesInfo, xpoTypeInfoSource, createUnitOfWorkDelegate) {
        }

        /// <summary>
        /// Chains to the base constructor first, then stores the testing space that IsTestingType
        /// checks.
        /// </summary>
        public BrireraPersistentObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate, IDataObjectSpace testingObjectSpace) : this(typesInfo, xpoTypeInfoSource, createUnitOfWorkDelegate) {
            this.testingObjectSpace = testingObjectSpace;
        }

        /// <summary>
        /// Account types get the testing session, all other types get the main session.
        /// </summary>
        public Session GetSession(Type objectType) {
            if(IsTestingType(objectType)) {
                // Callers that pick a session by type get the testing store's session here. They
                // must not mix these objects with main-session objects in one XPO operation.
                return testingObjectSpace.Session;
            }

            return Session;
        }


        public override object GetKeyValue(object obj) {
            // The null check comes before GetType, so a null obj fails with an argument error
            // instead of a null reference.
            Guard.ArgumentNotNull(obj, "obj");
            var objType = obj.GetType();
            // Routing uses the runtime type of obj. A subclass instance whose class implements
            // IAccount goes to the testing space even when held through a base type.
            if(IsTestingType(objType)) {
                return testingObjectSpace.GetKeyValue(obj);
            }

            return base.GetKeyValue(obj);
        }
        public override string GetKeyValueAsString(object obj) {
            Guard.ArgumentNotNull(obj, "obj");

            var objType = obj.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.GetKeyValueAsString(obj);
            }

            return base.GetKeyValueAsString(obj);
        }
        public override object FindObject(Type objectType, CriteriaOperator criteria, bool inTransaction) {
            if(IsTestingType(objectType)) {
                return testingObjectSpace.FindObject(objectType, criteria, inTransaction);
            }

            return base.FindObject(objectType, criteria, inTransaction);
        }
        public override object CreateObject(Type type) {
            if(IsTestingType(type)) {
                // The testing space creates the object, so it belongs to that space and not to
                // this one's session.
                var testingObject =  testingObjectSpace.CreateObject(type);
                // A new API-backed test object gets its session from the API service if it has
                // none yet; a null session from the service leaves the object unchanged.
                if(testingObject.GetType().InheritsOrImplements(typeof(IApiObject))) {

                    var apiObject = (IApiObject)testingObject;
                    if(apiObject.ApiSession == null) {
                        var service = ApiServiceRepository.GetService(type, null);
                        var session = service.GetSession(type);
                        if(session != null) {
                            apiObject.ApiSession = session;
                        }
                    }                    
                }

                return testingObject;
            }

            return base.CreateObject(type);
        }
        public override System.Collections.IList CreateCollection(Type objectType, CriteriaOperator criteria, System.Collections.Generic.IList<SortProperty> sorting) {
            // Criteria and sorting are passed on unchanged, so they must be valid for the testing
            // store.
            if(IsTestingType(objectType)) {
                return testingObjectSpace.CreateCollection(objectType, criteria, sorting);
            }

            return base.CreateCollection(objectType, criteria, sorting);
        }
        public override object GetObject(object objectFromDifferentObjectSpace) {
            // A null argument returns null without asking either store.
            if(objectFromDifferentObjectSpace == null) {
                return null;
            }

           var objType = objectFromDifferentObjectSpace.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.GetObject(objectFromDifferentObjectSpace);
            }

            return base.GetObject(objectFromDifferentObjectSpace);
        }
        public override object GetObjectKey(Type objectType, string objectKeyString) {
            // The key string is parsed by the space that owns the type, so key formats of the two
            // stores can differ.
            if(IsTestingType(objectType)) {
                return testingObjectSpace.GetObjectKey(objectType, objectKeyString);
            }

            return base.GetObjectKey(objectType, objectKeyString);
        }

        public override object GetObjectByKey(Type type, object key) {
            if(IsTestingType(type)) {
                return testingObjectSpace.GetObjectByKey(type, key);
            }

            return base.GetObjectByKey(type, key);
        }

        /// <summary>
        /// Pending test-store changes are committed before the main commit. They are not rolled
        /// back if the main commit then fails. Without a testing space only the main commit runs.
        /// </summary>
        protected override void OnCommitting(System.ComponentModel.CancelEventArgs args) {
            if(testingObjectSpace != null && testingObjectSpace.IsModified) {
                // Runs only when the testing space reports changes, so an unchanged testing store
                // adds no commit.
                testingObjectSpace.CommitChanges();           
            }

            // The main store's commit logic starts only after the testing commit has returned.
            base.OnCommitting(args);
        }
        protected override object CreateObjectCore(Type objectType) {
            if(IsTestingType(objectType)) {
                // Unlike CreateObject, this path assigns no ApiSession to the new testing object.
                return testingObjectSpace.CreateObject(objectType);
            }

            return base.CreateObjectCore(objectType);
        }

        public override bool IsNewObject(object obj) {
            if(obj == null) {
                // A null object counts as not new instead of throwing.
                return false;
            }

            var objType = obj.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.IsNewObject(obj);
            }

            return base.IsNewObject(obj);
        }

        public override bool IsDeletedObject(object obj) {
            if(obj == null) {
                // A null object counts as not deleted instead of throwing.
                return false;
            }
            var objType = obj.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.IsDeletedObject(obj);
            }

            return base.IsDeletedObject(obj);
        }

        /// <summary>
        /// Unlike IsNewObject and IsDeletedObject, a null obj throws here.
        /// </summary>
        public override bool IsObjectToSave(object obj) {
            var objType = obj.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.IsObjectToSave(obj);
            }

            return base.IsObjectToSave(obj);
        }

        public override bool IsObjectToDelete(object obj) {

            // As with IsObjectToSave, a null obj throws here because GetType is called without a
            // check.
            var objType = obj.GetType();
            if(IsTestingType(objType)) {
                return testingObjectSpace.IsObjectToDelete(obj);
            }

            return base.IsObjectToDelete(obj);
        }

        public override bool Contains(object obj) {

            // A null obj throws. Otherwise the routing is the same as the other members, written
            // with the check inverted.
            if(!IsTestingType(obj.GetType())) {
                return base.Contains(obj);
            }

            return testingObjectSpace.Contains(obj);
        }

        /// <summary>
        /// Returns false when there is no testing space, so every type stays in the main store.
        /// </summary>
        private bool IsTestingType(Type type) {
            if(testingObjectSpace == null) {
                return false;
            }
            // For example, in test mode an account class that implements IAccount goes to the
            // testing space, and any other entity stays in the main store.
            return type.ImplementsInterface<IAccount>();
        }

        public void RollbackTransactions() {
            // Only this space's Rollback is called here. The testing space is not rolled back
            // directly by this method.
            Rollback(true);
        }
    }
}
