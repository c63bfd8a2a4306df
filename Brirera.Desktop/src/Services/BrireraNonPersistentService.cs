/*
 * Extends the shared non-persistent object service without changing its behaviour: the constructor
 * is empty and ObjectsGetting only passes the event on to the base handler.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using QuabeRa.Core.Interfaces;

namespace Brirera.Desktop.Services
{
    public class BrireraNonPersistentService : QuabeRa.Core.NonPersistent.NonPersistentService
    {
        #region Constructors

        public BrireraNonPersistentService()
        {

        }

        #endregion

        #region EventHandlers

        protected override void ObjectsGetting(object sender, ObjectsGettingEventArgs e)
        {
            base.ObjectsGetting(sender, e);
        }

        #endregion
    }
}
