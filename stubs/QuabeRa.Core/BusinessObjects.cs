// Stand-in for the QuabeRa business objects: the software definition stored in the data file.
using System;
using System.Runtime.CompilerServices;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using QuabeRa.Core.Enums;
using QuabeRa.Data.Interfaces;

namespace QuabeRa.Core.Enums
{
    public enum SoftwareComponent
    {
        NotSelected = 0,
        Automation = 1,
        Reports = 2,
        ReportsV2 = 3,
        Snap = 4,
        Dashboard = 5,
        Dashboards = 6,
        AuditTrail = 7,
        KPI = 8,
        StateMachine = 9,
        AnalysisServices = 10,
        SecurityAccess = 11,
        Security = 12
    }

    /// <summary>
    /// How a form is shown, and for documents which document class it is based on.
    /// </summary>
    public enum FormObjectType
    {
        Standard = 0,
        PopupView = 1,
        Singleton = 2,
        PdfDocument = 3,
        DiagramDocument = 4
    }

    public enum FormPropertyType
    {
        Text = 0,
        Number = 1,
        Date = 2,
        YesNo = 3
    }

    public enum SoftwareNameType
    {
        Desktop = 0,
        Designer = 1
    }
}

namespace QuabeRa.Core.BusinessObjects
{
    /// <summary>
    /// Base of the framework's persistent classes: a BaseObject that the update service can
    /// save and delete.
    /// </summary>
    [NonPersistent]
    public class TigerObjectBase : BaseObject, IDatabaseObject
    {
        public TigerObjectBase()
            : base()
        {
        }

