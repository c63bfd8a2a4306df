/*
 * Checks that each form of the example software becomes a generated class at start. For every
 * form, the test expects the class to be among the available types, its XPObjectType row to name
 * the generated assembly, and a table of the class's name to exist in the SQLite data file. Other
 * tests build an assembly for a form added in an unsaved session, check class and base-class
 * naming, and round-trip one value of each property kind through two sessions. Each test calls
 * ExampleSoftware.Start first, and the lookups after it read what that start set up.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Brirera.Desktop.Builder;
using Brirera.Documents.BusinessObjects;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using NUnit.Framework;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Helpers;
using QuabeRa.Core.Interfaces;
using QuabeRa.Core.Singletons;
using QuabeRa.Data;
using QuabeRa.Utils;

namespace Brirera.Tests
{
    /// <summary>
    /// The classes generated from the software's forms at start.
    /// </summary>
    public class ClassTests
    {
        [Test]
        public void EachFormIsAGeneratedClassRegisteredWithItsOwnTable()
        {
            var application = ExampleSoftware.Start();
            var forms = TypeRepository.GetItem<ISoftware>().Software.Forms;
            // The example has six forms; the count guards against a form quietly missing from the
            // loop below.
            Assert.That(forms.Count, Is.EqualTo(6));
            foreach (FormObject form in forms)
            {
                Type type = SoftwareTypeHelper.GetObjectType(form);
                Assert.That(AvailableTypeRepository.Instance.Types, Does.Contain(type));
                // The @p0 parameter takes the type's full name; the single value returned is the
                // AssemblyName column of that type's row.
                Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT AssemblyName FROM XPObjectType WHERE TypeName = @p0", type.FullName), Is.EqualTo("QuabeRa.Builder.Client.UI"));
                // Tables carry the class's short name: a form "Sales Order" gives class SalesOrder
                // and table SalesOrder, and a count of 1 means that table exists.
                Assert.That(ExampleSoftware.Sql(application.DataLocation, "SELECT count(*) FROM sqlite_master WHERE name = @p0", type.Name), Is.EqualTo(1));
            }
        }

        [Test]
        public void AFormAddedToTheSoftwareIsAClassAtTheNextStart()
        {
            ExampleSoftware.Start();
            using (UnitOfWork session = DefaultConnectionManager.Instance.GetSession())
            {
                // A null criterion matches every software object, and FindObject returns one of
                // them.
                var software = session.FindObject<SoftwareObject>(null);
                // The new form is never committed, so the data file is unchanged; the builder
                // works from the in-memory software object that holds the added form.
                software.Forms.Add(new FormObject(session) { Name = "Invoice Line" });
                var builder = new DesktopAssemblyBuilder(software);
                builder.BuildAssembly();
                // This process keeps the start's build loaded under the same name, so the new build is only read.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += (sender, e) => Assembly.ReflectionOnlyLoad(e.Name);
                // The space in "Invoice Line" is dropped, so the class is InvoiceLine in the
                // generated namespace.
                Assert.That(Assembly.ReflectionOnlyLoadFrom(builder.AssemblyPath).GetType("QuabeRa.Builder.Client.UI.InvoiceLine"), Is.Not.Null);
            }
        }

        [Test]
        public void ClassesAreNamedAsTheirFormsWithoutSpacesAndDocumentFormsDeriveFromTheDocumentClasses()
        {
            ExampleSoftware.Start();
            // Lookup is by the form's display name, and GetSoftwareForm below maps the type back
            // to that same form.
            Type salesOrder = SoftwareTypeHelper.GetObjectType("Sales Order");
            Assert.That(salesOrder.FullName, Is.EqualTo("QuabeRa.Builder.Client.UI.SalesOrder"));
            Assert.That(SoftwareTypeHelper.GetSoftwareForm(salesOrder).Name, Is.EqualTo("Sales Order"));
            // An ordinary form derives directly from the common base class, while the Documents
            // and Diagrams forms derive from the PDF and diagram document classes.
            Assert.That(salesOrder.BaseType, Is.EqualTo(typeof(TigerObjectBase)));
            Assert.That(SoftwareTypeHelper.GetObjectType("Documents").BaseType, Is.EqualTo(typeof(BrireraPdfObject)));
            Assert.That(SoftwareTypeHelper.GetObjectType("Diagrams").BaseType, Is.EqualTo(typeof(BrireraDiagramObject)));
        }

        [Test]
        public void AFormPropertyOfEachKindIsAPropertyOfItsTypeSavedInTheFormsTable()
        {
            ExampleSoftware.Start();
            Type type = SoftwareTypeHelper.GetObjectType("Customer");
            // There is one value per property kind: text, a whole number, a date and a flag. Their
            // runtime types (string, int, DateTime, bool) are later compared with the property
            // types.
            var values = new Dictionary<string, object> { { "Name", "Ann" }, { "Age", 41 }, { "MemberSince", new DateTime(2020, 1, 2) }, { "Active", true } };
            Guid oid;
            using (UnitOfWork session = DefaultConnectionManager.Instance.GetSession())
            {
                var customer = (BaseObject)Activator.CreateInstance(type, session);
                foreach (var value in values)
                {
                    type.GetProperty(value.Key).SetValue(customer, value.Value);
                }
                session.CommitTransaction();
                // Oid is read after the commit and kept, so the record can be found from a fresh
                // session.
                oid = customer.Oid;
            }
            using (UnitOfWork session = DefaultConnectionManager.Instance.GetSession())
            {
                // A second unit of work reads the record by key, so the values checked come from
                // the table and not from the first session's object.
                var customer = (BaseObject)session.GetObjectByKey(type, oid);
                foreach (var value in values)
                {
                    // The property type must match exactly; for example, Age must be int, not long
                    // or a nullable int.
                    Assert.That(type.GetProperty(value.Key).PropertyType, Is.EqualTo(value.Value.GetType()));
                    Assert.That(type.GetProperty(value.Key).GetValue(customer), Is.EqualTo(value.Value));
                }
                // The record is deleted and committed, so the customer does not stay as a live
                // record in the shared data file.
                customer.Delete();
                session.CommitTransaction();
            }
        }
    }
}
