// Stand-in for the QuabeRa singletons: the running software, its licence and edition, its types.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DevExpress.Xpo;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data;
using QuabeRa.Utils.Attributes;

namespace QuabeRa.Core.Singletons
{
    /// <summary>
    /// The software defined in the default data file (its one SoftwareObject), read again when the
    /// default data file changes.
    /// </summary>
    [Singleton]
    public class SoftwareSingleton : ISoftware
    {
        private SoftwareObject software;
        private Session readFrom;
        private Font systemFont;

        public SoftwareObject Software
        {
            get
            {
                Session session = DefaultConnectionManager.Instance.DefaultSession;
                if (session == null)
                {
                    throw new InvalidOperationException("No default data file is set.");
                }
                if (software == null || readFrom != session)
                {
                    software = session.FindObject<SoftwareObject>(null);
                    readFrom = session;
                }
                return software;
            }
        }

        public Assembly ClassAssembly { get; set; }

        public Font SystemFont
        {
            get
            {
                if (systemFont == null)
                {
                    systemFont = new Font("Segoe UI", 9f);
                }
                return systemFont;
            }
        }
    }

    /// <summary>
    /// The licence stored in the default data file, and the maker's licence server.
    /// </summary>
    [Singleton]
    public class LicenseSingleton
    {
        private static readonly LicenseSingleton instance = new LicenseSingleton();
        private LicenseObject license;

        public static LicenseSingleton Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The licence row of the data file; a data file without one has an empty licence (a new
        /// object, stored when it is saved).
        /// </summary>
        public LicenseObject License
        {
            get
            {
                Session session = DefaultConnectionManager.Instance.DefaultSession;
                if (session == null)
                {
                    throw new InvalidOperationException("No default data file is set.");
                }
                if (license == null || license.Session != session)
                {
                    license = session.FindObject<LicenseObject>(null) ?? new LicenseObject(session);
                }
                return license;
            }
        }

        /// <summary>
        /// Asks the maker's licence server whether the serial is registered. This stand-in has no
        /// licence server and refuses every serial.
        /// </summary>
        public bool CheckLicense(string serial)
        {
            return false;
        }
    }

    /// <summary>
    /// The generated form classes known to the program.
    /// </summary>
    [Singleton]
    public class AvailableTypeRepository
    {
        private static readonly AvailableTypeRepository instance = new AvailableTypeRepository();
        private readonly List<Type> types = new List<Type>();

        public static AvailableTypeRepository Instance
        {
            get { return instance; }
        }

        public IList<Type> Types
        {
            get { return types.AsReadOnly(); }
        }

        public void AddType(Type type)
        {
            if (type != null && !types.Contains(type))
            {
                types.Add(type);
            }
        }
    }

    /// <summary>
    /// The edition licence. This stand-in holds no edition key and grants no component.
    /// </summary>
    [Singleton]
    public class VersionControl : IVersion
    {
        public bool HasAccess(SoftwareComponent component)
        {
            return false;
        }
    }

    [Singleton]
    public class SystemSingleton : ISystem
    {
    }
}
