/*
 * Persistent XPO record for a diagram, pairing a display Name with a binary Content payload that
 * is loaded only when first read.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Xpo.DB;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Documents.BusinessObjects
{
    public class BrireraDiagramObject : TigerObjectBase
    {
        public BrireraDiagramObject()
            : base() { }

        public BrireraDiagramObject(Session session)
            : base(session) { }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetPropertyValue("Name", ref _Name, value); }
        }

        /// <summary>
        /// Delayed makes XPO fetch these bytes on first access rather than with the row, and
        /// Browsable(false) keeps the raw array out of generated views.
        /// </summary>
        [Delayed]
        [Browsable(false)]
        public byte[] Content
        {
            get { return GetDelayedPropertyValue<byte[]>("Content"); }
            set { SetDelayedPropertyValue("Content", value); }
        }
    }
}
