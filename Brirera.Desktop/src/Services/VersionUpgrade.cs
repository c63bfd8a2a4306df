/*
 * Moves an existing database to the current layout with a fixed series of steps that runs top to
 * bottom with no checks in between. First, raw SQL renames the settings table, rewrites its
 * XPObjectType row and widens two secret columns. Next, IDatabaseTools helpers remap stored type
 * and assembly names to their new namespaces and then rename and drop tables. Last, a session
 * gathers forms and form relations that have no project into a newly created project.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using QuabeRa.Api;
using QuabeRa.Api.Sessions;
using QuabeRa.Core;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Interfaces;
using QuabeRa.Utils;
using QuabeRa.Utils.Repository;

namespace Brirera.Desktop.Services
{
    public class VersionUpgrade
    {
        public static void PerformUpgrade(ISoftwareConfiguration config)
        {
            // Every SQL statement and helper call below goes through this one tool, resolved with
            // config, so they all act on the database that config names.
            IDatabaseTools datatools = TypeRepository.GetItem<IDatabaseTools>(config);

            string sql = $"AlTER TABLE SettingsObject RENAME SkinSettingsObject";
            datatools.ExecuteSql(sql);

            // AssemblyName is updated while TypeName still holds the old value; the next statement
            // changes the TypeName this WHERE clause matches on, so swapping the two would leave
            // AssemblyName unchanged.
            sql = "Update XPObjectType SET AssemblyName='QuabeRa.ModuleBase' WHERE TypeName='Brirera.Designer.BusinessObjects.SettingsObject';";
            datatools.ExecuteSql(sql);
            sql = "Update XPObjectType SET TypeName='QuabeRa.ModuleBase.BusinessObjects.SkinSettingsObject' WHERE TypeName='Brirera.Designer.BusinessObjects.SettingsObject';";
            datatools.ExecuteSql(sql);

            // Widens the stored secrets to VARCHAR(1000) so that longer values fit.
            sql = "ALTER TABLE [OauthOneAccount] ALTER COLUMN [ConsumerSecret] VARCHAR(1000);";
            datatools.ExecuteSql(sql);
            sql = "ALTER TABLE [OauthAccount] ALTER COLUMN [ClientSecret] VARCHAR(1000);";
            datatools.ExecuteSql(sql);

            // Within each group, the type-name updates run before the assembly update for the old
            // assembly, the same name-then-assembly order used by the SQL above.
            datatools.UpdateObjectTypeName("QuabeRa.Builder.Client.UI", "QuabeRa.BusinessObjects");
            datatools.UpdateObjectAssemblyType("QuabeRa.Builder.Client.UI", "QuabeRa.BusinessObjects");

            datatools.UpdateObjectTypeName("QuabeRa.Import.BusinessObjects.ImportTemplateObject", "QuabeRa.Core.BusinessObjects.ImportTemplateObject");
            datatools.UpdateObjectAssemblyType("QuabeRa.Import", "QuabeRa.Office");

            datatools.UpdateObjectTypeName("QuabeRa.Spreadsheet.BusinessObjects.SpreadsheetObject", "QuabeRa.Office.Spreadsheet.SpreadsheetObject");
            datatools.UpdateObjectAssemblyType("QuabeRa.Spreadsheet", "QuabeRa.Office");
            datatools.UpdateObjectTypeName("QuabeRa.Spreadsheet.BusinessObjects.SpreadsheetTemplateObject", "QuabeRa.Office.Spreadsheet.SpreadsheetTemplateObject");
            datatools.UpdateObjectAssemblyType("QuabeRa.Spreadsheet", "QuabeRa.Office");

            datatools.UpdateObjectTypeName("QuabeRa.Word.BusinessObjects.DocumentObject", "QuabeRa.Office.Word.DocumentObject");
            datatools.UpdateObjectTypeName("QuabeRa.Word.BusinessObjects.DocumentPageNote", "QuabeRa.Office.Word.DocumentPageNote");
            datatools.UpdateObjectTypeName("QuabeRa.Word.BusinessObjects.DocumentPageLink", "QuabeRa.Office.Word.DocumentPageLink");
            // The same update is repeated after the assembly change.
            datatools.UpdateObjectTypeName("QuabeRa.Word.BusinessObjects.SpellDictionary", "QuabeRa.Office.Spelling.SpellDictionary");
            datatools.UpdateObjectAssemblyType("QuabeRa.Word", "QuabeRa.Office");
            datatools.UpdateObjectTypeName("QuabeRa.Word.BusinessObjects.SpellDictionary", "QuabeRa.Office.Spelling.SpellDictionary");

            datatools.UpdateObjectTypeName("QuabeRa.Pdf.BusinessObjects.PdfDocumentItem", "QuabeRa.Office.Pdf.PdfDocumentItem");
            datatools.UpdateObjectTypeName("QuabeRa.Pdf.BusinessObjects.PdfLink", "QuabeRa.Office.Pdf.PdfLink");
            datatools.UpdateObjectTypeName("QuabeRa.Pdf.BusinessObjects.PdfNote", "QuabeRa.Office.Pdf.PdfNote");
            datatools.UpdateObjectTypeName("QuabeRa.Pdf.BusinessObjects.PdfObject", "QuabeRa.Office.Pdf.PdfObject");
            datatools.UpdateObjectTypeName("QuabeRa.Pdf.BusinessObjects.PdfWebpage", "QuabeRa.Office.Pdf.PdfWebpage");
            datatools.UpdateObjectAssemblyType("QuabeRa.Pdf", "QuabeRa.Office");

            datatools.UpdateObjectTypeName("QuabeRa.Kanban.BusinessObjects.KanbanBoard", "QuabeRa.Office.Kanban.KanbanBoard");
            datatools.UpdateObjectTypeName("QuabeRa.Kanban.BusinessObjects.KanbanCard", "QuabeRa.Office.Kanban.KanbanCard");
            datatools.UpdateObjectTypeName("QuabeRa.Kanban.BusinessObjects.KanbanCardLink", "QuabeRa.Office.Kanban.KanbanCardLink");
            datatools.UpdateObjectTypeName("QuabeRa.Kanban.BusinessObjects.KanbanDocumentItem", "QuabeRa.Office.Kanban.KanbanDocumentItem");
            datatools.UpdateObjectAssemblyType("QuabeRa.Kanban", "QuabeRa.Office");

            datatools.UpdateObjectTypeName("QuabeRa.Diagram.Documents.BusinessObjects.VideoObject", "QuabeRa.Modules.BusinessObject.VideoObject");
            datatools.UpdateObjectAssemblyType("QuabeRa.Diagram.Documents", "QuabeRa.ModuleBase");

            datatools.UpdateTable("ViewerObject", "OldViewerObject");
            datatools.UpdateTable("SystemObject", "OldSystemObject");

            datatools.UpdateObjectTypeName("QuabeRa.Snap.BusinessObjects.SnapReportObject", "QuabeRa.Office.SnapReport.SnapReportObject");
            datatools.UpdateObjectTypeName("QuabeRa.Snap.BusinessObjects.SnapDatasourceObject", "QuabeRa.Office.SnapReport.SnapDatasourceObject");
            datatools.UpdateObjectAssemblyType("QuabeRa.Snap", "QuabeRa.Office");

            datatools.UpdateObjectTypeName("QuabeRa.Dashboards.BusinessObjects.DashboardDefinition", "QuabeRa.Office.Dashboard.DashboardDefinition");
            datatools.UpdateObjectTypeName("QuabeRa.Office.Dashboard.TypeWrapper", "QuabeRa.Office.Dashboard.TypeWrapper");
            datatools.UpdateObjectAssemblyType("QuabeRa.Office.Dashboard", "QuabeRa.Office");

            datatools.UpdateObjectAssemblyType("QuabeRa.Builder.Client.UI ", "QuabeRa.BusinessObjects");

            // Removes both listed tables in one call.
            datatools.DropTables(new List<string>() { "ManualTemplateObject", "ScheduleResourceObject" });

            // This session is resolved with the same config as the tools above and is disposed
            // when the using block ends.
            using (IDbSession session = TypeRepository.GetItem<IConnection>(config).GetSession())
            {
                DataProjectObject project = session.GetObject<DataProjectObject>("");
                // A project is created only when this lookup returns null, so running the upgrade
                // again after a project exists skips the whole block.
                if (project == null)
                {
                    project = session.GetNewObject<DataProjectObject>();
                    project.Name = "Upgraded Project";
                    project.Description = "This project was upgraded from a earlier version.";

                    // Add forms that has no project assigned
                    foreach (FormObject form in session.GetObjects<FormObject>("", true))
                    {
                        // Only forms without a project are moved; forms that already belong to a
                        // project keep it.
                        if (form.Project == null)
                        {
                            project.Forms.Add(form);
                        }
                    }

                    // Add relations that have no project assigned
                    foreach (FormRelationObject relation in session.GetObjects<FormRelationObject>("", true))
                    {
                        // Same rule as for forms: only relations that have no project are added.
                        if (relation.Project == null)
                        {
                            project.FormRelations.Add(relation);
                        }
                    }
                    // The project is saved and then the session is saved, so the new project and
                    // the forms and relations added to it are persisted together; this happens
                    // only in the branch that created the project.
                    project.Save();
                    session.Save();
                }
            }
        }
        
    }
}
