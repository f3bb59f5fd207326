/*
 * Runs WordBuild.WriteReport and checks its output, its boolean result and the notices it leaves
 * open. The template is copied from the test output folder to the startup path that WriteReport
 * reads. Pictures are small PNG files made on the spot. The saved report is read back as text
 * lines, in which table cells are joined by " | ". Each test restores what it changed in a finally
 * block (culture, template copy, open notices) so the next test starts from the same state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JALLEREN.Tool;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    public class ReportTests
    {
        // WriteReport reads the template at StartupPath + "\\TOU报告模板.doc"; on Linux that names a flat file
        // beside the test host's folder.
        static readonly string TemplateAtStartup = System.Windows.Forms.Application.StartupPath + "\\TOU报告模板.doc";

        static string ShippedTemplate()
        {
            // The template ships beside the test assembly and is copied over TemplateAtStartup
            // before each run that needs it.
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TOU报告模板.doc");
        }

        static List<TOUPublic.UI.Form.MessageBox> Notices()
        {
            // WriteReport's messages are observed as MessageBox forms left open in the
            // application.
            return System.Windows.Forms.Application.OpenForms.OfType<TOUPublic.UI.Form.MessageBox>().ToList();
        }

        static string NoticeText(TOUPublic.UI.Form.MessageBox box)
        {
            // Single throws unless a notice holds exactly one Label, so this also checks the
            // notice's layout.
            return box.Controls.OfType<Label>().Single().Text;
        }

        static void CloseNotices()
        {
            // Open notices are closed so the next test counts only its own.
            foreach (var box in Notices())
                box.Close();
        }

        static string Picture(string folder, string name)
        {
            // An 8×6 PNG is enough to be inserted as the section picture.
            string path = Path.Combine(folder, name);
            using (var bmp = new Bitmap(8, 6))
                bmp.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// The twelve labels are in the order of the rows of a section block.
        /// </summary>
        static readonly string[] Labels =
        {
            "里程：", "实测断面面积：", "理论断面面积：", "超挖断面面积：", "欠挖断面面积：", "平均超欠偏差：",
            "最大超挖值：", "最大欠挖值：", "测量人员：", "测量单位：", "测量日期：", "备注：",
        };

        // One report's 13 rows: the header row (3 cells merged), then the picture (column 1 merged over the
        // 12 rows, shown once on the first) beside the labelled values.
        static IEnumerable<string> SectionRows(string header, string picture, params string[] values)
        {
            // values must hold twelve entries, one per label. The first value shares a row with
            // the picture cell.
            yield return header;
            yield return "[图片: " + picture + "] | " + Labels[0] + " | " + values[0];
            for (int i = 1; i < 12; i++)
                yield return Labels[i] + " | " + values[i];
        }

        [Fact]
        public void WriteReport_WritesVolumeTableFirstAndOneSectionBlockPerReport()
        {
            string root = TestFolder.Use();
            // The invariant culture fixes the N3 format to a comma group separator and a dot
            // decimal, giving 1,234.568 for 1234.5678. The thread's culture is restored in
            // finally.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Overwrite is true, so a copy left by an earlier run does not stop the test.
            File.Copy(ShippedTemplate(), TemplateAtStartup, true);
            try
            {
                string pic1 = Picture(root, "s1.png"), pic2 = Picture(root, "s2.png");
                var reports = new List<SectionReport>
                {
                    new SectionReport
                    {
                        Project = "一号隧道", Road = "主线", ProMessage = "上台阶", SavePhotoPath = pic1,
                        Mileage = 1234.5678, Area_Real = 52.3, Area_Design = 50, Area_More = 2.8, Area_Less = 0.5,
                        CQ_mean = 0.0456, C_max = 0.1234, Q_max = -0.0789,
                        DoPerson = "张三", DoCompany = "测量队", DoDate = "2026-12-10", DoMessage = "无",
                    },
                    new SectionReport
                    {
                        Project = "一号隧道", Road = "匝道", ProMessage = "", SavePhotoPath = pic2,
                        Mileage = 1240, Area_Real = 49.8766, Area_Design = 50.25, Area_More = 0.1, Area_Less = 0.47349,
                        CQ_mean = -0.0015, C_max = 0.2, Q_max = -0.25,
                        DoPerson = "李四", DoCompany = "二队", DoDate = "2026-12-11", DoMessage = "复测",
                    },
                };
                // Each cell holds "d" plus its row and column, so a misplaced cell in the volume
                // table shows at once. The 3 passed to WriteReport is this row count.
                var data = new string[3, 9];
                for (int r = 0; r < 3; r++)
                    for (int c = 0; c < 9; c++)
                        data[r, c] = "d" + r + c;
                string save = Path.Combine(root, "报告.doc");

                Assert.True(new WordBuild().WriteReport(save, reports, data, 3));

                // The volume table comes first, with two header rows and the three data rows,
                // before the 断面报告 heading and one block per report.
                var expected = new List<string>
                {
                    "隧道超欠挖检测报告", "方量统计",
                    "断面里程 | 面积 | 方量",
                    "掘进里程（m） | 实测（㎡） | 参考（㎡） | 超挖（㎡） | 欠挖（㎡） | 掘进里程差（m） | 参考(m³) | 超挖(m³) | 欠挖(m³)",
                    "d00 | d01 | d02 | d03 | d04 | d05 | d06 | d07 | d08",
                    "d10 | d11 | d12 | d13 | d14 | d15 | d16 | d17 | d18",
                    "d20 | d21 | d22 | d23 | d24 | d25 | d26 | d27 | d28",
                    "断面报告",
                };
                // N3 with group separators; CQ_mean, C_max, Q_max in m shown ×1000 in mm
                // (0.0456 m = 45.6 mm, 0.1234 m = 123.4 mm, -0.0789 m = -78.9 mm, -0.0015 m = -1.5 mm).
                expected.AddRange(SectionRows("项目：一号隧道   线路：主线    备注信息：上台阶", pic1,
                    "1,234.568m", "52.300㎡", "50.000㎡", "2.800㎡", "0.500㎡",
                    "45.600mm", "123.400mm", "-78.900mm", "张三", "测量队", "2026-12-10", "无"));
                // Areas are rounded in N3: 49.8766 gives 49.877 and 0.47349 gives 0.473. An empty
                // ProMessage leaves the header ending right after its label.
                expected.AddRange(SectionRows("项目：一号隧道   线路：匝道    备注信息：", pic2,
                    "1,240.000m", "49.877㎡", "50.250㎡", "0.100㎡", "0.473㎡",
                    "-1.500mm", "200.000mm", "-250.000mm", "李四", "二队", "2026-12-11", "复测"));
                Assert.Equal(expected, File.ReadAllLines(save));
                // A successful run leaves exactly one notice.
                Assert.Equal(new[] { "完成" }, Notices().Select(NoticeText));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(TemplateAtStartup);
                CloseNotices();
            }
        }

        [Fact]
        public void WriteReport_WithoutTemplate_ShowsNoticeAndReturnsFalse()
        {
            string root = TestFolder.Use();
            // The template is removed so WriteReport must fail before writing anything.
            File.Delete(TemplateAtStartup);
            try
            {
                string save = Path.Combine(root, "报告.doc");
                var reports = new List<SectionReport> { new SectionReport { SavePhotoPath = Picture(root, "s.png") } };

                // An empty 0×9 data table with 0 rows is passed, so only the missing template can
                // cause the failure.
                Assert.False(new WordBuild().WriteReport(save, reports, new string[0, 9], 0));

                // The missing template is reported with this notice text and no other.
                Assert.Equal(new[] { "文件被占用，请解除占用后重试" }, Notices().Select(NoticeText));
                Assert.False(File.Exists(save));
            }
            finally
            {
                CloseNotices();
            }
        }

        [Fact]
        public void WriteReport_MissingPicture_ShowsNoticeAndQuitsWord()
        {
            string root = TestFolder.Use();
            File.Copy(ShippedTemplate(), TemplateAtStartup, true);
            try
            {
                // The picture path names a file that was never written, so the failure comes while
                // the report table is filled.
                var reports = new List<SectionReport> { new SectionReport { SavePhotoPath = Path.Combine(root, "没有.png") } };
                var word = new WordBuild();

                Assert.False(word.WriteReport(Path.Combine(root, "报告.doc"), reports, new string[0, 9], 0));

                Assert.Equal(new[] { "表写入异常，请核实" }, Notices().Select(NoticeText));
                // After the failure, reading Documents through the same application object throws
                // COMException, which shows the application was quit.
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => word.Application.Documents);
            }
            finally
            {
                File.Delete(TemplateAtStartup);
                CloseNotices();
            }
        }
    }
}
