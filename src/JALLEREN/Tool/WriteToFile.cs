/*
 * Writes station centres, named points, coloured and plain point clouds, mileage records,
 * parameter strings and free text to disk, either as text lines or as BinaryWriter records. Most
 * binary layouts start with a length-prefixed tag string and an int count. Each method opens its
 * own stream from a path and closes it before returning, so calls share nothing but the file. Text
 * writers gather lines in a StringBuilder and write it out in chunks. The XYZCMXsYsDs methods must
 * run in order: the head call, any number of append calls, then the end call, which patches the
 * count at offset 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TOUModel;
using JALLEREN.Cloud;

namespace JALLEREN.Tool
{
    /// <summary> 写文件
    /// 
    /// </summary>
    public class WriteToFile
    {
        #region 写测站文件
        /// <summary> 写.bit格式测站中心文件
        /// 
        /// </summary>
        public static void WriteCenterPoint_bit(List<double[]> lp, string path)
        {
            // Opening with FileMode.Create and closing at once truncates an existing file or
            // creates an empty one, so the Append stream opened next starts writing at offset 0.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            // Encoding.Default sets the length prefix and bytes of the tag string. The int count
            // and the doubles are written as fixed-size little-endian values.
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // Layout: a length-prefixed tag, a 4-byte record count, then four doubles per entry in
            // index order 0 to 3. A reader gets the count before any record.
            W.Write("Point.XYZM.dddd");
            W.Write(lp.Count);

            foreach (var item in lp)
            {
                // Each array must hold at least four elements and extra ones are ignored. A
                // shorter array throws IndexOutOfRangeException after the earlier records are
                // already in the stream.
                W.Write(item[0]);
                W.Write(item[1]);
                W.Write(item[2]);
                W.Write(item[3]);
            }
            W.Close();
            fs.Close();
        }
        /// <summary> 写.txt格式测站中心文件
        /// 
        /// </summary>
        public static void WriteCenterPoint_txt(List<double[]> lp, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            foreach (var item in lp)
            {
                // N4 gives four decimals with culture group separators, and Replace strips the
                // commas. For example 1234567.8 becomes "1,234,567.8000" and then "1234567.8000",
                // so each field stays one space-separated token.
                string str = string.Format("{0:N4}", item[0]).Replace(",", "") + " " + string.Format("{0:N4}", item[1]).Replace(",", "") + " "
                    + string.Format("{0:N4}", item[2]).Replace(",", "") + " " + string.Format("{0:N4}", item[3]).Replace(",", "");
                // 104857600 is 100 × 1024 × 1024 characters. While buffered text plus the new line
                // stays below it, the line is only buffered. Otherwise the buffer is written and
                // flushed, emptied, and the line starts the next chunk. Example: 104857590
                // buffered plus a 20-char line gives 104857610, which is not below the limit, so
                // the old chunk goes to disk first.
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }
            }
            // Writes whatever the loop left in the buffer. An empty list gives a file with no
            // lines.
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }
        #endregion


        #region 写点文件
        /// <summary> 写.bit格式点文件
        /// 
        /// </summary>
        public static void WritePoint_bit(List<StaPointManager> lp, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // After the tag and count, each record holds the name as a length-prefixed string,
            // then x, y, z, Har, Var, SD and ID in that order. Each value uses the BinaryWriter
            // overload for its field type.
            W.Write("Point.NameXYZABSId.sddddddi");
            W.Write(lp.Count);

            foreach (var item in lp)
            {
                // A null name makes BinaryWriter.Write(string) throw ArgumentNullException, and
                // the records before it stay in the file.
                W.Write(item.name);
                W.Write(item.x);
                W.Write(item.y);
                W.Write(item.z);
                W.Write(item.Har);
                W.Write(item.Var);
                W.Write(item.SD);
                W.Write(item.ID);
            }
            W.Close();
            fs.Close();
        }
        /// <summary> 写.txt格式点文件
        /// 
        /// </summary>
        public static void WritePoint_txt(List<StaPointManager> lp, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            foreach (var item in lp)
            {
                // One line per point: name, then x y z with commas stripped, Har and Var through
                // N4 without the comma removal, SD with commas stripped, and ID via ToString. A
                // name that contains spaces adds extra tokens to its line.
                string str = item.name + " " + string.Format("{0:N4}", item.x).Replace(",", "") + " " + string.Format("{0:N4}", item.y).Replace(",", "") + " " + string.Format("{0:N4}", item.z).Replace(",", "") + " " + string.Format("{0:N4}", item.Har) + " "
               + string.Format("{0:N4}", item.Var) + " " + string.Format("{0:N4}", item.SD).Replace(",", "") + " " + item.ID.ToString();
                // Chunks the output at 100 × 1024 × 1024 characters, as the station text writer
                // does.
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }
        #endregion


        #region 写RGB点云文件

        /// <summary> 写.txt格式含色彩
        /// 
        /// </summary>
        public static void WriteRGB_txt(PointRGB[] lp, double[] PY, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            // PY must hold at least three elements. PY[0..2] are added to x, y, z before
            // formatting, so x = 1.5 with PY[0] = 1000 is written as 1001.5000.
            foreach (var item in lp)
            {
                // The colour components use N0, so they are written with no decimal places.
                string str = string.Format("{0:N4}", item.x + PY[0]).Replace(",", "") + " " + string.Format("{0:N4}", item.y + PY[1]).Replace(",", "") + " " + string.Format("{0:N4}", item.z + PY[2]).Replace(",", "") + " " +
                    string.Format("{0:N0}", item.r) + " " + string.Format("{0:N0}", item.g) + " " + string.Format("{0:N0}", item.b);
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }

        #endregion


        // < 矩阵形式存储点云(7图像) >
        #region 写点云3dr文件

        /// <summary> 写.3dr格式点云文件
        /// 
        /// </summary>
        public static void Write3DR_bit(List<Faro_point_Color> lp, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            // No tag and no count are written, only the records back to back, so the record count
            // has to come from the file length. The ASCII encoding would only affect string
            // fields, and none are written.
            BinaryWriter W = new BinaryWriter(fs, Encoding.ASCII);
            // Each record is X, Y, Z, Color in that order, and each value's byte width follows its
            // declared field type.
            foreach (var item in lp)
            {
                W.Write(item.X);
                W.Write(item.Y);
                W.Write(item.Z);
                W.Write(item.Color);
            }
            W.Close();
            fs.Close();
        }

        /// <summary> 写.txt格式点云文件
        /// 
        /// </summary>
        public static void WriteToTxt(float[] X, float[] Y, float[] Z, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            // The loop runs to X.Length, so Y and Z must be at least as long. Each line is x y z
            // with three decimals, e.g. 12.34567f is written as "12.346".
            for (int ii = 0; ii < X.Length; ii++)
            {
                string str = string.Format("{0:N3}", X[ii]).Replace(",", "") + " " + string.Format("{0:N3}", Y[ii]).Replace(",", "") + " " + string.Format("{0:N3}", Z[ii]).Replace(",", "");
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }
        /// <summary> 写.txt格式以图像形式存储点云文件
        /// 
        /// </summary>
        public static void WriteToTxt(float[,] X, float[,] Y, float[,] Z, int width, int height, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            // The first index runs over width and the second over height, so the arrays must be at
            // least [width, height]. With width 2 and height 3 the output order is [0,0], [0,1],
            // [0,2], [1,0], [1,1], [1,2].
            for (int ii = 0; ii < width; ii++)
            {
                for (int jj = 0; jj < height; jj++)
                {
                    string str = string.Format("{0:N3}", X[ii, jj]).Replace(",", "") + " " + string.Format("{0:N3}", Y[ii, jj]).Replace(",", "") + " " + string.Format("{0:N3}", Z[ii, jj]).Replace(",", "");
                    if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                    {
                        sb.AppendLine(str);
                    }
                    else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(str);
                    }
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }


        public static void WriteToTxt(string path, PointRGB[] P, int num = 0)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            // With the default num of 0, only the first P.Length / 6 points are written, using
            // integer division. 600 points give 100 lines and fewer than 6 give none. A nonzero
            // num is used as given and must not exceed P.Length.
            if (num == 0) num = P.Length / 6;
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            for (int ii = 0; ii < num; ii++)
            {
                // r, g and b are appended with their default ToString, with no format string.
                string str = string.Format("{0:N3}", P[ii].x).Replace(",", "") + " " + string.Format("{0:N3}", P[ii].y).Replace(",", "") + " " + string.Format("{0:N3}", P[ii].z).Replace(",", "") + " "
                    + P[ii].r + " " + P[ii].g + " " + P[ii].b;
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }

        /// <summary> 写.txt格式以图像形式存储点云文件 实际测试
        /// 
        /// </summary>
        public static void WriteToTxt(double[,] R, float[,] X, float[,] Y, float[,] Z, int width, int height, string path)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            fs.Close();
            fs = new FileStream(path, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            for (int ii = 0; ii < width; ii++)
            {
                for (int jj = 0; jj < height; jj++)
                {
                    // Each grid value is passed with R to CoorConverter.LargeAnlge_CulCoordByR,
                    // and only the returned point's X, Y and Z reach the line. The loop order is
                    // the same as the width/height overload.
                    Faro_point p = JALLEREN.Module.CoorConverter.LargeAnlge_CulCoordByR(R, X[ii, jj], Y[ii, jj], Z[ii, jj]);
                    string str = string.Format("{0:N3}", p.X) + " " + string.Format("{0:N3}", p.Y) + " " + string.Format("{0:N3}", p.Z);
                    if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                    {
                        sb.AppendLine(str);
                    }
                    else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(str);
                    }
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }

        #endregion


        #region 写Json格式文件
        public static void WriteToJson<T>(T YuanXing, out string str)
        {
            // Serialises with Json.NET default settings and returns the text through the out
            // parameter. Nothing is written to disk by this method.
            str = Newtonsoft.Json.JsonConvert.SerializeObject(YuanXing);
        }

        #endregion


        #region 写txt通用文件
        /// <summary> 写随时信息
        /// 
        /// </summary>
        public static void WriteLine(string str, string path, bool isCover = true)
        {
            // isCover true truncates or creates the file. With false, an existing file keeps its
            // content and the line is appended, and a missing file is created first.
            if (isCover)
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(path))
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            // A null str returns after the create or truncate step, so WriteLine(null, path) with
            // isCover true leaves an empty file.
            if (str == null) return;

            {// 写文件
                FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write);
                TextWriter tw = new StreamWriter(fs, Encoding.Default);
                StringBuilder sb = new StringBuilder();
                // A fresh builder fails this check only for a single string of 104857600
                // characters or more. In that case the empty buffer is written and the string is
                // still appended and written below.
                if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                {
                    sb.AppendLine(str);
                }
                else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                {
                    tw.Write(sb.ToString());
                    tw.Flush();
                    sb.Remove(0, sb.Length);
                    sb.AppendLine(str);
                }

                // Writes the text followed by the Environment.NewLine that AppendLine added.
                tw.Write(sb.ToString());
                tw.Flush();
                tw.Close();
                fs.Close();
            }
        }

        public static void WriteManyLine(List<string> strs, string path, bool isCover = true)
        {
            if (isCover)
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(path))
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            // A null list returns after the truncate or create step, the same as a null line in
            // WriteLine.
            if (strs == null) return;

            {// 写文件
                FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write);
                TextWriter tw = new StreamWriter(fs, Encoding.Default);
                StringBuilder sb = new StringBuilder();
                foreach (string str in strs)
                {
                    // Every element must be non-null, because str.Length is read before appending.
                    // Lines go out in list order, with the same 100 × 1024 × 1024-character
                    // chunking.
                    if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                    {
                        sb.AppendLine(str);
                    }
                    else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(str);
                    }
                }

                tw.Write(sb.ToString());
                tw.Flush();
                tw.Close();
                fs.Close();
            }
        }


        public static void WriteManyLine(List<List<string>> strss, string path, bool isCover = true)
        {
            if (isCover)
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(path))
            {
                FileStream fs0 = new FileStream(path, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            if (strss == null) return;

            {// 写文件
                FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write);
                TextWriter tw = new StreamWriter(fs, Encoding.Default);
                StringBuilder sb = new StringBuilder();
                // The lines of every inner list are written in list order, then element order,
                // with no separator between lists. Each inner list and each string must be
                // non-null.
                for (int ii = 0; ii < strss.Count; ii++)
                {
                    List<string> strs = strss[ii];

                    foreach (string str in strs)
                    {
                        if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                        {
                            sb.AppendLine(str);
                        }
                        else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                        {
                            tw.Write(sb.ToString());
                            tw.Flush();
                            sb.Remove(0, sb.Length);
                            sb.AppendLine(str);
                        }
                    }
                }
                tw.Write(sb.ToString());
                tw.Flush();
                tw.Close();
                fs.Close();
            }
        }
        #endregion


        #region 写.cqw文件
        /// <summary> 在单个cqw文件中写入(Xs,Ys,Xe),Mileage,Ds
        /// 
        /// </summary>
        public static void WriteCQW(string savepath, int num, float[] Xs, float[] Ys, float[] Xe, double[] Mileage, float[] Ds, bool isCover = true)
        {
            // With isCover false and an existing file, a new tag, count and record block is
            // appended after the old content. The file can then hold several blocks, each carrying
            // its own count.
            if (isCover)
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // The letters after the last dot match the writes per record: three floats, a double
            // for Mileage, then a float for Ds.
            W.Write("Cloud.XsYsXeMDs.fffdf");
            W.Write(num);
            // num is both the stored count and the loop bound, so every array must hold at least
            // num elements. Extra elements are ignored.
            for (int ii = 0; ii < num; ii++)
            {
                W.Write(Xs[ii]);
                W.Write(Ys[ii]);
                W.Write(Xe[ii]);
                W.Write(Mileage[ii]);
                W.Write(Ds[ii]);
            }
            W.Close();
            fs.Close();
        }
        #endregion


        #region 写内参文件
        /// <summary> 写标准图架内参
        /// 
        /// </summary>
        public static void WritePara(string savepath, string type, string Line, bool isCover = true)
        {
            if (isCover)
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // Writes two length-prefixed strings: a tag built from type, e.g. type "A" gives
            // "Para.A.json", then Line unchanged. A null Line throws in BinaryWriter.Write after
            // the tag is already in the stream.
            W.Write("Para." + type + ".json");
            W.Write(Line);
            W.Close();
            fs.Close();
        }
        #endregion


        #region 写点云文件
        /// <summary> 
        /// 写点云文件
        /// </summary>
        public static void WriteXYZC(string savepath, int rows, int cols, float[,] X, float[,] Y, float[,] Z, byte[,] C, bool isCover = true)
        {
            if (isCover)// 覆盖当前文件（存在：重头开始对内存操作）
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            W.Write("Cloud.XYZC.fffb");
            // rows * cols is stored as the count. For example 480 rows by 640 cols gives 307200
            // records of three floats and one byte, 13 bytes each.
            W.Write(rows * cols);
            // Writes in row-major order, all columns of row 0 and then row 1. The arrays are
            // indexed [row, col] and must cover rows × cols.
            for (int row_index = 0; row_index < rows; row_index++)
            {
                for (int col_index = 0; col_index < cols; col_index++)
                {
                    W.Write(X[row_index, col_index]);
                    W.Write(Y[row_index, col_index]);
                    W.Write(Z[row_index, col_index]);
                    W.Write(C[row_index, col_index]);
                }
            }
            W.Close();
            fs.Close();
        }

        /// <summary> 
        /// 写文本型点云
        /// </summary>
        public static void WriteXYZC_txt(string savepath, int rows, int cols, float[,] X, float[,] Y, float[,] Z, byte[,] C, bool isCover = true)
        {
            if (isCover)// 覆盖当前文件（存在：重头开始对内存操作）
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            // No tag or count line is written. Each cell becomes one text line "x y z c", with
            // three decimals and the colour byte as an integer from 0 to 255.
            for (int row_index = 0; row_index < rows; row_index++)
            {
                for (int col_index = 0; col_index < cols; col_index++)
                {
                    string str = string.Format("{0:N3}", X[row_index, col_index]) + " " + string.Format("{0:N3}", Y[row_index, col_index])
                        + " " + string.Format("{0:N3}", Z[row_index, col_index]) + " " + C[row_index, col_index].ToString();
                    if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                    {
                        sb.AppendLine(str);
                    }
                    else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(str);
                    }
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }


        /// <summary> 写点云的部分
        /// 
        /// </summary>
        /// <param name="cut">[ 左 右 上 下 ]</param>
        public static void WriteXYZC(string savepath, int[] cut, float[,] X, float[,] Y, float[,] Z, byte[,] C, bool isCover = true)
        {
            if (isCover)// 覆盖当前文件（存在：重头开始对内存操作）
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            // cut is [left, right, top, bottom] with right and bottom exclusive. cut = {10, 110,
            // 5, 55} gives rows 50 and cols 100, a count of 5000, and covers rows 5 to 54 and
            // columns 10 to 109. If right is below left or bottom is below top, the stored count
            // is negative while the loops write nothing.
            int rows = cut[3] - cut[2];
            int cols = cut[1] - cut[0];
            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            W.Write("Cloud.XYZC.fffb");
            W.Write(rows * cols);
            for (int row_index = cut[2]; row_index < cut[3]; row_index++)
            {
                for (int col_index = cut[0]; col_index < cut[1]; col_index++)
                {
                    W.Write(X[row_index, col_index]);
                    W.Write(Y[row_index, col_index]);
                    W.Write(Z[row_index, col_index]);
                    W.Write(C[row_index, col_index]);
                }
            }
            W.Close();
            fs.Close();

        }

        /// <summary> 
        /// 写点云的部分
        /// </summary>
        /// <param name="cut">[ 左 右 上 下 ]</param>
        public static void WriteXYZC_txt(string savepath, int[] cut, float[,] X, float[,] Y, float[,] Z, byte[,] C, bool isCover = true)
        {
            if (isCover)// 覆盖当前文件（存在：重头开始对内存操作）
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            TextWriter tw = new StreamWriter(fs, Encoding.Default);
            StringBuilder sb = new StringBuilder();
            // Uses the same window as the binary cut overload, written as text lines with no
            // header.
            for (int row_index = cut[2]; row_index < cut[3]; row_index++)
            {
                for (int col_index = cut[0]; col_index < cut[1]; col_index++)
                {
                    string str = string.Format("{0:N3}", X[row_index, col_index]) + " " + string.Format("{0:N3}", Y[row_index, col_index])
                        + " " + string.Format("{0:N3}", Z[row_index, col_index]) + " " + C[row_index, col_index].ToString();
                    if (sb.Length + str.Length < 104857600)//在机器内存中字符数组可支持的范围内能装下此行，先放置
                    {
                        sb.AppendLine(str);
                    }
                    else//装不下此行，且实际内存中字符数组也不能支持此行，将已写行写入硬盘并将StringBuilder中内容清理
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(str);
                    }
                }
            }
            tw.Write(sb.ToString());
            tw.Flush();
            tw.Close();
            fs.Close();
        }
        #endregion


        /// <summary> 将噪声点云的XYZCMXsYsDs写进点云文件中
        /// 
        /// </summary>
        public static void WriteHead_XYZCMXsYsDs(string savepath, int num, CloudAll cloud0, bool isCover = true)
        {

            if (isCover)// 覆盖当前文件（存在：重头开始对内存操作）
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }
            else if (!File.Exists(savepath))
            {
                FileStream fs0 = new FileStream(savepath, FileMode.Create, FileAccess.Write);
                fs0.Close();
            }

            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // Starts the three-step layout with the tag and an int count, which
            // WriteEnd_XYZCMXsYsDs later overwrites at offset 0. The count patch fits only when
            // this header sits at offset 0, which holds when isCover is true or the file was new.
            W.Write("Cloud.XYZCMXsYsDs.fffbdfff");// 单个点状态信息
            W.Write(num);// 矩阵个数
            // A non-null cloud0 adds its eight fields as the first record, in the same order the
            // append method uses. With null, only the tag and count are written.
            if (cloud0 != null)
            {
                W.Write(cloud0.X);
                W.Write(cloud0.Y);
                W.Write(cloud0.Z);
                W.Write(cloud0.Color);
                W.Write(cloud0.Mileage);
                W.Write(cloud0.Xs);
                W.Write(cloud0.Ys);
                W.Write(cloud0.Ds);
            }

            W.Close();
            fs.Close();
        }


        /// <summary> 将噪声点云的XYZCMXsYsDs写进点云文件中
        /// 
        /// </summary>
        public static void WriteA_XYZCMXsYsDs(string savepath, List<CloudAll> cloudAll)
        {
            // FileMode.Append creates a missing file rather than failing, so the head call must
            // run first to put the tag and count at offset 0 before any records.
            FileStream fs = new FileStream(savepath, FileMode.Append, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);
            // Fields go out in the head-record order: X, Y, Z, Color, Mileage, Xs, Ys, Ds. Nothing
            // marks the end of a batch, so repeated calls simply extend the run of records.
            foreach (CloudAll item in cloudAll)
            {
                W.Write(item.X);
                W.Write(item.Y);
                W.Write(item.Z);
                W.Write(item.Color);
                W.Write(item.Mileage);
                W.Write(item.Xs);
                W.Write(item.Ys);
                W.Write(item.Ds);
            }


            W.Close();
            fs.Close();
        }

        public static void WriteEnd_XYZCMXsYsDs(string savepath, int num)
        {
            // FileMode.Open requires the file to exist and keeps its content, unlike Create, so
            // only the bytes overwritten below change.
            FileStream fs = new FileStream(savepath, FileMode.Open, FileAccess.Write);
            BinaryWriter W = new BinaryWriter(fs, Encoding.Default);

            // The same tag text is rewritten, so its length prefix and bytes match the head call,
            // and the 4-byte count lands exactly on the old count. The records after it stay
            // intact. num is stored as given and is not checked against the records present.
            W.Seek(0, SeekOrigin.Begin);
            W.Write("Cloud.XYZCMXsYsDs.fffbdfff");// 单个点状态信息
            W.Write(num);// 矩阵个数

            W.Close();
            fs.Close();
        }

    }
}
