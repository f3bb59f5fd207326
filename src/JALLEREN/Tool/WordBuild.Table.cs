namespace JALLEREN.Tool
{
    public partial class WordBuild
    {
        /// <summary>
        /// 每份断面报告占的行数：抬头一行，里程至备注十二行
        /// </summary>
        private const int SecReportRows = 13;

        /// <summary>
        /// 生成断面照片表格到Word文档尾部（模板中有该名称的书签时放在书签处）
        /// </summary>
        /// <param name="name">书签名称</param>
        /// <param name="rows">断面报告份数，每份13行</param>
        /// <param name="columns">列数</param>
        /// <param name="width">表格宽度</param>
        public void InsertTable_sec(string name, int rows, int columns, float width)
        {
            // Each report takes SecReportRows rows, e.g. 10 reports give a 130-row table.
            InsertTable(name, rows * SecReportRows, columns, width);
        }

        /// <summary>
        /// 生成n行m列的表格到书签处（无此书签时在文档尾部；方量表：模板中 Quantity 书签在 SecPhoto 之前，成为第1张表）
        /// </summary>
        /// <param name="name">书签名称</param>
        /// <param name="rows">行数</param>
        /// <param name="columns">列数</param>
        /// <param name="width">表格宽度</param>
        public void InsertTable(string name, int rows, int columns, float width)
        {
            object miss = System.Reflection.Missing.Value;
            // Falls back to the built-in "\EndOfDoc" bookmark, so a missing bookmark appends the
            // table at the end instead of failing.
            object mark = this.wordDoc.Bookmarks.Exists(name) ? name : "\\EndOfDoc";
            Microsoft.Office.Interop.Word.Range range = this.wordDoc.Bookmarks.get_Item(ref mark).Range;
            Microsoft.Office.Interop.Word.Table table = this.wordDoc.Content.Tables.Add(range, rows, columns, ref miss, ref miss);
            // Enable = 1 turns on every border of the new table.
            table.Borders.Enable = 1;
            table.PreferredWidth = width;
        }
    }
}
