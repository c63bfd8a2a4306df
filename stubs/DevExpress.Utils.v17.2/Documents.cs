// Stand-in for the DevExpress PDF viewer and diagram control: they hold the document bytes they are given and show what they hold (no PDF rendering, no diagram drawing).
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    internal static class DocumentBytes
    {
        public static byte[] Read(Stream stream)
        {
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        public static string NameOf(Stream stream, string fallback)
        {
            FileStream file = stream as FileStream;
            return file != null ? Path.GetFileName(file.Name) : fallback;
        }

        public static string Describe(string name, byte[] document)
        {
            if (document == null)
            {
                return "No document";
            }
            return string.Format("{0}{1}{2:N0} bytes", name, Environment.NewLine, document.Length);
        }

        public static string AskOpenPath(string filter)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}

namespace DevExpress.XtraPdfViewer
{
    /// <summary>
    /// Holds a PDF document's bytes and shows its name and size; its Open button loads a file.
    /// </summary>
    public class PdfViewer : UserControl
    {
        private readonly Label info;
        private byte[] document;
        private string documentName;

        public PdfViewer()
        {
            info = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, BackColor = SystemColors.Window };
            Button open = new Button() { Dock = DockStyle.Bottom, Height = 28, Text = "Open a PDF file..." };
            open.Click += delegate { OpenFile(); };
            Controls.Add(info);
            Controls.Add(open);
            ShowDocument();
        }

        /// <summary>
        /// The file the document was loaded from; empty when it came from a stream.
        /// </summary>
        public string DocumentFilePath { get; private set; }

        public void LoadDocument(Stream stream)
        {
            document = DevExpress.Utils.DocumentBytes.Read(stream);
            documentName = DevExpress.Utils.DocumentBytes.NameOf(stream, "PDF document");
            DocumentFilePath = null;
            ShowDocument();
        }

        public void LoadDocument(string path)
        {
            document = File.ReadAllBytes(path);
            documentName = Path.GetFileName(path);
            DocumentFilePath = path;
            ShowDocument();
        }

        public void SaveDocument(Stream stream)
        {
            if (document != null)
            {
                stream.Write(document, 0, document.Length);
            }
        }

        public void SaveDocument(string path)
        {
            File.WriteAllBytes(path, document ?? new byte[0]);
        }

        public void OpenFile()
        {
            string path = DevExpress.Utils.DocumentBytes.AskOpenPath("PDF file (*.pdf)|*.pdf|All files (*.*)|*.*");
            if (path != null)
            {
                LoadDocument(path);
            }
        }

        private void ShowDocument()
        {
            info.Text = DevExpress.Utils.DocumentBytes.Describe(documentName, document);
        }
    }
}

namespace DevExpress.XtraDiagram
{
    /// <summary>
    /// Holds a diagram document and shows it as text, which can be edited; a binary document is
    /// shown by name and size and kept as it is.
    /// </summary>
    public class DiagramControl : UserControl
    {
        private readonly Label info;
        private readonly TextBox text;
        private byte[] document;
        private string documentName = "Diagram";
        private bool loading;
        private bool edited;
        private int printLine;

        public DiagramControl()
        {
            info = new Label() { Dock = DockStyle.Top, Height = 36 };
            text = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true };
            text.Font = new Font(FontFamily.GenericMonospace, 9f);
            text.TextChanged += delegate
            {
                if (!loading)
                {
                    edited = true;
                    HasChanges = true;
                }
            };
            Controls.Add(text);
            Controls.Add(info);
            ShowDocument();
        }

        public bool HasChanges { get; private set; }

        public void LoadDocument(Stream stream)
        {
            Load(DevExpress.Utils.DocumentBytes.Read(stream), DevExpress.Utils.DocumentBytes.NameOf(stream, "Diagram"));
            HasChanges = false;
        }

        public void LoadDocument(string path)
        {
            Load(File.ReadAllBytes(path), Path.GetFileName(path));
            HasChanges = false;
        }

        /// <summary>
        /// Saving into a stream (how the owner stores the document) clears HasChanges.
        /// </summary>
        public void SaveDocument(Stream stream)
        {
            byte[] bytes = CurrentBytes();
            stream.Write(bytes, 0, bytes.Length);
            HasChanges = false;
        }

        public void SaveDocument(string path)
        {
            File.WriteAllBytes(path, CurrentBytes());
        }

        /// <summary>
        /// Loads a file chosen by the user; it counts as a change until it is saved.
        /// </summary>
        public void OpenFile()
        {
            string path = DevExpress.Utils.DocumentBytes.AskOpenPath("Diagram file (*.xml)|*.xml|All files (*.*)|*.*");
            if (path != null)
            {
                LoadDocument(path);
                HasChanges = true;
            }
        }

        public void SaveFileAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Diagram file (*.xml)|*.xml|All files (*.*)|*.*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SaveDocument(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Prints the diagram's text through the standard print dialog.
        /// </summary>
        public void Print()
        {
            using (PrintDocument printDocument = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            {
                printDocument.DocumentName = documentName;
                printDocument.BeginPrint += delegate { printLine = 0; };
                printDocument.PrintPage += PrintPage;
                dialog.Document = printDocument;
                dialog.UseEXDialog = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    printDocument.Print();
                }
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            string[] lines = text.Lines;
            float y = e.MarginBounds.Top;
            while (printLine < lines.Length)
            {
                float height = text.Font.GetHeight(e.Graphics);
                if (y + height > e.MarginBounds.Bottom)
                {
                    e.HasMorePages = true;
                    return;
                }
                e.Graphics.DrawString(lines[printLine], text.Font, Brushes.Black, e.MarginBounds.Left, y);
                y += height;
                printLine++;
            }
            e.HasMorePages = false;
        }

        private void Load(byte[] bytes, string name)
        {
            document = bytes;
            documentName = name;
            edited = false;
            ShowDocument();
        }

        /// <summary>
        /// Until the text box is edited, saving returns the held bytes unchanged; after an edit, it
        /// returns the text as UTF-8 without a byte order mark. The DevExpress control instead
        /// serializes the diagram model it holds, whatever was loaded.
        /// </summary>
        private byte[] CurrentBytes()
        {
            if (edited)
            {
                return new UTF8Encoding(false).GetBytes(text.Text);
            }
            return document ?? new byte[0];
        }

        private void ShowDocument()
        {
            loading = true;
            try
            {
                info.Text = DevExpress.Utils.DocumentBytes.Describe(documentName, document);
                bool binary = document != null && Array.IndexOf(document, (byte)0) >= 0;
                text.ReadOnly = binary;
                text.Text = document == null || binary ? string.Empty : Encoding.UTF8.GetString(document);
            }
            finally
            {
                loading = false;
            }
        }
    }
}