        public TigerObjectBase(Session session)
            : base(session)
        {
        }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            return GetPropertyValue<T>(name);
        }

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            SetPropertyValue(name, value);
        }

        public object GetKey()
        {
            return Oid;
        }

        public void DeleteObject()
        {
            Delete();
        }

        /// <summary>
        /// Saves the object, and with commit also commits the unit of work it belongs to.
        /// </summary>
        public void SaveChanges(bool commit)
        {
            Save();
            if (commit)
            {
                Session.CommitTransaction();
            }
        }
    }

    public class SoftwareObject : TigerObjectBase
    {
        public enum DocumentInterface
        {
            MultipleTabs = 0,
            Mdi = 1,
            MdiWindowss = 2,
            Sdi = 3,
            Outlook = 4,
            Modern = 5
        }

        public SoftwareObject(Session session) : base(session) { }

        public string SoftwareTitle;
        public string SoftwareVersion;
        public string HelpFilePath;
        public string IconPath;
        public string SoftwareSkin;
        public byte[] ImageSplashScreen;
        public DocumentInterface SoftwareInterface;

        [Association("Software-Addons")]
        public XPCollection<SoftwareAddonObject> Addons => GetCollection<SoftwareAddonObject>("Addons");

        [Association("Software-Forms")]
        public XPCollection<FormObject> Forms => GetCollection<FormObject>("Forms");

        [Association("Software-FormRelations")]
        public XPCollection<FormRelationObject> FormRelations => GetCollection<FormRelationObject>("FormRelations");
    }

    public class SoftwareAddonObject : TigerObjectBase
    {
        public SoftwareAddonObject(Session session) : base(session) { }

        public SoftwareComponent Addon;
        public bool IsEnabled;

        [Association("Software-Addons")]
        public SoftwareObject Software { get => Get<SoftwareObject>(); set => Set(value); }
    }

    public class ProjectObject : TigerObjectBase
    {
        public ProjectObject(Session session) : base(session) { }

        public string Name;
        public string FolderName;
    }

    public class FormObject : TigerObjectBase
    {
        public FormObject(Session session) : base(session) { }

        public string Name;
        public string Caption;
        public FormObjectType FormType;
        public string FormImageName;
        public bool ShowListDetail;
        public ProjectObject Project { get => Get<ProjectObject>(); set => Set(value); }

        [Association("Software-Forms")]
        public SoftwareObject Software { get => Get<SoftwareObject>(); set => Set(value); }

        [Association("Form-Properties")]
        public XPCollection<FormPropertyObject> Properties => GetCollection<FormPropertyObject>("Properties");

        [Association("Form-StaticImages")]
        public XPCollection<StaticImageObject> StaticImages => GetCollection<StaticImageObject>("StaticImages");

        [Association("Form-Hyperlinks")]
        public XPCollection<StaticHyperlinkObject> Hyperlinks => GetCollection<StaticHyperlinkObject>("Hyperlinks");

        [Association("Form-StaticTexts")]
        public XPCollection<StaticTextObject> StaticTexts => GetCollection<StaticTextObject>("StaticTexts");

        [Association("Form-Browser")]
        public XPCollection<BrowserObject> Browser => GetCollection<BrowserObject>("Browser");

        /// <summary>
        /// The name of the form's generated class: the form's name without spaces.
        /// </summary>
        public string GetName()
        {
            return (Name ?? string.Empty).Replace(" ", "");
        }
    }

    public class FormPropertyObject : TigerObjectBase
    {
        public FormPropertyObject(Session session) : base(session) { }

        public string Name;
        public FormPropertyType PropertyType;

        [Association("Form-Properties")]
        public FormObject Form { get => Get<FormObject>(); set => Set(value); }

        [Association("Property-Rules")]
        public XPCollection<FormPropertyRuleObject> Rules => GetCollection<FormPropertyRuleObject>("Rules");

        [Association("Property-Items")]
        public XPCollection<FormPropertyItemObject> PropertyItems => GetCollection<FormPropertyItemObject>("PropertyItems");
    }

    public class FormPropertyRuleObject : TigerObjectBase
    {
        public FormPropertyRuleObject(Session session) : base(session) { }

        public string Name;

        [Association("Property-Rules")]
        public FormPropertyObject Property { get => Get<FormPropertyObject>(); set => Set(value); }
    }

    public class FormPropertyItemObject : TigerObjectBase
    {
        public FormPropertyItemObject(Session session) : base(session) { }

        public string Name;

        [Association("Property-Items")]
        public FormPropertyObject Property { get => Get<FormPropertyObject>(); set => Set(value); }
    }

    public class StaticImageObject : TigerObjectBase
    {
        public StaticImageObject(Session session) : base(session) { }

        public string Name;
        public byte[] Image;

        [Association("Form-StaticImages")]
        public FormObject Form { get => Get<FormObject>(); set => Set(value); }
    }

    public class StaticHyperlinkObject : TigerObjectBase
    {
        public StaticHyperlinkObject(Session session) : base(session) { }

        public string Caption;
        public string Url;

        [Association("Form-Hyperlinks")]
        public FormObject Form { get => Get<FormObject>(); set => Set(value); }
    }

    /// <summary>
    /// A text shown on a form; Text holds RTF or plain text.
    /// </summary>
    public class StaticTextObject : TigerObjectBase
    {
        public StaticTextObject(Session session) : base(session) { }

        public string Name;
        public string Text;

        [Association("Form-StaticTexts")]
        public FormObject Form { get => Get<FormObject>(); set => Set(value); }
    }

    public class BrowserObject : TigerObjectBase
    {
        public BrowserObject(Session session) : base(session) { }

        public string Name;
        public string Url;

        [Association("Form-Browser")]
        public FormObject Form { get => Get<FormObject>(); set => Set(value); }
    }

    public class FormRelationObject : TigerObjectBase
    {
        public FormRelationObject(Session session) : base(session) { }

        public string Name;
        public ProjectObject Project { get => Get<ProjectObject>(); set => Set(value); }

        [Association("Software-FormRelations")]
        public SoftwareObject Software { get => Get<SoftwareObject>(); set => Set(value); }
    }

    /// <summary>
    /// The software's licence: the licence server address, the serial that activates it, the
    /// serial the user registered, the trial text and the trial uses left.
    /// </summary>
    public class LicenseObject : TigerObjectBase
    {
        public LicenseObject(Session session) : base(session) { }

        public string LicenseUrl;
        public string ActivationSerial;
        public string SerialNumber;
        public string TrialHTML;
        public string SoftwareName;
        public int TrialPeriodDays;
        public DateTime LastLicenseDate;
        public int Attempts;
    }

    /// <summary>
    /// A form whose data comes from a table of a web database.
    /// </summary>
    public class WebDataFormObject : TigerObjectBase
    {
        public WebDataFormObject(Session session) : base(session) { }

        public string Name;
        public string TableName;
        public ProjectObject Project { get => Get<ProjectObject>(); set => Set(value); }
    }

    public class RestFormObject : TigerObjectBase
    {
        public RestFormObject(Session session) : base(session) { }

        public string Name;
    }
}
