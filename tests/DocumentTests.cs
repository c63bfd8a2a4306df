/*
 * Drives the example's PDF and diagram document windows as a user would. List windows are built
 * with the program's controllers, the New and Open actions open document forms, and modal dialogs
 * are handled by timers that tick inside the dialog's own loop. Documents are saved under fresh
 * GUID names so each test can find its own record again, and closing queues No for any message box
 * the close raises. The view models are also tested directly for Save state, documents given after
 * their control, and list reloads driven by published save and delete events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brirera.Documents.BusinessObjects;
using Brirera.Documents.Forms;
using Brirera.Documents.ViewModels;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.BaseImpl;
using DevExpress.XtraDiagram;
using DevExpress.XtraEditors;
using DevExpress.XtraPdfViewer;
using NUnit.Framework;
using QuabeRa.Utils.Events;
using ListView = DevExpress.ExpressApp.ListView;
using View = DevExpress.ExpressApp.View;

namespace Brirera.Tests
{
    /// <summary>
    /// The example's "Documents" (PDF) and "Diagrams" forms: their list windows, the document windows the list
    /// controllers open, and those windows' view models.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>
        /// This is a minimal PDF text; loaded and saved back, the viewer is expected to give these
        /// exact bytes.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << >> endobj\n%%EOF\n");
        /// <summary>
        /// The diagram content is XML, and the document form is expected to show it as text.
        /// </summary>
        private static readonly byte[] Diagram = Encoding.UTF8.GetBytes("<Diagram><Shape Id=\"1\" Text=\"Start\"/></Diagram>");

        [TearDown]
        public void CloseDocumentWindows()
        {
            XtraMessageBox.Answers.Clear();
            // Document forms left open by a failed test are disposed, because New and Reopen
            // expect exactly one open form.
            Application.OpenForms.OfType<DocumentForm>().ToList().ForEach(f => f.Dispose());
        }

        [Test]
        public void PdfIsSavedUnderANameReopenedWithItsBytesSavedAsAFileAndDeleted()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // The list window supplies the New and Open actions, whose controllers open the
                // document forms.
                Window list = ListWindow(app, typeof(BrireraPdfObject), TemplateContext.View);
                PdfForm form = New<PdfForm>(list);
                form.ViewModel.ViewerControl.LoadDocument(TempFile(Pdf));
                string name = SaveUnderNewName(form.ViewModel.Save);
                // Close answers No, so the record stays as it was just saved.
                Close(form);

                PdfForm again = (PdfForm)Reopen<BrireraPdfObject>(list, o => o.Name == name);
                // The reopened window works in its own object space, not the list's.
                Assert.That(again.ViewModel.ObjectSpace, Is.Not.SameAs(list.View.ObjectSpace));
                var shown = new MemoryStream();
                // Reading the viewer's document back out shows that the bytes were stored and
                // reloaded.
                again.ViewModel.ViewerControl.SaveDocument(shown);
                Assert.That(shown.ToArray(), Is.EqualTo(Pdf));
                string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
                // The handler is set up before SaveAs shows the dialog; WhenModal's timer waits
                // for it and types the path.
                WhenModal(dialog => Choose(dialog, copy, "Save"));
                again.ViewModel.SaveAs();
                Assert.That(File.ReadAllBytes(copy), Is.EqualTo(Pdf));

                // Yes confirms the delete question.
                XtraMessageBox.Answers.Enqueue(DialogResult.Yes);
                again.ViewModel.Delete();
                again.Close();
                // The record no longer appears, so the list was refreshed after the delete.
                Assert.That(((ListView)list.View).Objects.Cast<BrireraPdfObject>().Any(o => o.Name == name), Is.False);
                list.Dispose();
            });
        }

        [Test]
        public void DiagramIsOpenedFromAFileSavedReopenedSavedAsPrintedAndDeleted()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                Window list = ListWindow(app, typeof(BrireraDiagramObject), TemplateContext.View);
                DiagramForm form = New<DiagramForm>(list);
                string file = TempFile(Diagram);
                // Open shows a file dialog, and the temp file with the diagram XML is chosen in
                // it.
                WhenModal(dialog => Choose(dialog, file, "Open"));
                form.ViewModel.Open();
                string name = SaveUnderNewName(form.ViewModel.Save);
                Close(form);

                DiagramForm again = (DiagramForm)Reopen<BrireraDiagramObject>(list, o => o.Name == name);
                // The form's only text box shows the stored XML, so the content round-tripped.
                Assert.That(Find<TextBox>(again).Single().Text, Is.EqualTo(Encoding.UTF8.GetString(Diagram)));
                string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
                WhenModal(dialog => Choose(dialog, copy, "Save"));
                again.ViewModel.SaveAs();
                Assert.That(File.ReadAllBytes(copy), Is.EqualTo(Diagram));
                bool printDialog = false;
                // The print dialog is recognised by its caption and cancelled, so nothing is
                // printed.
                WhenModal(dialog => { printDialog = dialog.Text == "Print"; Press(dialog, "Cancel"); });
                again.ViewModel.Print();
                Assert.That(printDialog, Is.True);

                XtraMessageBox.Answers.Enqueue(DialogResult.Yes);
                again.ViewModel.Delete();
                again.Close();
                Assert.That(((ListView)list.View).Objects.Cast<BrireraDiagramObject>().Any(o => o.Name == name), Is.False);
                list.Dispose();
            });
        }

        [Test]
        public void SaveIsEnabledOnlyWhileTheViewModelNeedsSaving()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                Window list = ListWindow(app, typeof(BrireraDiagramObject), TemplateContext.View);
                DiagramForm diagram = New<DiagramForm>(list);
                // A new document needs saving even before it has content.
                Assert.That(SaveEnabled(diagram), Is.True, "a new diagram");
                diagram.ViewModel.DiagramControl.LoadDocument(new MemoryStream(Diagram));
                // Naming the object first lets Save run without the Edit window.
                diagram.ViewModel.DiagramObject.Name = Guid.NewGuid().ToString();
                diagram.ViewModel.Save();
                Assert.That(SaveEnabled(diagram), Is.False, "a saved diagram");
                // Editing the text box makes the diagram need saving again.
                Find<TextBox>(diagram).Single().Text = "<Diagram/>";
                Assert.That(SaveEnabled(diagram), Is.True, "an edited diagram");
                Close(diagram);
                list.Dispose();

                list = ListWindow(app, typeof(BrireraPdfObject), TemplateContext.View);
                PdfForm pdf = New<PdfForm>(list);
                // A stream load followed by a save leaves Save disabled, while loading from a file
                // afterwards enables it again.
                pdf.ViewModel.ViewerControl.LoadDocument(new MemoryStream(Pdf));
                pdf.ViewModel.PdfObject.Name = Guid.NewGuid().ToString();
                pdf.ViewModel.Save();
                Assert.That(SaveEnabled(pdf), Is.False, "a saved PDF");
                pdf.ViewModel.ViewerControl.LoadDocument(TempFile(Pdf));
                Assert.That(SaveEnabled(pdf), Is.True, "a PDF loaded from a file");
                Close(pdf);
                list.Dispose();
            });
        }

        [Test]
        public void AControlGivenBeforeItsDocumentShowsTheDocumentWhenItArrives()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                // The object space is created for the example's diagram class, and both view
                // models share it.
                IObjectSpace space = app.CreateObjectSpace(DocumentType(app, typeof(BrireraDiagramObject)));
                var diagram = new DiagramViewModel(space) { DiagramControl = new DiagramControl() };
                var pdf = new PdfViewModel(space) { ViewerControl = new PdfViewer() };
                var diagramObject = (BrireraDiagramObject)space.CreateObject(DocumentType(app, typeof(BrireraDiagramObject)));
                var pdfObject = (BrireraPdfObject)space.CreateObject(DocumentType(app, typeof(BrireraPdfObject)));
                diagramObject.Content = Diagram;
                pdfObject.Content = Pdf;
                // Setting Parameter after the control was given loads the object's content into
                // that control.
                diagram.Parameter = diagramObject;
                pdf.Parameter = pdfObject;
                MemoryStream shownDiagram = new MemoryStream(), shownPdf = new MemoryStream();
                diagram.DiagramControl.SaveDocument(shownDiagram);
                pdf.ViewerControl.SaveDocument(shownPdf);
                // Saved back out, each control gives the same bytes as its object's content.
                Assert.That(shownDiagram.ToArray(), Is.EqualTo(Diagram));
                Assert.That(shownPdf.ToArray(), Is.EqualTo(Pdf));
                space.Dispose();
            });
        }

        /// <summary>
        /// This runs four cases: each document class, in a lookup window and in a lookup control.
        /// </summary>
        [Test]
        public void InLookupsNewAndOpenKeepTheirDetailViews([Values(typeof(BrireraPdfObject), typeof(BrireraDiagramObject))] Type document,
            [Values(TemplateContext.LookupWindow, TemplateContext.LookupControl)] TemplateContext context)
        {
            ExampleSoftware.InMainWindow(app =>
            {
                Window list = ListWindow(app, document, context);
                var shown = new List<View>();
                // A committed record, shown after the refresh, gives the Open action an object to
                // process.
                CommitNew(app, DocumentType(app, document));
                list.View.Refresh();
                foreach (SimpleAction action in new[] { list.GetController<NewObjectViewController>().NewObjectAction, list.GetController<ListViewProcessCurrentObjectController>().ProcessCurrentObjectAction })
                {
                    // The created view is recorded and then taken out of the show parameters, so
                    // the framework shows nothing itself.
                    action.Executed += (s, e) => { shown.Add(e.ShowViewParameters.CreatedView); e.ShowViewParameters.CreatedView = null; };
                    action.DoExecute();
                }
                // No document form opened, because in lookups both actions keep the framework's
                // detail views.
                Assert.That(Application.OpenForms.OfType<DocumentForm>(), Is.Empty);
                Assert.That(shown, Has.Count.EqualTo(2).And.All.InstanceOf<DetailView>());
                list.Dispose();
            });
        }

        [Test]
        public void ListsReloadOnlyForEventsOfTheirDocumentTypeOrItsSubclasses()
        {
            ExampleSoftware.InMainWindow(app =>
            {
                Window pdfs = ListWindow(app, typeof(BrireraPdfObject), TemplateContext.View);
                Type pdfType = DocumentType(app, typeof(BrireraPdfObject));
                // This checks by Oid whether the list currently shows an object; the list's
                // objects change only when it reloads.
                Func<BaseObject, bool> listed = o => ((ListView)pdfs.View).Objects.Cast<BaseObject>().Any(l => l.Oid == o.Oid);

                // The record is committed from another object space, so the list does not show it
                // until it reloads.
                BaseObject first = CommitNew(app, pdfType);
                // Events of the diagram class, a delete and a save, must not reload the PDF list.
                EventPublisher.SendEvent(new DeletedObjectEvent(typeof(BrireraDiagramObject)));
                EventPublisher.SendEvent(new SaveObjectEvent(CommitNew(app, DocumentType(app, typeof(BrireraDiagramObject)))));
                Assert.That(listed(first), Is.False, "after diagram events");
                // A save of the example's PDF subclass reloads the list.
                EventPublisher.SendEvent(new SaveObjectEvent(first));
                Assert.That(listed(first), Is.True, "after a save of the form's subclass");
                BaseObject second = CommitNew(app, pdfType);
                // A delete event naming the base PDF class also reloads the list, which then shows
                // the second record.
                EventPublisher.SendEvent(new DeletedObjectEvent(typeof(BrireraPdfObject)));
                Assert.That(listed(second), Is.True, "after a delete of the document type");
                pdfs.Dispose();
            });
        }

        // The example's form class for the document type, and a list window of it with the program's controllers.
        private static Type DocumentType(XafApplication app, Type document) => app.TypesInfo.PersistentTypes.Select(t => t.Type).Single(t => t.IsSubclassOf(document));

        private static Window ListWindow(XafApplication app, Type document, TemplateContext context)
        {
            Type type = DocumentType(app, document);
            Window window = app.CreateWindow(context, null, false);
            // Each list gets its own object space, and true makes the list view a root view.
            window.SetView(app.CreateListView(app.CreateObjectSpace(type), type, true));
            return window;
        }

        private static BaseObject CommitNew(XafApplication app, Type type)
        {
            IObjectSpace space = app.CreateObjectSpace(type);
            var obj = (BaseObject)space.CreateObject(type);
            // The record is committed at once, so other object spaces and the data file see it.
            space.CommitChanges();
            return obj;
        }

        // Saves the nameless document: Save asks for a name in the Edit window, which is given and accepted.
        private static string SaveUnderNewName(Action save)
        {
            // A GUID name is unique, so Reopen's Single match finds exactly this record.
            string name = Guid.NewGuid().ToString();
            // The window's first text box takes the name.
            WhenModal(dialog => { Find<TextBox>(dialog).First().Text = name; Press(dialog, "OK"); });
            save();
            return name;
        }

        private static T New<T>(Window list) where T : DocumentForm
        {
            list.GetController<NewObjectViewController>().NewObjectAction.DoExecute();
            // Single throws if no form of type T is open, or if more than one is.
            return Application.OpenForms.OfType<T>().Single();
        }

        private static Form Reopen<T>(Window list, Func<T, bool> match)
        {
            ListView view = (ListView)list.View;
            // Making the record current gives ProcessCurrentObjectAction the object to open.
            view.CurrentObject = view.Objects.Cast<T>().Single(match);
            list.GetController<ListViewProcessCurrentObjectController>().ProcessCurrentObjectAction.DoExecute();
            return Application.OpenForms.OfType<DocumentForm>().Single();
        }

        private static bool SaveEnabled(DocumentForm form)
        {
            // Command states are refreshed before the Save button's Enabled is read.
            form.RefreshCommands();
            return Find<ToolStrip>(form).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "Save").Enabled;
        }

        private static void Close(Form form)
        {
            // No is queued for the message box the close may show.
            XtraMessageBox.Answers.Enqueue(DialogResult.No);
            form.Close();
        }

        private static string TempFile(byte[] content)
        {
            // GetTempFileName creates an empty file with a unique name, which is then filled with
            // the content.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        // Acts on the next modal window once it shows (the standard file and print dialogs, the Edit window).
        private static void WhenModal(Action<Form> act)
        {
            // A 50 ms Windows Forms timer ticks on the UI thread, even while a modal dialog runs,
            // so it must be started before the call that shows the dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (dialog != null)
                {
                    // The timer is disposed on the first visible modal window, so act runs only
                    // once.
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }

        private static void Choose(Form fileDialog, string path, string button)
        {
            // In a file dialog, the first editable (DropDown) combo box is the file name box.
            Find<ComboBox>(fileDialog).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Press(fileDialog, button);
        }

        /// <summary>
        /// Buttons are matched by text with the mnemonic &amp; removed, so "&amp;Save" matches
        /// "Save"; hidden buttons are skipped.
        /// </summary>
        private static void Press(Form form, string text) => Find<Button>(form).First(b => b.Visible && b.Text.Replace("&", "") == text).PerformClick();

        /// <summary>
        /// The search is recursive and depth-first: each control is followed by its descendants,
        /// and the result is then filtered to T.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Find<Control>(c))).OfType<T>();
    }
}
