/*
 * Web API session for a data form that builds the resource path from the form's project folder,
 * the database name and the table name.
 */
using System.Windows.Forms;

using QuabeRa.Api.BusinessObjects;
using QuabeRa.Api.Sessions;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.Sessions
{
    public class BrireraWebApiSession : WebDataApiSession
    {
        public BrireraWebApiSession(WebsiteDatabaseObject apiDatabase, WebDataFormObject apiForm) : base(apiDatabase, apiForm)
        {
        }

        protected override string GetResource()
        {
            // Only the table name is lowercased; for example, folder "sales", database "crm" and
            // table "Orders" give "/sales/crm/index.php/orders".
            return $"/{form.Project.FolderName}/{GetDatabaseName()}/index.php/{form.TableName.ToLower()}";
        }
    }
}
