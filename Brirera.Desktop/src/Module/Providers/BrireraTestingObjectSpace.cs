/*
 * XPO object space exposed as an IDataObjectSpace. GetSession ignores the requested type and
 * returns this object space's one Session, so every type shares it.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using QuabeRa.Data.Interfaces;

namespace Brirera.Desktop.Module.Providers
{
    public class BrireraTestingObjectSpace : XPObjectSpace, IDataObjectSpace
    {
        public BrireraTestingObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate)
            : base(typesInfo, xpoTypeInfoSource, createUnitOfWorkDelegate)
        {
        }

        public Session GetSession(System.Type objectType)
        {
            return Session;
        }

    }
}
