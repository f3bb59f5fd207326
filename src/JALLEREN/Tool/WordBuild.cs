/*
 * Fills in a Word report through COM interop. WriteReport copies a .doc template from the
 * program's startup folder to the target path and opens that copy in a hidden Word instance. It
 * then builds one block of rows per SectionReport (a header, an embedded photo and labelled
 * values) and a quantity table from a string grid, and finally saves and quits Word. Every helper
 * works on the shared wordApp and wordDoc fields, so CreateNewDocument must run first and
 * SaveDocument last. Tables, rows and columns use Word's 1-based indexes.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TOUModel;

namespace JALLEREN.Tool
{
    public partial class WordBuild
    {

        /// <summary>
        /// Shows the call order the helpers need: open the document, add a table, capture the last
        /// table's index, format and merge it, write text, then save and quit Word.
        /// </summary>
        public void Demo()
        {
            //创建Word空白文档
            this.CreateNewDocument("doc/docx等文件路径");
            //生成n行m列的表格到Word文档尾部
            this.InsertTable_sec("SecPhoto", 10, 3, 700f);
            // n receives the table count, which is the index of the last table in the document,
            // and every later call in this method uses it.
            int n;
            // Align -1 left-aligns the text and Vertical 0 centres it vertically, for the whole
            // last table.
            this.SetParagraph_Table_last(out n, -1, 0);
            // Merges columns 1 to 3 of row 1 into one cell, so the text below lands in that single
            // wide cell.
            this.MergeCell(n, 1, 1, 1, 3);
            this.InsertCell(n, 1, 1, "填写内容");
            //保存Word文档到savePath
            this.SaveDocument("保存文件路径位置");
        }
        /// <summary>
        /// 写出断面报告表
        /// </summary>
        /// <param name="savepath">文件名</param>
        /// <param name="reports">断面报告列表</param>
        /// <param name="data">方量数据</param>
        /// <param name="dta_num">数据段数</param>
        /// <returns></returns>
        public bool WriteReport(string savepath, List<SectionReport> reports, string[,] data, int dta_num)
        {
            // The template is resolved from the executable's folder, so it must sit next to the
            // program.
            string path = System.Windows.Forms.Application.StartupPath + "\\TOU报告模板.doc";
            // Deleting first and then copying with overwrite turns any lock on the target into an
            // exception here, before Word is started.
            try
            {
                if (File.Exists(savepath))
                    File.Delete(savepath);
                File.Copy(path, savepath, true);
            }
            catch
            {
                // A failed copy shows this message and returns false without touching Word.
                new TOUPublic.UI.Form.MessageBox("文件被占用，请解除占用后重试", 5d);
                return false;
            }
            try
            {

                // One row block per report; an empty list still creates the table, but the merge
                // and fill loops run zero times.
                int sectionCount = reports.Count;
                //创建Word空白文档
                this.CreateNewDocument(savepath);
                //生成断面照片表格

                this.InsertTable_sec("SecPhoto", sectionCount, 3, 700f);
                int n;
                // n becomes the index of whatever table is last after InsertTable_sec, and all
                // section writes below address that table.
                this.SetParagraph_Table_last(out n, -1, 0);
                // Each report owns a block of SecReportRows rows starting at i*SecReportRows+1.
                // Within the block, row +1 becomes one header cell across columns 1 to 3, and rows
                // +2 to +13 of column 1 become one tall photo cell. For i = 0 that is row 1
                // across, then rows 2 to 13 down column 1.
                for (int i = 0; i < sectionCount; i++)
                {
                    this.MergeCell(n, i * SecReportRows + 1, 1, i * SecReportRows + 1, 3);
                    this.MergeCell(n, i * SecReportRows + 2, 1, i * SecReportRows + 13, 1);
                }
                //循环输入断面报告
                for (int i = 0; i < sectionCount; i++)
                {
                    // Rows +2 to +13 take a label in column 2 and a value in column 3, matching
                    // the rows merged for the photo in column 1.
                    SectionReport report = reports[i];
                    string header = "项目：" + report.Project + "   线路：" + report.Road + "    备注信息：" + report.ProMessage;
                    // The photo goes into the merged column-1 cell; nothing later writes text to
                    // that cell, which would replace the picture.
                    this.InsertCell_photo(n, SecReportRows * i + 2, 1, report.SavePhotoPath);
                    this.InsertCell(n, SecReportRows * i + 1, 1, header);
                    this.InsertCell(n, SecReportRows * i + 2, 2, "里程：");
                    // N3 gives three decimals and uses the current culture's group separator, so
                    // 1234.5 can appear as "1,234.500m".
                    this.InsertCell(n, SecReportRows * i + 2, 3, string.Format("{0:N3}", report.Mileage) + "m");

                    this.InsertCell(n, SecReportRows * i + 3, 2, "实测断面面积：");
                    this.InsertCell(n, SecReportRows * i + 3, 3, string.Format("{0:N3}", report.Area_Real) + "㎡");

                    this.InsertCell(n, SecReportRows * i + 4, 2, "理论断面面积：");
                    this.InsertCell(n, SecReportRows * i + 4, 3, string.Format("{0:N3}", report.Area_Design) + "㎡");

                    this.InsertCell(n, SecReportRows * i + 5, 2, "超挖断面面积：");
                    this.InsertCell(n, SecReportRows * i + 5, 3, string.Format("{0:N3}", report.Area_More) + "㎡");

                    this.InsertCell(n, SecReportRows * i + 6, 2, "欠挖断面面积：");
                    this.InsertCell(n, SecReportRows * i + 6, 3, string.Format("{0:N3}", report.Area_Less) + "㎡");

                    this.InsertCell(n, SecReportRows * i + 7, 2, "平均超欠偏差：");
                    // The deviation and extreme values are multiplied by 1000 and labelled mm; for
                    // example 0.0125 becomes "12.500mm".
                    this.InsertCell(n, SecReportRows * i + 7, 3, string.Format("{0:N3}", report.CQ_mean * 1000) + "mm");

                    this.InsertCell(n, SecReportRows * i + 8, 2, "最大超挖值：");
                    this.InsertCell(n, SecReportRows * i + 8, 3, string.Format("{0:N3}", report.C_max * 1000) + "mm");

                    this.InsertCell(n, SecReportRows * i + 9, 2, "最大欠挖值：");
                    this.InsertCell(n, SecReportRows * i + 9, 3, string.Format("{0:N3}", report.Q_max * 1000) + "mm");

                    this.InsertCell(n, SecReportRows * i + 10, 2, "测量人员：");
                    // Person, company, date and notes are written as given, with no formatting.
                    this.InsertCell(n, SecReportRows * i + 10, 3, report.DoPerson);

                    this.InsertCell(n, SecReportRows * i + 11, 2, "测量单位：");
                    this.InsertCell(n, SecReportRows * i + 11, 3, report.DoCompany);

                    this.InsertCell(n, SecReportRows * i + 12, 2, "测量日期：");
                    this.InsertCell(n, SecReportRows * i + 12, 3, report.DoDate);

                    this.InsertCell(n, SecReportRows * i + 13, 2, "备注：");
                    this.InsertCell(n, SecReportRows * i + 13, 3, report.DoMessage);
                }

                //生成一个(数据段数+2)行9列的方量表格
                this.InsertTable("Quantity", dta_num + 2, 9, 700f);
                //设置表中文字水平居中与垂直居中
                this.SetParagraph_Table(1, 0, 0);

                // The order of these merges matters. Merging columns 6 to 9 first leaves row 1
                // with 6 cells, and merging 2 to 5 then leaves 3 cells, so the titles below go to
                // columns 1, 2 and 3. Merging 2 to 5 first would renumber the old column 6 as 3,
                // and the second merge would need (1, 3, 1, 6).
                this.MergeCell(1, 1, 6, 1, 9);

                this.MergeCell(1, 1, 2, 1, 5);

                this.InsertCell(1, 1, 1, "断面里程");
                this.InsertCell(1, 1, 2, "面积");
                this.InsertCell(1, 1, 3, "方量");

                // Row 2 keeps all 9 columns and holds the column titles; data rows start at row 3.
                string[] rowValues = new string[] { "掘进里程（m）", "实测（㎡）", "参考（㎡）", "超挖（㎡）", "欠挖（㎡）", "掘进里程差（m）", "参考(m³)", "超挖(m³)", "欠挖(m³)" };
                this.InsertCell(1, 2, 9, rowValues);
                //循环输入
                for (int i = 0; i < dta_num; i++)
                {
                    // data must have at least dta_num rows and 9 columns. With dta_num = 4, data
                    // rows 0 to 3 fill table rows 3 to 6 of the 6-row table.
                    rowValues = new string[] { data[i, 0], data[i, 1], data[i, 2], data[i, 3], data[i, 4], data[i, 5], data[i, 6], data[i, 7], data[i, 8] };
                    this.InsertCell(1, 3 + i, 9, rowValues);
                }
                //保存Word
                this.SaveDocument(savepath);
                // The confirmation is shown only after SaveDocument has saved and quit Word, so
                // true is returned only once the file is written.
                new TOUPublic.UI.Form.MessageBox("完成", 5d);
            }
            catch
            {
                // Any failure while building or saving ends here. The hidden Word instance is quit
                // without saving, so it does not stay running, and the nested catch keeps a
                // failing Quit from hiding the message.
                try
                {
                    object doNotSave = WdSaveOptions.wdDoNotSaveChanges, mis = Missing.Value;
                    // wordApp may still be null if CreateNewDocument failed before creating it,
                    // hence the null-conditional call.
                    this.wordApp?.Quit(ref doNotSave, ref mis, ref mis);//退出隐藏的Word，不留进程
                }
                catch { }
                new TOUPublic.UI.Form.MessageBox("表写入异常，请核实", 5d);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both fields are shared by every helper; they hold the instance and document opened by
        /// CreateNewDocument until SaveDocument closes them.
        /// </summary>
        private _Application wordApp = null;
        private _Document wordDoc = null;
        /// <summary>
        /// Word Application
        /// </summary>
        /// 
        public _Application Application
        {
            // Returns the same object held in wordApp, so callers can drive the running instance
            // directly.
            get
            {
                return this.wordApp;
            }
            set
            {
                // Assigning here replaces the instance that SaveDocument and the error path in
                // WriteReport will quit.
                this.wordApp = value;
            }
        }
        /// <summary>
        /// Word Document
        /// </summary>
        public _Document Document
        {
            get
            {
                // Returns the document that every table helper indexes into.
                return this.wordDoc;
            }
            set
            {
                // Assigning here redirects all later table, cell and save calls to the new
                // document.
                this.wordDoc = value;
            }
        }

        /// <summary>
        /// 新建空白Word文档
        /// </summary>
        /// <param name="filePath">模板文件路径</param>
        public void CreateNewDocument(string filePath)
        {
            // The path is opened as an existing file, which is why WriteReport copies the template
            // to savepath before calling this.
            try
            {
                //杀死进程，防止已有Word进程未释放
                this.killWinWordProcess();

                // A fresh instance is created on every call and overwrites wordApp, so only the
                // latest instance is tracked.
                this.wordApp = new Microsoft.Office.Interop.Word.Application();
                // Alerts are turned off and the window hidden so that no dialog can block the
                // automated run.
                this.wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone; // 暂不警告
                this.wordApp.Visible = false;
                object missing = System.Reflection.Missing.Value;
                object objPath = filePath;
                // Missing.Value leaves every optional Open argument at Word's default.
                wordDoc = wordApp.Documents.Open(objPath, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
            }
            catch (Exception e)
            {
                // Errors are only shown, not rethrown, so callers carry on with a null or stale
                // wordDoc and fail at their next call.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 保存Word文档，并退出Word
        /// </summary>
        /// <param name="filePath">Word文档路径与名称</param>
        public void SaveDocument(string filePath)
        {
            object filename = filePath;
            // wdFormatDocument writes the binary .doc format, whatever extension filePath has.
            object fileType = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
            object mis = Missing.Value;
            this.wordDoc.SaveAs(ref filename, ref fileType, ref mis, ref mis, ref mis,
                                ref mis, ref mis, ref mis, ref mis, ref mis, ref mis,
                                ref mis, ref mis, ref mis, ref mis, ref mis);
            object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdSaveChanges;
            object originalFormat = Microsoft.Office.Interop.Word.WdOriginalFormat.wdOriginalDocumentFormat;
            object RouteDocument = false;
            // The document is closed and Word quit right after SaveAs; after this both fields
            // point at released objects until CreateNewDocument runs again.
            this.wordDoc.Close(ref saveChanges, ref originalFormat, ref RouteDocument);
            this.wordApp.Quit(ref saveChanges, ref originalFormat, ref RouteDocument);
        }
        /// <summary>
        /// 单元格插入图片
        /// </summary>
        /// <param name="n"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="path"></param>
        public void InsertCell_photo(int n, int row, int column, string path)
        {
            // n is a 1-based index into the document's tables.
            Microsoft.Office.Interop.Word.Table table = this.wordDoc.Content.Tables[n];
            // AddPicture is anchored at the current selection, so the target cell is selected
            // first.
            table.Cell(row, column).Select();

            object isLink = false;
            object saveWithDocument = true;
            object range = this.wordDoc.Application.Selection.Range;
            // isLink false with saveWithDocument true embeds the image in the document instead of
            // linking to the file at path.
            this.wordDoc.Application.ActiveDocument.InlineShapes.AddPicture(path, ref isLink, ref saveWithDocument, ref range);//添加图片  

        }
        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="n">表格序号</param>
        /// <param name="row1">第一个单元格行号</param>
        /// <param name="column1"></param>
        /// <param name="row2">第二个单元格行号</param>
        /// <param name="column2"></param>
        public void MergeCell(int n, int row1, int column1, int row2, int column2)
        {
            // Both cells are looked up on the same table before merging; the merge renumbers the
            // cells after them in the affected rows.
            this.wordDoc.Content.Tables[n].Cell(row1, column1).Merge(this.wordDoc.Content.Tables[n].Cell(row2, column2));
        }
        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="table">表格对象</param>
        /// <param name="row1">第一个单元格行号</param>
        /// <param name="column1"></param>
        /// <param name="row2">第二个单元格行号</param>
        /// <param name="column2"></param>
        public void MergeCell2(Microsoft.Office.Interop.Word.Table table, int row1, int column1, int row2, int column2)
        {
            // Same merge as MergeCell, but on a table object the caller already holds.
            table.Cell(row1, column1).Merge(table.Cell(row2, column2));
        }

        /// <summary>
        /// 设置表格内容水平对齐和竖直对齐
        /// </summary>
        /// <param name="n">表格序号</param>
        /// <param name="Align">0水平居中 -1水平居左 1水平居右</param>
        /// <param name="Vertical">0竖直居中   -1竖直居上  1竖直居下</param>
        public void SetParagraph_Table(int n, int Align, int Vertical)
        {
            // Values other than -1, 0 and 1 match no case and leave the current alignment
            // unchanged; the same applies to Vertical.
            switch (Align)
            {
                case (-1):
                    this.wordDoc.Content.Tables[n].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[n].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[n].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                    break;
            }
            switch (Vertical)
            {
                case (-1):
                    this.wordDoc.Content.Tables[n].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[n].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[n].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                    break;
            }
        }
        /// <summary>
        /// 设置最后一张表格内容水平对齐和竖直对齐
        /// </summary>
        /// <param name="n">返回最后一张表格序号</param>
        /// <param name="Align">0水平居中 -1水平居左 1水平居右</param>
        /// <param name="Vertical">0竖直居中   -1竖直居上  1竖直居下</param>
        public void SetParagraph_Table_last(out int n, int Align, int Vertical)
        {
            // The last table is looked up again in each branch through Tables.Count, so n and the
            // formatted table are the same one.
            n = this.wordDoc.Content.Tables.Count;
            switch (Align)
            {
                case (-1):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                    break;
            }
            switch (Vertical)
            {
                case (-1):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[this.wordDoc.Content.Tables.Count].Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                    break;
            }
        }
        /// <summary>
        /// 设置单元格内容水平对齐和竖直对齐
        /// </summary>
        /// <param name="n">表格序号</param>
        /// <param name="row">单元格行号</param>
        /// <param name="column">单元格列号</param>
        /// <param name="Align">0水平居中 -1水平居左 1水平居右</param>
        /// <param name="Vertical">0竖直居中   -1竖直居上  1竖直居下</param>
        public void SetParagraph_Table(int n, int row, int column, int Align, int Vertical)
        {
            // Only the one cell at (row, column) of table n is formatted; out-of-range values
            // again change nothing.
            switch (Align)
            {
                case (-1):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                    break;
            }
            switch (Vertical)
            {
                case (-1):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    break;
                case (0):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    break;
                case (1):
                    this.wordDoc.Content.Tables[n].Cell(row, column).Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                    break;
            }
        }
        /// <summary>
        /// 设置整张表字体。
        /// </summary>
        /// <param name="table">表格对象</param>
        /// <param name="fontName">字体名称，为""时不设置.</param>
        /// <param name="size">大小,0时不设置.</param>
        public void SetFont_Table(Microsoft.Office.Interop.Word.Table table, string fontName, double size)
        {

            // Size and name are each applied only when given, so a call can change one without
            // resetting the other.
            if (size != 0)
            {
                table.Range.Font.Size = System.Convert.ToSingle(size);
            }
            if (fontName != "")
            {
                table.Range.Font.Name = fontName;
            }

        }
        /// <summary>
        /// 设置单独单元格字体。
        /// </summary>
        /// <param name="n">表格序号</param>
        /// <param name="row">行号</param>
        /// <param name="column">列号</param>
        /// <param name="fontName">字体名称，为""时不设置.</param>
        /// <param name="size">大小,0时不设置.</param>
        /// <param name="bold">粗体.1为加粗，0为不加粗</param>
        public void SetFont_Table(int n, int row, int column, string fontName, double size, int bold)
        {
            if (size != 0)
            {
                this.wordDoc.Content.Tables[n].Cell(row, column).Range.Font.Size = System.Convert.ToSingle(size);
            }
            if (fontName != "")
            {
                this.wordDoc.Content.Tables[n].Cell(row, column).Range.Font.Name = fontName;
            }
            // Bold is always assigned, unlike size and name, so every call sets or clears it.
            this.wordDoc.Content.Tables[n].Cell(row, column).Range.Font.Bold = bold;
        }
        /// <summary>
        /// 设置表格边框
        /// </summary>
        /// <param name="use">true为使用边框</param>
        public void UseBorder(int n, bool use)
        {
            if (use == true)
            {
                // Enable 1 turns the table's borders on and 0 turns them off.
                this.wordDoc.Content.Tables[n].Borders.Enable = 1;
            }
            else
            {
                this.wordDoc.Content.Tables[n].Borders.Enable = 0;
            }
        }
        /// <summary>
        /// 添加一行
        /// </summary>
        public void AddRow(int n)
        {
            object miss = System.Reflection.Missing.Value;
            // With BeforeRow left as Missing, Word appends the new row at the end of the table.
            this.wordDoc.Content.Tables[n].Rows.Add(ref miss);
        }
        /// <summary>
        /// 添加一行
        /// </summary>
        public void AddRow(Microsoft.Office.Interop.Word.Table table)
        {
            object miss = System.Reflection.Missing.Value;
            table.Rows.Add(ref miss);
        }
        /// <summary>
        /// 添加多行
        /// </summary>
        public void AddRow(int n, int rows)
        {
            object miss = System.Reflection.Missing.Value;
            // The table is looked up once and reused; a rows value of zero or less adds nothing.
            Microsoft.Office.Interop.Word.Table table = this.wordDoc.Content.Tables[n];
            for (int i = 0; i < rows; i++)
            {
                table.Rows.Add(ref miss);
            }
        }
        /// <summary>
        ///按行号删除一行
        /// </summary>
        /// <param name="row"></param>
        public void DeleteRow(int n, int row)
        {
            Microsoft.Office.Interop.Word.Table table = this.wordDoc.Content.Tables[n];
            // The rows below move up by one, so any row indexes held by the caller shift after
            // this.
            table.Rows[row].Delete();
        }
        /// <summary>
        /// 插入单元格
        /// </summary>
        /// <param name="row">单元格行号</param>
        /// <param name="column">单元格列号</param>
        /// <param name="value">单元格内容</param>
        public void InsertCell2(Microsoft.Office.Interop.Word.Table table, int row, int column, string value)
        {
            // Setting Range.Text replaces the whole cell content, including any picture already in
            // it.
            table.Cell(row, column).Range.Text = value;
        }


        /// <summary>
        /// 插入单元格
        /// </summary>
        /// <param name="row">单元格行号</param>
        /// <param name="column">单元格列号</param>
        /// <param name="value">单元格内容</param>
        public void InsertCell(int n, int row, int column, string value)
        {
            // Same text replacement as InsertCell2, with the table looked up by its 1-based index
            // n.
            this.wordDoc.Content.Tables[n].Cell(row, column).Range.Text = value;
        }
        /// <summary>
        /// 按列依次插入一行单元格内容
        /// </summary>
        /// <param name="n">表格序号</param>
        /// <param name="row">行号</param>
        /// <param name="columns">插入单元格数</param>
        /// <param name="values">插入内容</param>
        public void InsertCell(int n, int row, int columns, string[] values)
        {
            // values[0] to values[columns-1] go into columns 1 to columns of the row. values must
            // have at least columns entries, and the row must have at least columns cells.
            Microsoft.Office.Interop.Word.Table table = this.wordDoc.Content.Tables[n];
            for (int i = 0; i < columns; i++)
            {
                table.Cell(row, i + 1).Range.Text = values[i];
            }
        }

        #region Word Function
        /// <summary>
        /// 关闭所有无窗口的Word进程
        /// </summary>
        public void killWinWordProcess()
        {
            // Finds every running Word process, whichever program started it.
            Process[] wordProcesses = Process.GetProcessesByName("WINWORD");
            foreach (Process item in wordProcesses)
            {
                // A process whose MainWindowTitle is empty has no visible main window, like the
                // hidden instances this class starts; windowed Word sessions are left alone.
                if (item.MainWindowTitle == "")
                {
                    item.Kill();
                }
            }
        }
        #endregion
    }

}
