/*
 * Supplies database sessions for ILibraryConnection. Each helper creates one
 * BrireraDesktopConfiguration when it is constructed, and every GetSession call passes it to the
 * IConnectionManager currently registered in TypeRepository.
 */
using Brirera.Desktop.Module.Configuration;

using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Interfaces;
using QuabeRa.Utils;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.Helper
{
    public class LibraryConnectionHelper : ILibraryConnection
    {
        private BrireraDesktopConfiguration config;
        public LibraryConnectionHelper()
        {            
            config = new BrireraDesktopConfiguration();
        }
        public IDbSession GetSession()
        {            
            return TypeRepository.GetItem<IConnectionManager>().GetSession(config);
        }
    }
}
