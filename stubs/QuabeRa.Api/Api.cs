// Stand-in for QuabeRa.Api (the web API access of web data forms).
using System;
using DevExpress.Xpo;
using QuabeRa.Api.BusinessObjects;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Interfaces;

namespace QuabeRa.Api.BusinessObjects
{
    /// <summary>
    /// A web database: its address and its database name.
    /// </summary>
    public class WebsiteDatabaseObject : TigerObjectBase
    {
        public WebsiteDatabaseObject(Session session) : base(session) { }

        public string Url { get => Get<string>(); set => Set(value); }
        public string DatabaseName { get => Get<string>(); set => Set(value); }
    }
}

namespace QuabeRa.Api.Sessions
{
    /// <summary>
    /// The web API access of one web data form: the address of its table's resource.
    /// </summary>
    public class WebDataApiSession : IWebDataSession
    {
        protected readonly WebsiteDatabaseObject database;
        protected readonly WebDataFormObject form;

        public WebDataApiSession(WebsiteDatabaseObject database, WebDataFormObject form)
        {
            if (database == null || form == null)
            {
                throw new ArgumentNullException(database == null ? "database" : "form");
            }
            this.database = database;
            this.form = form;
        }

        public string ResourceUrl
        {
            get { return (database.Url ?? string.Empty).TrimEnd('/') + GetResource(); }
        }

        public string GetDatabaseName()
        {
            return database.DatabaseName;
        }

        protected virtual string GetResource()
        {
            return "/" + (form.TableName ?? string.Empty).ToLower();
        }
    }
}
