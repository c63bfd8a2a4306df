/*
 * Copies persistent objects field by field from a source XPO session into a target session, and
 * carries deletions over from source to target. CloneProperties overrides the base clone step. It
 * walks the public instance fields of the clone, skips key fields and four named fields, clones
 * enumerable values through Clone and assigns all other values directly. SyncDeletedObjects works
 * on one type per call. It deletes the target object that matches each deleted source record, then
 * purges deleted records in both sessions.
 */
using System;
using System.Reflection;
using QuabeRa.Data.Helper;
using QuabeRa.Data.Interfaces;
using QuabeRa.Utils.Extensions;
using DevExpress.Xpo;

namespace Brirera.Desktop.Module.Services {
    /// <summary>
    /// Copies records from the source session into the target session, and propagates deletions.
    /// </summary>
    public class UpdateService: CloneHelper {
        public UpdateService(Session source, Session target): base(source, target) {
        }

        /// <summary>
        /// Only public instance fields are copied; properties are not. Key fields are skipped so
        /// the clone keeps its own key. TrialPeriodDays, SoftwareAddOn, CreatedBy and SoftwareSkin
        /// are skipped too, so the target keeps its own values for them.
        /// </summary>
        protected override void CloneProperties(object original, object clone, bool sync, bool includeReferences = true, object parent = null) {
            var cloneFields = clone.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

            foreach(var fieldInfo in cloneFields) {                
                if(fieldInfo.GetCustomAttribute<KeyAttribute>() == null) {
                    if(fieldInfo.Name == "TrialPeriodDays" || fieldInfo.Name == "SoftwareAddOn" || fieldInfo.Name == "CreatedBy" || fieldInfo.Name == "SoftwareSkin") {
                        continue;
                    }

                    // Values of enumerable field types are cloned recursively into the target; other
                    // values are assigned by reference.
                    if(fieldInfo.FieldType.InheritsOrImplements(typeof(System.Collections.IEnumerable))) {                        
                        object cloneValue = Clone(fieldInfo.GetValue(original), sync, includeReferences);
                        fieldInfo.SetValue(clone, cloneValue);

                    } else {
                        var value = fieldInfo.GetValue(original);
                        fieldInfo.SetValue(clone, value);
                    }
                }                
            }
        }

        public void SyncDeletedObjects(Type type) {
            var sourceObjectsDeleted = SourceSession.GetDeletedRecords(type);
            var targetObjectsDeleted = TargetSession.GetDeletedRecords(type);

            // With no deletions in the source, the target is left untouched and neither session is
            // purged.
            if(sourceObjectsDeleted.Count == 0) {
                return;
            }

            IDatabaseObject targetObject = null;

            foreach(IDatabaseObject sourceObjectDeleted in sourceObjectsDeleted) {
                // Target objects are matched by the source object's key, and keys with no target
                // object are skipped. Each deletion is saved right away.
                targetObject = TargetSession.GetObjectByKey(type, sourceObjectDeleted.GetKey()) as IDatabaseObject;
                if(targetObject != null) {
                    targetObject.DeleteObject();
                    targetObject.SaveChanges(true);                    
                }
            }
            // Both sessions are purged only after every source deletion has been applied to the
            // target.
            TargetSession.PurgeDeleted();
            SourceSession.PurgeDeleted();
        }
    }
}
