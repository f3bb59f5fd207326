/*
 * Tests that write point-cloud, result, parameter and text files with WriteToFile or
 * ReadWriteTimeTest, read them back with ReadFile, and compare the values. Each test writes only
 * under the folder that TestFolder.Use returns. Tests whose reads colour points by Ds call
 * PublicResource.LCP_Ini first, because the colour table must be filled before ReadCloud_Auto
 * runs. Result files are written in a fixed order: a head, then appended records, then an end that
 * carries the record count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALLEREN.Cloud;
using JALLEREN.Tool;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    /// <summary>
    /// Point-cloud and result files: each file written by WriteToFile (or ReadWriteTimeTest) is read back by ReadFile.
    /// </summary>
    public class FileFormatTests
    {
        // 2 x 3 grid; WriteXYZC writes X[i, j] with j running fastest
        static readonly float[,] GX = { { 1.5f, 2.5f, 3.5f }, { 4.5f, 5.5f, 6.5f } };
        /// <summary>
        /// All grid values are binary fractions, so they are exact as floats and compare exactly
        /// with the doubles the readers return.
        /// </summary>
        static readonly float[,] GY = { { -1f, -2f, -3f }, { -4f, -5f, -6f } };
        static readonly float[,] GZ = { { 0.125f, 0.25f, 0.375f }, { 0.5f, 0.625f, 0.75f } };
        /// <summary>
        /// Intensity is 10 times the row-major index plus one (grid [1,2] is index 5, so 60), which
        /// makes any point easy to locate from its colour.
        /// </summary>
        static readonly byte[,] GC = { { 10, 20, 30 }, { 40, 50, 60 } };

        /// <summary>
        /// Only position, colour, mileage and Ds vary; Xs and Ys are fixed, so in the result tests
        /// Ds alone decides the colour.
        /// </summary>
        static CloudAll Rec(double x, double y, double z, byte c, double m, float ds)
        {
            return new CloudAll { X = x, Y = y, Z = z, Color = c, Mileage = m, Xs = 0.5f, Ys = -0.5f, Ds = ds };
        }

        [Fact]
        public void XYZC_WrittenGrid_ReadByBothReaders()
        {
            string dir = TestFolder.Use();
            string path = Path.Combine(dir, "grid.bit");
            // The full grid has 2 rows and 3 columns, so there are 2 × 3 = 6 points, and index =
            // row × 3 + column.
            WriteToFile.WriteXYZC(path, 2, 3, GX, GY, GZ, GC);

            ReadFile.ReadCloud_bit(path, out Point[] p);
            Assert.Equal(6, p.Length);
            // p[1] = grid [0,1]; p[5] = grid [1,2]
            Assert.Equal(new[] { 2.5, -2, 0.25, 20 }, new[] { p[1].x, p[1].y, p[1].z, p[1].c });
            Assert.Equal(new[] { 6.5, -6, 0.75, 60 }, new[] { p[5].x, p[5].y, p[5].z, p[5].c });

            // ReadCloud_Auto reads the same floats; the intensity becomes a grey r = g = b
            double[] PY = { 0, 0, 0 };
            // A filter of 1 keeps every point, so l[4] is grid [1,1]: x 5.5, intensity 50 as grey.
            ReadFile.ReadCloud_Auto(path, 1, ref PY, out PointRGB[] l, out _);
            Assert.Equal(6, l.Length);
            Assert.Equal(new[] { 5.5, -5, 0.625, 50, 50, 50 }, new[] { l[4].x, l[4].y, l[4].z, l[4].r, l[4].g, l[4].b });
            // PY stays zero because the first point (x 1.5) is far below the 10000 m threshold, so
            // no offset is taken.
            Assert.Equal(new double[] { 0, 0, 0 }, PY);

            // the part [left 1, right 3, top 0, bottom 2]: grid [0,1] [0,2] [1,1] [1,2]
            string part = Path.Combine(dir, "part.bit");
            // The bounds are {left, right, top, bottom}, and right and bottom are exclusive. That
            // gives columns 1–2 and rows 0–1, which is 4 points in row-major order.
            WriteToFile.WriteXYZC(part, new[] { 1, 3, 0, 2 }, GX, GY, GZ, GC);
            ReadFile.ReadCloud_bit(part, out Point[] q);
            Assert.Equal(new[] { 2.5, 3.5, 5.5, 6.5 }, Array.ConvertAll(q, a => a.x));
        }

        [Fact]
        public void XYZCMXsYsDs_HeadRecordsEnd_ColouredByDs()
        {
            string dir = TestFolder.Use();
            PublicResource.LCP_Ini();
            string path = Path.Combine(dir, "result.bit");
            // The head is written with count 0, and WriteEnd later writes 3. That total is the
            // head record plus the 2 appended ones, so the head record counts as a point here.
            WriteToFile.WriteHead_XYZCMXsYsDs(path, 0, Rec(3500100.123, 450200.5, 120.75, 7, 1250.5, 0.06f));
            WriteToFile.WriteA_XYZCMXsYsDs(path, new List<CloudAll> {
                Rec(3500101.123, 450199.5, 121.75, 8, 1251, -0.5f),
                Rec(3500102.123, 450201.5, 119.75, 9, 1251.5, 3f) });
            WriteToFile.WriteEnd_XYZCMXsYsDs(path, 3);

            // first point is beyond 10000 m: it becomes the offset PY and the origin
            double[] PY = { 0, 0, 0 };
            // The points are shifted by the first point. For example, l[1].y = 450199.5 − 450200.5
            // = −1 and l[1].z = 121.75 − 120.75 = 1.
            ReadFile.ReadCloud_Auto(path, 1, ref PY, out PointRGB[] l, out _);
            Assert.Equal(3, l.Length);
            // X is checked to 6 decimals because 3500100.123 is not exact in binary; y and z are
            // exact, so they are compared directly.
            Assert.Equal(3500100.123, PY[0], 6);
            Assert.Equal(new[] { 450200.5, 120.75 }, new[] { PY[1], PY[2] });
            Assert.Equal(new double[] { 0, 0, 0 }, new[] { l[0].x, l[0].y, l[0].z });
            // 3500101.123 − 3500100.123 is 1 only up to rounding, so a tolerance is used.
            Assert.Equal(1, l[1].x, 6);
            Assert.Equal(new[] { -1.0, 1 }, new[] { l[1].y, l[1].z });
            Assert.Equal(new[] { 1.0, -1 }, new[] { l[2].y, l[2].z });
            // colour = first entry with Ds < right_limit (LCP_Ini):
            // 0.06 -> [0.05, 0.075) 99,172,67; -0.5 -> [-1, -0.3) 178,34,34; 3 -> [2.7, +Inf) 28,46,97
            Assert.Equal(new byte[] { 99, 172, 67 }, new[] { l[0].r, l[0].g, l[0].b });
            Assert.Equal(new byte[] { 178, 34, 34 }, new[] { l[1].r, l[1].g, l[1].b });
            Assert.Equal(new byte[] { 28, 46, 97 }, new[] { l[2].r, l[2].g, l[2].b });

            // ReadCloud_bit gives the absolute coordinates (mm kept: X,Y,Z are doubles) and the intensity
            ReadFile.ReadCloud_bit(path, out Point[] p);
            Assert.Equal(3, p.Length);
            Assert.Equal(3500102.123, p[2].x, 6);
            Assert.Equal(new[] { 450201.5, 119.75, 9 }, new[] { p[2].y, p[2].z, p[2].c });
        }

        [Fact]
        public void CQW_RoundTrip()
        {
            string path = Path.Combine(TestFolder.Use(), "a.cqw");
            // The five arrays are parallel; entry i of each belongs to record i, and num gives the
            // length.
            WriteToFile.WriteCQW(path, 2, new[] { 1.25f, -2.5f }, new[] { 3.5f, 0.75f }, new[] { 0.125f, -0.25f },
                new[] { 12345.678, 12346.5 }, new[] { 0.05f, -0.375f });

            ReadFile.ReadCQW(path, out int num, out float[] Xs, out float[] Ys, out float[] Xe, out double[] M, out float[] Ds);
            Assert.Equal(2, num);
            Assert.Equal(new[] { 1.25f, -2.5f }, Xs);
            Assert.Equal(new[] { 3.5f, 0.75f }, Ys);
            Assert.Equal(new[] { 0.125f, -0.25f }, Xe);
            // The mileage is a double and comes back bit-for-bit, while the other four fields are
            // floats.
            Assert.Equal(new[] { 12345.678, 12346.5 }, M);
            Assert.Equal(new[] { 0.05f, -0.375f }, Ds);
        }

        [Fact]
        public void CenterPoints_ReadAsRedPoints_NotShifted()
        {
            string path = Path.Combine(TestFolder.Use(), "center.bit");
            // Each entry holds x, y, z and a fourth value that the test does not check.
            WriteToFile.WriteCenterPoint_bit(new List<double[]> {
                new[] { 3500100.5, 450200.25, 12.5, 1250 }, new[] { 1.5, 2.5, 3.5, 4 } }, path);

            double[] PY = { 0, 0, 0 };
            ReadFile.ReadCloud_Auto(path, 1, ref PY, out PointRGB[] l, out _);
            Assert.Equal(2, l.Length);
            // This point lies beyond 10000 m yet stays unshifted with PY at zero, unlike result
            // files. Centre points are read in pure red.
            Assert.Equal(new[] { 3500100.5, 450200.25, 12.5, 255, 0, 0 }, new[] { l[0].x, l[0].y, l[0].z, l[0].r, l[0].g, l[0].b });
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, new[] { l[1].x, l[1].y, l[1].z });
            Assert.Equal(new double[] { 0, 0, 0 }, PY);
        }

        [Fact]
        public void ReadCloud_Auto_SkipsZeroHeadRecord_AndKeepsEveryFilterthPoint()
        {
            string dir = TestFolder.Use();
            PublicResource.LCP_Ini();
            // a head written with an empty record (Mileage 0, Ds 0) and the count of the records after it
            string path = Path.Combine(dir, "result.bit");
            // The head record here is an all-default CloudAll, and WriteEnd counts only the 2
            // appended records. The assertions show that both readers skip the empty head and
            // return just x 1 and 4.
            WriteToFile.WriteHead_XYZCMXsYsDs(path, 0, new CloudAll());
            WriteToFile.WriteA_XYZCMXsYsDs(path, new List<CloudAll> { Rec(1, 2, 3, 5, 10, 0.01f), Rec(4, 5, 6, 5, 11, 0.01f) });
            WriteToFile.WriteEnd_XYZCMXsYsDs(path, 2);
            double[] PY = { 0, 0, 0 };
            ReadFile.ReadCloud_Auto(path, 1, ref PY, out PointRGB[] l, out _);
            Assert.Equal(new double[] { 1, 4 }, new[] { l[0].x, l[1].x });
            // Ds 0.01 falls in [0, 0.05), so the point takes that entry's colour, with red 46.
            Assert.Equal(46, l[1].r); // 0.01 -> [0, 0.05) 46,139,87
            ReadFile.ReadCloud_bit(path, out Point[] bit);
            Assert.Equal(new double[] { 1, 4 }, bit.Select(b => b.x));

            // filter 2 keeps points 2 and 4 of four
            string grid = Path.Combine(dir, "row.bit");
            // This is a 1 × 4 grid with x 1..4. A filter of 2 keeps the 2nd and 4th points, giving
            // x 2 and 4.
            WriteToFile.WriteXYZC(grid, 1, 4, new[,] { { 1f, 2f, 3f, 4f } }, new float[1, 4], new float[1, 4], new byte[1, 4]);
            ReadFile.ReadCloud_Auto(grid, 2, ref PY, out l, out _);
            Assert.Equal(new double[] { 2, 4 }, l.Select(p => p.x));

            // a head of another kind: x, y, z as doubles and a byte; all four records are read
            string other = Path.Combine(dir, "other.bit");
            // The file is built by hand: BinaryWriter.Write(string) writes a length-prefixed type
            // string, then an int count, then for each record three doubles and one byte.
            using (var bw = new BinaryWriter(File.Create(other)))
            {
                bw.Write("Cloud.XYZC.dddb");
                bw.Write(4);
                for (int i = 1; i <= 4; i++) { bw.Write((double)i); bw.Write(0.5); bw.Write(-0.5); bw.Write((byte)(10 * i)); }
            }
            ReadFile.ReadCloud_Auto(other, 1, ref PY, out l, out _);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, new[] { l[0].x, l[1].x, l[2].x, l[3].x });
            // The byte becomes grey, so record 4 with byte 40 gives g = 40.
            Assert.Equal(40, l[3].g);
        }

        [Fact]
        public void Readers_MissingFile_GiveOneEmptyPoint()
        {
            // The file is never created. Both readers then return a one-element array of default
            // points rather than an empty array.
            string path = Path.Combine(TestFolder.Use(), "none.bit");
            ReadFile.ReadCloud_bit(path, out Point[] p);
            double[] PY = { 0, 0, 0 };
            ReadFile.ReadCloud_Auto(path, 1, ref PY, out PointRGB[] l, out _);
            Assert.Equal(new Point[1], p);
            Assert.Equal(new PointRGB[1], l);
        }

        [Theory]
        [InlineData("[PRJ001]{\"a\":1}", "[PRJ001]", "{\"a\":1}")]
        [InlineData("{\"a\":1.5}", null, "{\"a\":1.5}")]
        [InlineData("[ab]", null, null)] // shorter than 8 characters with its line end: nothing
        public void ReadTouFile_SplitsBracketHead(string text, string head, string body)
        {
            // Each text ends with the line end that WriteLine adds, so the expected body ends with
            // Environment.NewLine.
            string path = Path.Combine(TestFolder.Use(), "a.tou");
            WriteToFile.WriteLine(text, path);
            ReadFile.ReadTouFile(path, out string File_Text, out string Head_Text);
            // An 8-character bracketed prefix such as "[PRJ001]" becomes the head and the rest
            // becomes the body. Text with no bracket head gives a null head and the whole text as
            // the body.
            Assert.Equal(head, Head_Text);
            Assert.Equal(body == null ? null : body + Environment.NewLine, File_Text);
        }

        [Fact]
        public void ReadPara_ParaFile_GivesTypeAndText_PlainTextIsUnknown()
        {
            string dir = TestFolder.Use();
            string path = Path.Combine(dir, "PeriodModels.tou");
            string json = "[{\"Name\":\"模板1\",\"Periods\":[\"开挖\"]}]";
            // WritePara stores the type tag next to the JSON, and ReadPara returns both. The
            // non-ASCII names in the JSON must come back unchanged.
            WriteToFile.WritePara(path, "PMS", json);
            ReadFile.ReadPara(path, out string type, out string str);
            Assert.Equal("PMS", type);
            Assert.Equal(json, str);

            string text = Path.Combine(dir, "plain.tou");
            // A file written as a plain line has no type tag, so ReadPara reports "UnknowedFormat"
            // and returns an empty string.
            WriteToFile.WriteLine(json, text);
            ReadFile.ReadPara(text, out type, out str);
            Assert.Equal("UnknowedFormat", type);
            Assert.Equal("", str);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ReadWriteTimeTest_RoundTrip(int kind)
        {
            // Each kind writes its own file, so the three cases never read each other's output.
            string path = Path.Combine(TestFolder.Use(), "t" + kind);
            // values with at most 3 decimals, so the "N3" text of Test1/Test3 holds them exactly ("12,345.678")
            float[] xs = { 1.25f, -0.5f }, ys = { 2.5f, 0.75f }, xe = { 0.125f, -3f }, ds = { 0.125f, -0.375f };
            double[] m = { 12345.678, 12346.5 };
            int num; float[] Xs, Ys, Xe, Ds; double[] M;
            // Each kind is checked only with its own writer and reader pair, because the formats
            // of the three pairs differ.
            switch (kind)
            {
                case 1:
                    ReadWriteTimeTest.Test1(path, 2, xs, ys, xe, m, ds);
                    ReadWriteTimeTest.ReadTest1(path, out num, out Xs, out Ys, out Xe, out M, out Ds);
                    break;
                case 2:
                    ReadWriteTimeTest.Test2(path, 2, xs, ys, xe, m, ds);
                    ReadWriteTimeTest.ReadTest2(path, out num, out Xs, out Ys, out Xe, out M, out Ds);
                    break;
                default:
                    ReadWriteTimeTest.Test3(path, 2, xs, ys, xe, m, ds);
                    ReadWriteTimeTest.ReadTest3(path, out num, out Xs, out Ys, out Xe, out M, out Ds);
                    break;
            }
            Assert.Equal(2, num);
            Assert.Equal(xs, Xs);
            Assert.Equal(ys, Ys);
            Assert.Equal(xe, Xe);
            // 12345.678 printed with N3 and parsed back gives the same nearest double, so an exact
            // comparison holds.
            Assert.Equal(m, M);
            Assert.Equal(ds, Ds);
        }
    }
}
