// Stand-in for Microsoft Word through its interop assembly (Microsoft.Office.Interop.Word): Word is a host
// program these machines don't have. Only the members WordBuild calls, plus Tables.Add, Bookmarks and
// Table.PreferredWidth for the table-adding half of WordBuild. Member names follow Word's interop assembly.
// Documents.Open reads an RTF file (its text paragraphs and {\*\bkmkstart NAME} bookmarks) or a plain text
// file; the tables live in memory in document order; SaveAs writes the document as UTF-8 text: the text
// paragraphs, and each table row by row, one line per row, cells separated by " | ", a merged cell once,
// a picture as "[图片: path]". Formatting (fonts, alignment, borders, widths) is taken and not kept: the text has none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0 }

    public enum WdSaveFormat { wdFormatDocument = 0 }

    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1 }

    public enum WdOriginalFormat { wdOriginalDocumentFormat = 1 }

    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2 }

    public enum WdCellVerticalAlignment { wdCellAlignVerticalTop = 0, wdCellAlignVerticalCenter = 1, wdCellAlignVerticalBottom = 3 }

    public interface _Application
    {
        Documents Documents { get; }
        Document ActiveDocument { get; }
        Selection Selection { get; }
        WdAlertLevel DisplayAlerts { get; set; }
        bool Visible { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        internal readonly List<Document> OpenDocuments = new List<Document>();
        private readonly Documents documents;
        private readonly Selection selection = new Selection();
        private bool quit;

        public Application()
        {
            documents = new Documents(this);
        }

        public Documents Documents
        {
            get { CheckRunning(); return documents; }
        }

        public Document ActiveDocument
        {
            get
            {
                CheckRunning();
                if (OpenDocuments.Count == 0)
                    throw new COMException("This command is not available because no document is open.");
                return OpenDocuments[OpenDocuments.Count - 1];
            }
        }

        public Selection Selection
        {
            get { CheckRunning(); return selection; }
        }

        public WdAlertLevel DisplayAlerts { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// SaveChanges is ignored, so open documents are dropped unsaved. Word, given
        /// wdSaveChanges, saves each changed document before quitting.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            OpenDocuments.Clear();
            selection.Range = null;
            quit = true;
        }

        private void CheckRunning()
        {
            if (quit)
                throw new COMException("Word has quit.");
        }
    }

    public class Documents
    {
        private readonly Application app;

        internal Documents(Application app)
        {
            this.app = app;
        }

        /// <summary>
        /// Only FileName is read. ReadOnly, Format, Visible and the other options are ignored. A
        /// missing file raises the file exception of File.ReadAllText, not the COMException that
        /// Word raises.
        /// </summary>
        public Document Open(object FileName, object ConfirmConversions, object ReadOnly, object AddToRecentFiles,
            object PasswordDocument, object PasswordTemplate, object Revert, object WritePasswordDocument,
            object WritePasswordTemplate, object Format, object Encoding, object Visible, object OpenAndRepair,
            object DocumentDirection, object NoEncodingDialog, object XMLTransform)
        {
            var doc = new Document(app, (string)FileName);
            app.OpenDocuments.Add(doc);
            return doc;
        }
    }

    public interface _Document
    {
        Application Application { get; }
        Range Content { get; }
        Bookmarks Bookmarks { get; }
        InlineShapes InlineShapes { get; }
        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Document : _Document
    {
        // In document order: a string is a text paragraph, a Bookmark marks its place, a Table is a table.
        internal readonly List<object> Blocks = new List<object>();
        private readonly Application app;
        private string fullName;

        internal Document(Application app, string path)
        {
            this.app = app;
            fullName = Path.GetFullPath(path);
            string latin = File.ReadAllText(fullName, System.Text.Encoding.GetEncoding(28591));
            // Any file that does not start with {\rtf is split into lines as plain text, even a
            // .docx, which Word would open as a formatted document.
            if (latin.StartsWith("{\\rtf", StringComparison.Ordinal))
                RtfReader.Read(latin, this);
            else
                Blocks.AddRange(File.ReadAllText(fullName).Replace("\r\n", "\n").TrimEnd('\n').Split('\n'));
        }

        /// <summary>
        /// Tables in an opened RTF file are not counted here, because RtfReader turns their rows
        /// into text paragraphs. So only tables added after opening show up, whereas Word also
        /// lists the tables already in the file.
        /// </summary>
        internal IEnumerable<Table> AllTables => Blocks.OfType<Table>();

        public Application Application => app;

        public Range Content => new Range(this);

        public Bookmarks Bookmarks => new Bookmarks(this);

        public InlineShapes InlineShapes => new InlineShapes(this);

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            // FileFormat, Encoding and the other save options are ignored; only FileName is read.
            if (FileName is string name)
                fullName = Path.GetFullPath(name);
            var sb = new StringBuilder();
            foreach (object block in Blocks)
            {
                if (block is string paragraph)
                    sb.AppendLine(paragraph);
                else if (block is Table table)
                    table.Write(sb);
            }
            File.WriteAllText(fullName, sb.ToString(), new UTF8Encoding(false));
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // SaveChanges is ignored and nothing is written. Word, given wdSaveChanges, saves a
            // changed document before closing it.
            app.OpenDocuments.Remove(this);
        }
    }

    public class Bookmarks
    {
        private readonly Document doc;

        internal Bookmarks(Document doc)
        {
            this.doc = doc;
        }

        public bool Exists(string Name)
        {
            return Find(Name) != null;
        }

        // By name (Word ignores case); also Word's predefined "\EndOfDoc".
        public Bookmark get_Item(ref object Index)
        {
            // Only a string Index is looked up. A numeric Index, which Word takes as a 1-based
            // position, matches no bookmark here and throws.
            string name = Index as string;
            if (string.Equals(name, "\\EndOfDoc", StringComparison.OrdinalIgnoreCase))
                return new Bookmark(doc, name, true);
            return Find(name) ?? throw new COMException("The requested member of the collection does not exist.");
        }

        private Bookmark Find(string name)
        {
            return doc.Blocks.OfType<Bookmark>().FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Bookmark
    {
        internal readonly Document Doc;
        internal readonly bool EndOfDoc;

        internal Bookmark(Document doc, string name, bool endOfDoc)
        {
            Doc = doc;
            Name = name;
            EndOfDoc = endOfDoc;
        }

        public string Name { get; }

        public Range Range => new Range(Doc, this);
    }

    // A range is the whole content, a place (a bookmark), a table or a cell.
    public class Range
    {
        private readonly Document doc;
        private readonly Bookmark place;
        internal readonly Table Table;
        internal readonly Cell Cell;

        internal Range(Document doc, Bookmark place = null, Table table = null, Cell cell = null)
        {
            this.doc = doc;
            this.place = place;
            Table = table;
            Cell = cell;
        }

        // The document's tables (WordBuild asks only the whole Content for them).
        public Tables Tables => new Tables(doc);

        public Cells Cells
        {
            get
            {
                if (Table == null)
                    throw new COMException("The range is not in a table.");
                return new Cells();
            }
        }

        public Font Font => new Font();

        public ParagraphFormat ParagraphFormat => new ParagraphFormat();

        // A cell's text as set, without Word's end-of-cell mark; setting it replaces the cell's content.
        public string Text
        {
            // A range that is not a cell reads as an empty string here, whereas Word returns the
            // text the range covers, such as the whole document for Content.
            get { return Cell != null ? Cell.Text : ""; }
            set
            {
                // Word accepts new text for any range, but here only a cell range can be written;
                // any other range throws NotSupportedException.
                if (Cell == null)
                    throw new NotSupportedException("stand-in: only a cell's text can be set");
                Cell.Text = value ?? "";
                Cell.Picture = null;
            }
        }

        // Index in the document's blocks where a table added at this range goes.
        internal int InsertionIndex()
        {
            if (Table != null)
                throw new NotSupportedException("stand-in: no table inside a table");
            if (place == null || place.EndOfDoc)
                return doc.Blocks.Count;
            int i = doc.Blocks.IndexOf(place);
            if (i < 0)
                throw new COMException("The bookmark is not in this document.");
            return i + 1;
        }
    }

    public class Tables
    {
        private readonly Document doc;

        internal Tables(Document doc)
        {
            this.doc = doc;
        }

        private List<Table> Items => doc.AllTables.ToList();

        public int Count => Items.Count;

        // 1-based, in document order.
        public Table this[int Index]
        {
            get
            {
                List<Table> list = Items;
                if (Index < 1 || Index > list.Count)
                    throw new COMException("The requested member of the collection does not exist.");
                return list[Index - 1];
            }
        }

        // At a bookmark's place: after what comes before the bookmark; at "\EndOfDoc" or at the whole
        // Content: after everything (Word would replace a whole-Content range; here the text stays).
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            if (NumRows < 1 || NumColumns < 1 || NumColumns > 63)
                throw new COMException("The number must be between 1 and 63 columns and at least 1 row.");
            var table = new Table(doc, NumRows, NumColumns);
            doc.Blocks.Insert(Range.InsertionIndex(), table);
            return table;
        }
    }

    public class Table
    {
        internal readonly Document Doc;
        internal readonly List<List<Cell>> RowList = new List<List<Cell>>();

        internal Table(Document doc, int rows, int columns)
        {
            Doc = doc;
            for (int r = 0; r < rows; r++)
                RowList.Add(Enumerable.Range(0, columns).Select(c => new Cell(this, 1)).ToList());
        }

        public Borders Borders { get; } = new Borders();

        public float PreferredWidth { get; set; }

        public Range Range => new Range(Doc, null, this);

        public Rows Rows => new Rows(this);

        // Row and column 1-based; after a horizontal merge a row has fewer cells, as in Word; a cell covered
        // by a vertical merge (below its top) cannot be reached.
        public Cell Cell(int Row, int Column)
        {
            if (Row < 1 || Row > RowList.Count || Column < 1 || Column > RowList[Row - 1].Count
                || RowList[Row - 1][Column - 1].MergedInto != null)
                throw new COMException("The requested member of the collection does not exist.");
            return RowList[Row - 1][Column - 1];
        }

        internal void Merge(Cell a, Cell b)
        {
            int ra = RowOf(a), rb = RowOf(b);
            int top = Math.Min(ra, rb), bottom = Math.Max(ra, rb);
            int left = Math.Min(GridStart(ra, a), GridStart(rb, b));
            int right = Math.Max(GridStart(ra, a) + a.Span, GridStart(rb, b) + b.Span);
            var inside = new List<Cell>();
            var first = new int[bottom - top + 1];
            var last = new int[bottom - top + 1];
            for (int r = top; r <= bottom; r++)
            {
                first[r - top] = -1;
                int pos = 0;
                for (int i = 0; i < RowList[r].Count; i++)
                {
                    Cell c = RowList[r][i];
                    int start = pos;
                    pos += c.Span;
                    if (pos <= left || start >= right)
                        continue;
                    if (start < left || pos > right)
                        throw new COMException("Cells to merge must form a rectangle.");
                    if (first[r - top] < 0)
                        first[r - top] = i;
                    last[r - top] = i;
                    inside.Add(c);
                }
                if (first[r - top] < 0)
                    throw new COMException("Cells to merge must form a rectangle.");
            }
            bool outsideMerge = inside.Any(c => c.MergedInto != null && !inside.Contains(c.MergedInto))
                || (bottom + 1 < RowList.Count && RowList[bottom + 1].Any(c => inside.Contains(c.MergedInto)));
            if (outsideMerge)
                throw new COMException("Cells to merge must form a rectangle.");

            // Only the first picture among the merged cells survives, while Word keeps the content
            // of every merged cell in the merged cell, pictures included.
            List<Cell> shown = inside.Where(c => c.MergedInto == null).ToList();
            Cell master = RowList[top][first[0]];
            master.Text = string.Join("\r", shown.Select(c => c.Text).Where(t => t != ""));
            master.Picture = shown.Select(c => c.Picture).FirstOrDefault(p => p != null);
            master.Span = right - left;
            master.MergedInto = null;
            for (int r = top; r <= bottom; r++)
            {
                Cell keep = r == top ? master : new Cell(this, right - left) { MergedInto = master };
                RowList[r].RemoveRange(first[r - top], last[r - top] - first[r - top] + 1);
                RowList[r].Insert(first[r - top], keep);
            }
        }

        internal void Write(StringBuilder sb)
        {
            foreach (List<Cell> row in RowList)
                sb.AppendLine(string.Join(" | ", row.Where(c => c.MergedInto == null).Select(c => c.Shown())));
        }

        private int RowOf(Cell c)
        {
            int r = RowList.FindIndex(row => row.Contains(c));
            if (r < 0)
                throw new COMException("The cell is not in this table.");
            return r;
        }

        private int GridStart(int row, Cell c)
        {
            return RowList[row].TakeWhile(x => x != c).Sum(x => x.Span);
        }
    }

    public class Cell
    {
        internal readonly Table Table;
        internal int Span;
        internal Cell MergedInto;
        internal string Text = "";
        internal string Picture;

        internal Cell(Table table, int span)
        {
            Table = table;
            Span = span;
        }

        public Range Range => new Range(Table.Doc, null, Table, this);

        public void Select()
        {
            Table.Doc.Application.Selection.Range = Range;
        }

        public void Merge(Cell MergeTo)
        {
            if (MergeTo.Table != Table)
                throw new COMException("Cells to merge must be in one table.");
            Table.Merge(this, MergeTo);
        }

        internal string Shown()
        {
            string text = Text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
            if (Picture == null)
                return text;
            return (text == "" ? "" : text + " ") + "[图片: " + Picture + "]";
        }
    }

    public class Cells
    {
        public WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Rows
    {
        private readonly Table table;

        internal Rows(Table table)
        {
            this.table = table;
        }

        // 1-based; like Word, not reachable while the table has vertically merged cells.
        public Row this[int Index]
        {
            get
            {
                if (table.RowList.SelectMany(r => r).Any(c => c.MergedInto != null))
                    throw new COMException("Cannot access individual rows in this collection because the table has vertically merged cells.");
                if (Index < 1 || Index > table.RowList.Count)
                    throw new COMException("The requested member of the collection does not exist.");
                return new Row(table, table.RowList[Index - 1]);
            }
        }

        // Appends a row with the cell widths of the last row (WordBuild passes no BeforeRow).
        public Row Add(ref object BeforeRow)
        {
            // BeforeRow is ignored and the new row always goes last, whereas Word inserts it above
            // the row that BeforeRow names.
            var row = table.RowList[table.RowList.Count - 1].Select(c => new Cell(table, c.Span)).ToList();
            table.RowList.Add(row);
            return new Row(table, row);
        }
    }

    public class Row
    {
        private readonly Table table;
        internal readonly List<Cell> Cells;

        internal Row(Table table, List<Cell> cells)
        {
            this.table = table;
            Cells = cells;
        }

        // Deleting a table's last row deletes the table, as in Word.
        public void Delete()
        {
            table.RowList.Remove(Cells);
            if (table.RowList.Count == 0)
                table.Doc.Blocks.Remove(table);
        }
    }

    public class Borders
    {
        public int Enable { get; set; }
    }

    public class Font
    {
        public float Size { get; set; }
        public int Bold { get; set; }
        public string Name { get; set; }
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    public class Selection
    {
        /// <summary>
        /// Range stays null until a Cell.Select, and is null again after Quit. In Word, the
        /// selection of an open document always has a range, at least an insertion point.
        /// </summary>
        public Range Range { get; internal set; }
    }

    public class InlineShapes
    {
        private readonly Document doc;

        internal InlineShapes(Document doc)
        {
            this.doc = doc;
        }

        // The picture replaces the content of the cell the range (or, without one, the selection) is in.
        public void AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            if (!File.Exists(FileName))
                throw new COMException("The picture file was not found: " + FileName);
            // LinkToFile and SaveWithDocument are ignored; the cell keeps only the picture's file
            // path.
            Range at = Range as Range ?? doc.Application.Selection.Range;
            if (at?.Cell == null)
                throw new NotSupportedException("stand-in: pictures go only into table cells");
            at.Cell.Text = "";
            at.Cell.Picture = FileName;
        }
    }

    // Reads the text paragraphs and bookmarks of an RTF document; other destinations are skipped.
    internal static class RtfReader
    {
        private static readonly HashSet<string> Skipped = new HashSet<string>
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "headerl", "headerr", "headerf",
            "footer", "footerl", "footerr", "footerf", "listtable", "listoverridetable", "object", "fldinst"
        };

        private class Group
        {
            public bool Skip, Star, BookmarkName;
            public int Uc = 1;
            public Group Copy() => new Group { Skip = Skip, Uc = Uc };
        }

        /// <summary>
        /// \bkmkend is not handled, so each bookmark becomes a point placed before the text that
        /// follows it, whereas a Word bookmark can span text up to its end mark.
        /// </summary>
        public static void Read(string rtf, Document doc)
        {
            var stack = new Stack<Group>();
            var g = new Group();
            var text = new StringBuilder();
            var name = new StringBuilder();
            var bytes = new List<byte>();
            Encoding ansi = System.Text.Encoding.GetEncoding(28591);
            int skipChars = 0;
            bool split = false; // the paragraph in progress was split at a bookmark

            void FlushBytes()
            {
                if (bytes.Count == 0)
                    return;
                (g.BookmarkName ? name : text).Append(ansi.GetString(bytes.ToArray()));
                bytes.Clear();
            }
            void PutByte(byte b)
            {
                if (skipChars > 0) skipChars--;
                else if (!g.Skip || g.BookmarkName) bytes.Add(b);
            }
            void Put(char c)
            {
                FlushBytes();
                if (skipChars > 0) { skipChars--; return; }
                if (g.BookmarkName) name.Append(c);
                else if (!g.Skip) text.Append(c);
            }
            void EndParagraph()
            {
                FlushBytes();
                if (!g.Skip && !g.BookmarkName)
                {
                    if (text.Length > 0 || !split)
                        doc.Blocks.Add(text.ToString());
                    text.Clear();
                    split = false;
                }
            }

            for (int i = 0; i < rtf.Length; i++)
            {
                char ch = rtf[i];
                if (ch == '{')
                {
                    FlushBytes();
                    stack.Push(g);
                    g = g.Copy();
                }
                else if (ch == '}')
                {
                    FlushBytes();
                    if (g.BookmarkName)
                    {
                        if (text.Length > 0)
                        {
                            doc.Blocks.Add(text.ToString());
                            text.Clear();
                        }
                        doc.Blocks.Add(new Bookmark(doc, name.ToString().Trim(), false));
                        name.Clear();
                        split = true;
                    }
                    if (stack.Count > 0)
                        g = stack.Pop();
                }
                else if (ch == '\r' || ch == '\n')
                {
                }
                else if (ch >= 0x80)
                {
                    PutByte((byte)ch); // 8-bit text is in the document's code page, as Word reads it
                }
                else if (ch != '\\')
                {
                    Put(ch);
                }
                else if (i + 1 < rtf.Length && !IsAsciiLetter(rtf[i + 1]))
                {
                    char sym = rtf[++i];
                    if (sym == '\'' && i + 2 < rtf.Length)
                    {
                        PutByte(Convert.ToByte(rtf.Substring(i + 1, 2), 16));
                        i += 2;
                    }
                    else if (sym == '*') g.Star = true;
                    else if (sym == '~') Put(' ');
                    else if (sym == '_') Put('-');
                    else if (sym == '\\' || sym == '{' || sym == '}') Put(sym);
                    else if (sym == '\r' || sym == '\n') EndParagraph();
                }
                else
                {
                    int j = i + 1;
                    while (j < rtf.Length && IsAsciiLetter(rtf[j])) j++;
                    string word = rtf.Substring(i + 1, j - i - 1);
                    int k = j;
                    if (k < rtf.Length && (rtf[k] == '-' || char.IsDigit(rtf[k]))) k++;
                    while (k < rtf.Length && char.IsDigit(rtf[k])) k++;
                    int? param = k > j && k - j < 12 && int.TryParse(rtf.Substring(j, k - j), out int p) ? p : (int?)null;
                    if (k < rtf.Length && rtf[k] == ' ') k++;
                    i = k - 1;

                    if (word == "bkmkstart") { g.BookmarkName = true; g.Skip = true; }
                    else if (g.Star || Skipped.Contains(word)) g.Skip = true;
                    else if (word == "ansicpg" && param != null) ansi = CodePage(param.Value);
                    else if (word == "uc" && param != null) g.Uc = param.Value;
                    else if (word == "u" && param != null)
                    {
                        Put((char)(param.Value < 0 ? param.Value + 65536 : param.Value));
                        skipChars = g.Uc;
                    }
                    else if (word == "par" || word == "line" || word == "row") EndParagraph();
                    else if (word == "tab") Put('\t');
                    else if (word == "cell") { Put(' '); Put('|'); Put(' '); }
                    g.Star = false;
                }
            }
            FlushBytes();
            if (text.Length > 0)
                doc.Blocks.Add(text.ToString());
        }

        private static bool IsAsciiLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }

        private static Encoding CodePage(int cp)
        {
            try
            {
                return System.Text.Encoding.GetEncoding(cp);
            }
            catch (Exception)
            {
                return System.Text.Encoding.GetEncoding(28591);
            }
        }
    }
}
