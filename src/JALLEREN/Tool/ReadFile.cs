/*
 * Loads alignment, header and point-cloud data from text, XML and binary files, measures file and
 * folder sizes, and finds clusters in a gridded distance field. The XML readers split the text on
 * element tags and scan the resulting tokens for keys, taking each value from the next non-empty
 * token. Most binary readers start with a length-prefixed header string that selects the record
 * layout. ReadCloud_Auto shifts coordinates by the caller's PY offset, may rebase that offset on
 * the first point, keeps every filter-th point and spills points beyond 50,000,000 into a second
 * array. GetKong2_new and getHW share the static grid ListID, the table LD and the scale fields;
 * GetKong2_new reads these but never sets them, so they must be filled before it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TOUModel;
using Math_House;

namespace JALLEREN.Tool
{
    /// <summary>
    /// All members are static, so ListID, LD and the grid scale fields are shared by every caller
    /// in the process, and GetKong2_new works on whatever grid was stored last.
    /// </summary>
    public class ReadFile
    {
        /// <summary>
        /// Grid indexed [column, row]; each non-null cell lists indices into LD. GetKong2_new
        /// averages LD[j][2] over each cell and later collects the points of the cells around each
        /// cluster it keeps.
        /// </summary>
        public static List<int>[,] ListID;
        /// <summary>
        /// Records read by index from ListID. Element 0 and element 1 become Xs and Ys. Element 2
        /// is both the value averaged per cell and the ds copied into each Tunnel_point.
        /// </summary>
        public static List<double[]> LD;
        /// <summary>
        /// 读.
        /// tou或.txt文件，若存在头信息则分离头信息
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="File_Text">自由格式文本</param>
        /// <param name="Head_Text">首部信息文本</param>
        public static void ReadTouFile(string path, out string File_Text,out string Head_Text)
        {
            // Both outputs start as null, so a text shorter than 8 characters returns with
            // File_Text and Head_Text both null rather than empty.
            Head_Text = null;
            File_Text = null;
            string text = ReadFile_Default(path);
            if(text.Length < 8) return;

            string s_head = text.Substring(0,8);
            // A header is recognised only when the first 8 characters open with '[' and close with
            // ']'. For '[' + six characters + ']' followed by a body, Head_Text gets those 8
            // characters and File_Text the rest. Any other text goes wholly to File_Text and
            // Head_Text stays null.
            if (s_head[0] == '[' && s_head[7] == ']')
            {
                Head_Text = s_head;
                File_Text = text.Substring(8);
            }
            else
            {
                File_Text = text;
            }
        }
        /// <summary>
        /// 读出.axml中的线元
        /// </summary>
        /// <param name="path"></param>
        /// <param name="l"></param>
        public static void ReadAXMLFile(string path,out List<Module.Plane_CE> l)
        {
            // These separators cut attributes and element text into tokens. key="12.5" becomes
            // key, an empty token, 12.5. <End>300.1 400.2 becomes End, 300.1, 400.2. So a key's
            // value sits in the next token or, after an empty one, in the token after that.
            char[] c = { ' ', '=', '"', '>', '<'};
            string[] s;
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                // Splitting on <CoordGeom> and on the closing tags of Line, Spiral and Curve
                // leaves one chunk per geometry element, plus the text before the first
                // <CoordGeom>.
                s = sr.ReadToEnd().Split(new string[] {"<CoordGeom>", "</Line>", "</Spiral>","</Curve>" }, StringSplitOptions.RemoveEmptyEntries);
            }
            l = new List<Module.Plane_CE>();

            try
            {
                // Each chunk adds one Plane_CE, including chunks with no recognised key, whose
                // fields keep their defaults.
                foreach (string ss in s)
                {
                    string[] sss = ss.Split(c);
                    Module.Plane_CE ce = new Module.Plane_CE();
                    // The loop stops two tokens short of the end so that i + 1 and i + 2 are in
                    // range for every key.
                    for (int i = 0; i < sss.Length - 2; i++)
                    {
                        string value1 = "";

                        string value2 = "";
                        // value2 is always two tokens ahead. value1 is the next token, or the one
                        // after it when the next is empty. Trace: staStart, "", 12.5 gives value1
                        // = 12.5. End, 300.1, 400.2 gives value1 = 300.1 and value2 = 400.2.
                        value2 = sss[i + 2];
                        if (sss[i + 1] == "")
                        {
                            value1 = sss[i + 2];
                        }
                        else value1 = sss[i + 1];


                        // Only exact, case-sensitive key tokens set fields; a key repeated in the
                        // same chunk overwrites the earlier value. Numbers are parsed with the
                        // current thread culture.
                        switch (sss[i])
                        {
                            case "staStart":
                                ce.Mileage = Convert.ToDouble(value1);
                                break;
                            case "dir"://直线方向（LandXML 的 Line 写作 dir）
                            case "dirStart"://圆曲线线路方向
                                ce.dirStart = Convert.ToDouble(value1);
                                break;
                            case "dirEnd"://圆曲线线路方向
                                ce.dirEnd = Convert.ToDouble(value1);
                                break;
                            case "Start"://直线起点
                                ce.start_x = Convert.ToDouble(value1);
                                ce.start_y = Convert.ToDouble(value2);
                                break;
                            case "End":
                                ce.end_x = Convert.ToDouble(value1);
                                ce.end_y = Convert.ToDouble(value2);
                                break;
                            case "radiusStart":
                                // The text "INF" becomes positive infinity; any other text is
                                // parsed as a number.
                                if (value1 == "INF")ce.radiusStart = double.PositiveInfinity;
                                    else ce.radiusStart = Convert.ToDouble(value1);
                                break;
                            case "radiusEnd":
                                if (value1 == "INF") ce.radiusEnd = double.PositiveInfinity;
                                else ce.radiusEnd = Convert.ToDouble(value1);
                                break;
                            case "length":
                                ce.length = Convert.ToDouble(value1);
                                break;
                            case "Center":
                                ce.circle_x = Convert.ToDouble(value1);
                                ce.circle_y = Convert.ToDouble(value2);
                                break;
                            case "radius":
                                // In the attribute form value1 and value2 are the same token. For
                                // example, radius, "", 500 sets both radiusStart and radiusEnd to
                                // 500.
                                ce.radiusStart = Convert.ToDouble(value1);
                                ce.radiusEnd = Convert.ToDouble(value2);
                                break;
                        }
                    }
                    l.Add(ce);
                }
            }
            catch
            {
                // One parse or index failure in any chunk discards every element already read, so
                // the caller gets either the full list or an empty one.
                l.Clear();
            }
        }
        public static void ReadAXML2File(string path, out List<Vertical_ce> l)
        {
            string[] s;
            char[] c = { ' ', '=', '"', '>', '<' };
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                string text = sr.ReadToEnd();
                // Math.Max turns IndexOf's -1 into 0, so a file without <ProfAlign is split whole.
                // Splitting on <ProfAlign, </CircCurve> and </PVI> leaves one chunk per vertical
                // point, each ending with its element text.
                s = text.Substring(Math.Max(0, text.IndexOf("<ProfAlign"))).Split(new string[] { "<ProfAlign", @"</CircCurve>", "</PVI>" }, StringSplitOptions.RemoveEmptyEntries);

            }
            l = new List<Vertical_ce>();

            try
            {
                foreach (string ss in s)
                {
                    string[] sss = ss.Split(c);
                    Vertical_ce ce = new Vertical_ce();
                    for (int i = 0; i < sss.Length; i++)
                    {
                        string value1 = "";
                        string value2 = "";
                        // Here the lookahead is done inside each case, so a key among the last two
                        // tokens of a chunk throws IndexOutOfRange. That exception reaches the
                        // outer catch and empties the list.
                        switch (sss[i])
                        {
                            // Trace: <PVI>120 45.3 gives tokens PVI, 120, 45.3, so Mileage = 120
                            // and h = 45.3. When the next token is empty, value2 moves three ahead
                            // if that token exists.
                            case "PVI":
                                value2 = sss[i + 2];
                                if (sss[i + 1] == "")
                                {
                                    value1 = sss[i + 2];
                                    if (i < sss.Length - 3) value2 = sss[i + 3];
                                }
                                else value1 = sss[i + 1];
                                ce.Mileage = Convert.ToDouble(value1);
                                ce.h = Convert.ToDouble(value2);
                                // Slope 999 marks that this chunk's PVI has been read. From then
                                // on the default branch stops taking bare numbers.
                                ce.Slope = 999;
                                break;
                            case "radius":
                                value2 = sss[i + 2];
                                if (sss[i + 1] == "")
                                {
                                    value1 = sss[i + 2];
                                    if (i < sss.Length - 3) value2 = sss[i + 3];
                                }
                                else value1 = sss[i + 1];
                                ce.R = Convert.ToDouble(value1);
                                break;
                            case "length":
                                value2 = sss[i + 2];
                                if (sss[i + 1] == "")
                                {
                                    value1 = sss[i + 2];
                                    if (i < sss.Length - 3) value2 = sss[i + 3];
                                }
                                else value1 = sss[i + 1];

                                // The length is split evenly into T1 and T2, so a length of 200
                                // gives T1 = T2 = 100.
                                ce.Line_Length = Convert.ToDouble(value1);
                                ce.T1 = Convert.ToDouble(value1)/2;
                                ce.T2 = ce.T1;
                                break;
                            default:
                                // Before a PVI is read, bare numeric tokens fill Mileage first and
                                // then h. Numbers equal to the R or Line_Length already parsed are
                                // skipped; this works because a key token comes before its value.
                                // Trace: <CircCurve length="200" radius="8000">150 32.5 sets
                                // Line_Length 200 and R 8000, skips the tokens 200 and 8000, then
                                // takes 150 as Mileage and 32.5 as h.
                                if (ce.Slope != 999)
                                {
                                    try
                                    {
                                        // Non-numeric tokens, including empty ones, throw here and
                                        // are ignored by the empty catch.
                                        double next = Convert.ToDouble(sss[i]);
                                        if (next == ce.R) break;
                                        if (next == ce.Line_Length) break;
                                        if (ce.Mileage == 0 && ce.Mileage != next) ce.Mileage = (next);
                                        else if (ce.h == 0 && ce.h != next) ce.h = next;
                                    }
                                    catch
                                    {

                                    }
                                }
                                break;
                        }
                    }
                    // A chunk with a length but no radius is dropped. Chunks without a length are
                    // always kept, even if no field was set.
                    if(ce.T1 != 0 && ce.R == 0)
                    {
                        continue;
                    }
                   
                    l.Add(ce);
                }
            }
            catch
            {
                l.Clear();
            }
        }
       /// <summary>
       /// 不知道编码格式，默认编码
       /// </summary>
        public static string ReadFile_Default(string path)
        {
            // Reads the whole file in one call with the platform default encoding; a missing file
            // or an IO error propagates to the caller.
            return File.ReadAllText(path, Encoding.Default);
        }
        /// <summary>
        /// 读出文件类型
        /// </summary>
        /// <param name="readpath"></param>
        public static void ReadType(string readpath,out string dataType, out string dataMean, out string dataFormat)
        {
            // The outputs are preset to "", so a header with fewer than three parts leaves "" in
            // each part not reached.
            dataType = "";
            dataMean = "";
            dataFormat = "";
            // The file is opened outside the try, so a missing file throws to the caller. Read
            // errors are swallowed and the streams are still closed.
            FileStream file = new FileStream(readpath, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(file, Encoding.Default);
            try
            {
                // ReadString reads a length-prefixed string, and its dot-separated parts fill the
                // outputs in order. "Cloud.XYZC" gives dataType "Cloud" and dataMean "XYZC"; the
                // index error on the third part is swallowed, leaving dataFormat "".
                string header = reader.ReadString();
                string[] headers = header.Split('.');
                dataType = headers[0];
                dataMean = headers[1];
                dataFormat = headers[2];
            }
            catch
            {
            }

            reader.Close();
            file.Close();

        }
        /// <summary>
        /// 读出文件类型(参数文件)
        /// </summary>
        /// <param name="readpath"></param>
        public static void ReadPara(string readpath, out string Pata_type,out string Str)
        {
            // These defaults stay unless the header has the form Para.<type>.json. In that case
            // Pata_type becomes the middle part and Str the second stored string.
            Pata_type = "UnknowedFormat";
            Str = "";
            FileStream file = new FileStream(readpath, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(file, Encoding.Default);
            try
            {
                string header = reader.ReadString();           
                // Both strings are read before the header is checked, so a file holding only one
                // string throws and keeps the defaults.
                string str = reader.ReadString();
                string[] headers = header.Split('.');
                if (headers[0] == "Para")
                {
                    if(headers[2] == "json")
                    {
                        Pata_type = headers[1];
                        Str = str;
                       
                    }
                }
            }
            catch
            {
            }

            reader.Close();
            file.Close();
        }
        /// <summary>
        /// 读出CQW文件数据
        /// </summary>
        public static void ReadCQW(string readpath,out int num,out float[]Xs,out float[]Ys,out float[]Xe,out double[]Mileage,out float[]Ds)
        {
            using FileStream file = new FileStream(readpath, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(file, Encoding.Default);
            // The header is read only to step past it; its content is not checked. It and the
            // count are read outside the try, so failures there propagate.
            string header = reader.ReadString();       
            num = reader.ReadInt32();
            Xs = new float[num];
            Ys = new float[num];
            Xe = new float[num];
            Mileage = new double[num];
            Ds = new float[num];
            // Each record is three floats, a double and a float (24 bytes). If the file ends
            // early, the catch stops reading; the arrays stay num long and the unread entries stay
            // 0.
            try
            {
                for (int i = 0; i < num; i++)
                {
                    Xs[i] = reader.ReadSingle();
                    Ys[i] = reader.ReadSingle();
                    Xe[i] = reader.ReadSingle();
                    Mileage[i] = reader.ReadDouble();
                    Ds[i] = reader.ReadSingle();
                }
            }
            catch
            {

            }
            reader.Close();
            file.Close();
        }
        /// <summary>
        /// 读出.bit点云，只有xyz
        /// </summary>
        /// <param name="path"></param>
        /// <param name="l"></param>
        public static void ReadCloud_bit(string path, out Cloud.Point[] l)
        {
            try
            {
                using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);//设置文件类型                                         

                BinaryReader br = new BinaryReader(fs);//设置读取文件中的数据类型
                // The header string selects the record layout below.
                string str_header = br.ReadString();//读进第一个标识头文件说明   
                int pointCount = br.ReadInt32();
                // The array is sized from the stored count. When the data runs out, the inner
                // catch ends the loop and the unfilled tail keeps default points.
                l = new Cloud.Point[pointCount];
                int index = 0;

                while (true)
                {
                    try
                    {
                        if (index == pointCount)
                        {
                            break;
                        }
                        Cloud.Point p;
                        // This record is 45 bytes: three doubles x, y, z, a byte c, a double, two
                        // skipped floats and a float. Only x, y, z and c are kept; the other
                        // values are read to advance the stream.
                        if (str_header == "Cloud.XYZCMXsYsDs.fffbdfff")
                        {
                            p.x = br.ReadDouble();
                            p.y = br.ReadDouble();
                            p.z = br.ReadDouble();
                            p.c = br.ReadByte();
                            double mi = br.ReadDouble();
                            br.ReadSingle();
                            br.ReadSingle();
                            float ds = br.ReadSingle();
                            // When the first record's extra double and last float are both 0, it
                            // is dropped without advancing index, so the next record is tested the
                            // same way.
                            if (index == 0 && mi == 0 && ds == 0) continue;//头部的空记录
                        }
                        else if(str_header == "Cloud.XYZC.fffb")
                        {
                            p.x = br.ReadSingle();
                            p.y = br.ReadSingle();
                            p.z = br.ReadSingle();
                            p.c = br.ReadByte();
                        }
                        else
                        {
                            // Any other header is read with the same 13-byte float layout as
                            // "Cloud.XYZC.fffb".
                            p.x = br.ReadSingle();
                            p.y = br.ReadSingle();
                            p.z = br.ReadSingle();
                            p.c = br.ReadByte();
                        }

                        l[index] = p;
                       index++;

                    }
                    catch
                    {
                        break;
                    }
                }
                br.Close();
                fs.Close();
            }
            catch
            {
                // A failure outside the loop, such as opening the file or reading the header or
                // count, yields a one-element array.
                l = new Cloud.Point[1];
            }
        }

        /// <summary>
        /// 读出点云，包含.xyb
        /// </summary>
        /// <param name="path"></param>
        /// <param name="l"></param>
        public static void ReadCloud_Auto(string path,int filter,ref double[] PY, out Cloud.PointRGB[] l, out Cloud.PointRGB[] l2)
        {
            // Both outputs start as one-element arrays; the caller gets them back in paths that
            // don't replace them. For example, l2 stays this way when fewer than MaxSize points
            // are kept.
            l = new Cloud.PointRGB[1];
            l2 = new Cloud.PointRGB[1];
            // The branch is chosen by Contains on the whole path, so ".xyb" or ".tsd" anywhere in
            // the path, not only as the extension, picks that format.
            if (path.Contains(".xyb"))
            {
                char[] c = new char[] { ' ',';' };
                int index_nowpoint = 0;
                IEnumerable<string> headLines = File.ReadLines(path, Encoding.UTF8).Take(4);
                foreach (string data in headLines)
                {
                    string[] item = data.Split(c);
                    // The first four text lines form the header. data.Length counts characters
                    // without the line break, which is why the seek below adds 8 on top of the
                    // summed lengths.
                    index_nowpoint += data.Length;
                    if (item[0] == "ScanPosition")
                    {
                        double fx = Convert.ToDouble(item[1]);
                        double fy = Convert.ToDouble(item[2]);
                        double fz = Convert.ToDouble(item[3]);
                    }
                }

                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                int MaxSize = 50000000;
                    fs.Seek(index_nowpoint + 8, SeekOrigin.Begin);
                    // 50,000,000 entries are allocated up front, whatever the file size.
                    l = new Cloud.PointRGB[MaxSize];
                    int readCount = 0;
                    int index = 0;

                    while (true)
                    {
                        try
                        {
                            Cloud.PointRGB p;
                            // Each record is three doubles shifted by PY, a gray byte copied to r,
                            // g and b, and one skipped byte (26 bytes).
                            p.x = br.ReadDouble() - PY[0];
                            p.y = br.ReadDouble() - PY[1];
                            p.z = br.ReadDouble() - PY[2];
                            if (readCount == 0)
                            {
                                // If the first record lies more than 10000 from PY on any axis, PY
                                // becomes its raw coordinates and the record becomes the origin.
                                // PY is passed by ref, so the caller gets the new offset. Trace:
                                // PY (0, 0, 0) and a first point (512000, 3301000, 48) set PY to
                                // that point; a later (512010.5, 3301002, 49) becomes (10.5, 2,
                                // 1).
                                if (Math.Abs(p.x) > 10000 || Math.Abs(p.y) > 10000 || Math.Abs(p.z) > 10000)
                                {
                                    PY[0] = p.x + PY[0];
                                    PY[1] = p.y + PY[1];
                                    PY[2] = p.z + PY[2];
                                    p.x = 0;
                                    p.y = 0;
                                    p.z = 0;
                                }
                            }
                            p.g = br.ReadByte();
                            p.b = p.g;
                            p.r = p.g;
                            br.ReadByte();
                            readCount++;
                            // Every filter-th record is kept: filter 3 keeps records 3, 6, 9 and
                            // so on, and filter 1 keeps all. A filter of 0 makes the modulo throw,
                            // which the catch treats as the end of the data.
                            if (readCount % filter == 0)
                            {
                                // The first MaxSize kept points go to l. l2 is created when index
                                // reaches MaxSize and takes the next ones, and reading ends near
                                // twice MaxSize.
                                if (index < MaxSize)
                                {
                                    l[index] = p;
                                    index++;
                                }
                                else if (index == MaxSize)
                                {
                                    l2 = new Cloud.PointRGB[MaxSize];
                                    l2[0] = p;
                                    index++;
                                }
                                else
                                {
                                    if (index > MaxSize * 2) break;
                                    l2[index - MaxSize] = p;
                                    index++;
                                }
                            }

                        }
                        catch
                        {
                            // End of stream and any other read error both simply end the loop.
                            break;
                        }
                    }

                    // Below MaxSize, l shrinks to index and l2 stays one element long. Otherwise l
                    // stays full and l2 is cut to the overflow count.
                    if (index < MaxSize) l = l.Take(index).ToArray();
                    else l2 = l2.Take(index - MaxSize).ToArray();
                br.Close();
                fs.Close();
            }
            else if (path.Contains(".tsd"))
            {
                // Integer division twice gives the size in whole MiB, which picks the record
                // layout below. No header is read, and this branch applies neither filter nor PY.
                long filesize = GetFileSize(path) / 1024 / 1024;
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);//设置文件类型                                         
                BinaryReader br = new BinaryReader(fs);
                int MaxSize = 50000000;
                l = new Cloud.PointRGB[MaxSize];
                // Unlike the .xyb branch, l2 is allocated at full size up front.
                l2 = new Cloud.PointRGB[MaxSize];
                int index = 0;
                while (true)
                {
                    try
                    {
                        Cloud.PointRGB p;
                        p.x = br.ReadDouble();
                        p.y = br.ReadDouble();
                        p.z = br.ReadDouble();
                        // The gray value is stored as Int32. In an unchecked context the cast
                        // keeps only its low 8 bits, so 300 becomes 44.
                        p.g = (byte)br.ReadInt32();
                        p.b = p.g;
                        p.r = p.g;
                        // The base record is three doubles and an Int32 (28 bytes), with trailing
                        // fields depending on file size. Over 1000 MiB: three doubles and a byte.
                        // Over 800: two doubles and a byte. Over 560: one byte. Otherwise:
                        // nothing.
                        if(filesize >560)
                        {
                            if (filesize > 1000)
                            {
                                br.ReadDouble();
                                br.ReadDouble();
                                br.ReadDouble();
                                br.ReadByte();
                            }
                            else if (filesize > 800)
                            {
                                br.ReadDouble();
                                br.ReadDouble();
                                br.ReadByte();
                            }
                            else
                                br.ReadByte();
                        }
                        if (index < MaxSize)
                        {
                            l[index] = p;
                            index++;
                        }
                        else
                        {
                            if (index > MaxSize * 2) break;
                            l2[index - MaxSize] = p;
                            index++;
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                if (index < MaxSize) l = l.Take(index).ToArray();
                else l2 = l2.Take(index - MaxSize).ToArray();
                br.Close();
                fs.Close();
            }
            else
            {
                try
                {
                    using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);//设置文件类型                                         
                    BinaryReader br = new BinaryReader(fs);//设置读取文件中的数据类型
                    string str_header = "";
                    try
                    {
                        // If the file does not start with a valid length-prefixed string, this may
                        // throw. The header then stays "" and the raw-record branch below is used.
                        str_header = br.ReadString();//读进第一个标识头文件说明
                    }
                    catch
                    {

                    }

                    int MaxSize = 50000000;
                    // A header containing Cloud, Para or Point means a point count follows it.
                    if (str_header!=null&&( str_header.Contains("Cloud") || str_header.Contains("Para") || str_header.Contains("Point")))
                    {
                        int pointCount = br.ReadInt32();

                        int g1_max = pointCount;
                        int g2_max = 1;
                        // Trace with pointCount 120,000,000. Filter 2: g1_max 60,000,001 is capped
                        // to 50,000,000, and g2_max 70,000,000 is capped to 50,000,000. Filter 4:
                        // g1_max 30,000,001 and g2_max 1. Filter 1 with 30,000,000 points: g1_max
                        // 30,000,000 and g2_max 1.
                        if (filter > 1)
                        {
                            g1_max = pointCount / filter + 1;
                            if (g1_max > MaxSize)
                            {
                                g1_max = MaxSize;
                                g2_max = pointCount - g1_max;
                            }
                        }
                        else if (pointCount > MaxSize)
                        {
                            g1_max = MaxSize;
                            g2_max = pointCount - g1_max;
                        }
                        if (g2_max > MaxSize) g2_max = MaxSize;
                        l = new Cloud.PointRGB[g1_max];
                        l2 = new Cloud.PointRGB[g2_max];
                        int num = 0;
                        int index = 0;

                        List<TOUModel.ColorPicker> colorMap = PublicResource.LCP;
                        while (true)
                        {
                            try
                            {
                                // num counts the records consumed, apart from a dropped blank
                                // first record, and stops at the stored count.
                                if (num == pointCount)
                                {
                                    break;
                                }
                                Cloud.PointRGB p = new Cloud.PointRGB();
                                if(str_header == "Cloud.XYZCMXsYsDs.fffbdfff")
                                {
                                    p.x = br.ReadDouble() - PY[0];
                                    p.y = br.ReadDouble() - PY[1];
                                    p.z = br.ReadDouble() - PY[2];
                                    if (num == 0)
                                    {
                                        if (Math.Abs(p.x) > 10000 || Math.Abs(p.y) > 10000 || Math.Abs(p.z) > 10000)
                                        {
                                            PY[0] = p.x + PY[0];
                                            PY[1] = p.y + PY[1];
                                            PY[2] = p.z + PY[2];
                                            p.x = 0;
                                            p.y = 0;
                                            p.z = 0;
                                        }
                                    }
                                    // The layout matches the 45-byte record in ReadCloud_bit, but
                                    // here the float Ds selects the colour.
                                    byte c = br.ReadByte();
                                    double Mi = br.ReadDouble();
                                    br.ReadSingle();
                                    br.ReadSingle();
                                    float Ds = br.ReadSingle();
                                    // The first entry whose right_limit exceeds Ds gives the
                                    // colour. With limits 0.5, 1.0 and 2.0, a Ds of 0.8 takes the
                                    // second entry. A Ds at or above every limit leaves r, g and b
                                    // at 0, because p started as a new struct.
                                    for (int i = 0; i < colorMap.Count; i++)
                                    {
                                        if(Ds< colorMap[i].right_limit)
                                        {
                                            p.r = (colorMap[i].R);
                                            p.g = (colorMap[i].G);
                                            p.b = (colorMap[i].B);
                                            break;
                                        }
                                    }
                                    // A blank first record is dropped and num stays 0, so the next
                                    // record again gets the first-point rebase and blank test.
                                    if(num ==0 && Ds == 0 && Mi == 0)
                                    {
                                        p.r = 0;
                                        p.g = 0;
                                        p.b = 0;
                                        continue;
                                    }
                                }else if (str_header == "Cloud.XYZC.fffb")
                                {
                                    p.x = br.ReadSingle() - PY[0];
                                    p.y = br.ReadSingle() - PY[1];
                                    p.z = br.ReadSingle() - PY[2];
                                    if (num == 0)
                                    {
                                        if (Math.Abs(p.x) > 10000 || Math.Abs(p.y) > 10000 || Math.Abs(p.z) > 10000)
                                        {
                                            PY[0] = p.x + PY[0];
                                            PY[1] = p.y + PY[1];
                                            PY[2] = p.z + PY[2];
                                            p.x = 0;
                                            p.y = 0;
                                            p.z = 0;
                                        }
                                    }
                                    byte c = br.ReadByte();
                                    p.r = c;
                                    p.g = c;
                                    p.b = c;
                                }
                                else if(str_header == "Point.XYZM.dddd")
                                {
                                    // This 32-byte record gets no PY shift; its fourth double is
                                    // skipped. r is 255 while g and b stay 0.
                                    p.x = br.ReadDouble();
                                    p.y = br.ReadDouble();
                                    p.z = br.ReadDouble();
                                    br.ReadDouble();
                                    p.r = 255;
                                }
                                else
                                {


                                    // Other headers containing Cloud, Para or Point are read as
                                    // three doubles and a gray byte, without PY.
                                    p.x = br.ReadDouble();
                                    p.y = br.ReadDouble();
                                    p.z = br.ReadDouble();
                                    p.g = br.ReadByte();
                                    p.b = p.g;
                                    p.r = p.g;
                           
                                }

                                num++;
                                // With filter above 1 and no cap, l has pointCount / filter + 1
                                // slots and at most pointCount / filter are used.
                                if (num % filter == 0)
                                {
                                    if (index < MaxSize)
                                    {
                                        l[index] = p;
                                        index++;
                                    }
                                    else
                                    {
                                        if (index > MaxSize * 2) break;
                                        l2[index - MaxSize] = p;
                                        index++;
                                    }
                                }

                            }
                            catch (Exception )
                            {
                                break;
                            }
                        }
                        // Only l is trimmed here; l2 keeps its g2_max length.
                        if (index < l.Length) l = l.Take(index).ToArray();
                    }
                    else
                    {
                        // With no recognised header, reading restarts at byte 0 with 28-byte
                        // records: three doubles and an Int32 gray value. This is the small-file
                        // .tsd layout, but here PY and filter are applied.
                        fs.Seek(0, SeekOrigin.Begin);
                        l = new Cloud.PointRGB[MaxSize];
                        int readCount = 0;
                        int index = 0;
                        while (true)
                        {
                            try
                            {
                                Cloud.PointRGB p;
                                p.x = br.ReadDouble() - PY[0];
                                p.y = br.ReadDouble() - PY[1];
                                p.z = br.ReadDouble() - PY[2];
                                if (readCount == 0)
                                {
                                    if (Math.Abs(p.x) > 10000 || Math.Abs(p.y) > 10000 || Math.Abs(p.z) > 10000)
                                    {
                                        PY[0] = p.x + PY[0];
                                        PY[1] = p.y + PY[1];
                                        PY[2] = p.z + PY[2];
                                        p.x = 0;
                                        p.y = 0;
                                        p.z = 0;
                                    }
                                }
                                p.g = (byte)br.ReadInt32();
                                p.b = p.g;
                                p.r = p.g;

                                readCount++;
                                if (readCount % filter == 0)
                                {
                                    if (index < MaxSize)
                                    {
                                        l[index] = p;
                                        index++;
                                    }
                                    else if (index == MaxSize)
                                    {
                                        l2 = new Cloud.PointRGB[MaxSize];
                                        l2[0] = p;
                                        index++;
                                    }
                                    else
                                    {
                                        if (index > MaxSize * 2) break;
                                        l2[index - MaxSize] = p;
                                        index++;
                                    }
                                }
                            }
                            catch
                            {
                                break;
                            }
                        }

                        if (index < MaxSize) l = l.Take(index).ToArray();
                        else l2 = l2.Take(index - MaxSize).ToArray();
                    }
                    br.Close();
                    fs.Close();
                }
                catch (Exception )
                {
                    // A failure outside the read loops leaves l one element long and l2 as last
                    // assigned.
                    l = new Cloud.PointRGB[1];
                }
            }
        }
        /// <summary>
        /// 获得.star文件大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetFaroFileSize(string path)
        {
            if(!File.Exists(path))
            {
                return 0;
            }
            FileInfo fi = new System.IO.FileInfo(path);
            long filesize = fi.Length;
            // For a zero-length file, the size becomes the total of the subfolders of the sibling
            // "Scans" folder. Files lying directly in Scans are not counted, and with no
            // subfolders the result is 0.
            if(filesize == 0)
            {
                string path2 = System.IO.Path.GetDirectoryName(path) + @"//Scans";
                DirectoryInfo di = new DirectoryInfo( path2);
                DirectoryInfo[] dir = di.Exists ? di.GetDirectories() : new DirectoryInfo[0];
                if (dir.Length != 0)
                {
                    for (int j = 0; j < dir.Length; j++)
                    {
                        filesize += GetDirectorySize(dir[j].FullName);//获取文件大小
                    }
                    return filesize;
                }
            }
            return fi.Length;
        }
        /// <summary>
        /// 负责返回文件字节大小
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static long GetDirectorySize(string dirPath)
        {
            long len = 0;
            // A path that is not a folder is measured as a file; FileInfo.Length throws
            // FileNotFoundException if nothing exists there.
            if (!Directory.Exists(dirPath))
            {
                len = GetFileSize(dirPath);
            }
            else
            {
                //定义一个DirectoryInfo对象
                DirectoryInfo di = new DirectoryInfo(dirPath);
                //通过GetFiles方法，获取di目录中的所有文件的大小
                foreach (FileInfo fi in di.GetFiles())
                {
                    // Sizes of the files directly in this folder are added first; the loop below
                    // recurses into each subfolder.
                    len += fi.Length;
                }
                //获取di中所有的文件夹，并存到一个新的对象数组中，以进行递归
                DirectoryInfo[] dis = di.GetDirectories();
                if (dis.Length != 0)
                {
                    for(int j = 0;j< dis.Length;j++)
                    {
                        len += GetDirectorySize(dis[j].FullName);
                    }
                }
            }
            return len;
        }
        /// <summary>
        /// 获得文件字节大小
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static long GetFileSize(string filePath)
        {
            //定义一个FileInfo对象，是指与filePath所指向的文件相关联，以获取其大小
            return new FileInfo(filePath).Length;
        }
        /// <summary>
        /// expand scales coordinates to grid units in getHW and scales row-to-row differences in
        /// GetKong2_new. hmin and wmin are subtracted as the grid origin, and h_wide is the number
        /// of rows read in every column.
        /// </summary>
        public static int h_wide = 0, wmin = 0,hmin = 0,expand = 400;
        /// <summary>
        /// Finds blob-shaped clusters in ListID columns w1 to w2 over h_wide rows, filters them by
        /// spacing and column alignment, and returns one list of Tunnel_point per kept cluster.
        /// </summary>
        public static void GetKong2_new(out List< List<Tunnel_point>> llt,int w1,int w2,double rmean)
        {
            // Swaps without a temporary: w1 = 30, w2 = 10 gives w1 = 40, then w2 = 30, then w1 =
            // 10.
            if (w2 < w1)
            {
                w1 += w2;
                w2 = w1 - w2;
                w1 -= w2;
            }
            llt = new List<List<Tunnel_point>>();
            rmean = 0;
            // These arrays cover only the column range, with index 0 standing for column w1.
            // ListID must have at least w2 columns and h_wide rows.
            double[,] sectionDistance = new double[w2 - w1, h_wide];
            double[,] sectionDistanceStep = new double[w2 - w1, h_wide];
            bool[,] pick = new bool[w2 - w1, h_wide];
            for (int w = 0; w < w2 - w1; w++)
            {
                if (ListID[w1 + w, 0] == null)
                {
                    sectionDistance[w, 0] = rmean;
                }
                else
                    sectionDistance[w, 0] = ListID[w1 + w, 0].Average(j => LD[j][2]);
                // Each cell holds the mean of LD[j][2], and an empty cell copies the value above
                // it. Cell means 2.0, empty, 2.1 become 2.0, 2.0, 2.1. Row 0 falls back to rmean.
                for (int h = 1; h < h_wide; h++)
                {
                    if (ListID[w1 + w, h] == null)
                    {
                        sectionDistance[w, h] = sectionDistance[w, h - 1];
                    }
                    else
                    {
                        double sum = 0;
                        foreach (int j in ListID[w1 + w, h])
                        {
                            sum += LD[j][2];
                        }
                        sectionDistance[w, h] = sum / (ListID[w1 + w, h].Count);
                    }
                    // The step is the change from the row above times expand: 2.000 to 2.002 with
                    // expand 400 gives 0.8. Row 0 keeps a step of 0.
                    sectionDistanceStep[w, h] = (sectionDistance[w, h] - sectionDistance[w, h - 1]) * expand;
                }
            }
            List<TOUModel.Point_xyz> l = new List<TOUModel.Point_xyz>();
            // Starting at 5 and stopping 10 before the end keeps the 10×10 window and the +1
            // neighbours inside the arrays.
            for (int w = 5; w < w2 - w1 - 10; w++)
            {
                for (int h = 5; h < h_wide - 10; h++)
                {
                    if (pick[w, h]) continue;
                    // A cell starts a cluster only if its step exceeds 0.6 and either the right
                    // neighbour's step is above 0 or the lower neighbour's is above 0.3.
                    if (sectionDistanceStep[w, h] <= 0.6) continue;
                    //判断右边和下边是否有大于一定值，反面判断速度太慢
                    if (sectionDistanceStep[w + 1, h] <= 0 && sectionDistanceStep[w, h + 1] <= 0.3) continue;
                    int cellCount = 0;
                    int[] pose_max_w = new int[10], pose_max_h = new int[10];
                    // For each of 10 columns, cells are counted downward from h until a picked
                    // cell or a value below rmean; break ends only that column. pose_max_w[k] is
                    // the run length in column k. pose_max_h[k] is how many columns reach row k.
                    for (int w1_i = 0; w1_i < 10; w1_i++)
                    {
                        for (int h_i = 0; h_i < 10; h_i++)
                        {
                            if (pick[w + w1_i, h + h_i]) break;
                            if (sectionDistance[w + w1_i, h + h_i] < rmean) break;
                                cellCount++;
                                pose_max_w[w1_i]++;
                                pose_max_h[h_i]++;
                        }
                    }
                    // Clusters with fewer than 12 or at least 80 cells are rejected.
                    if (cellCount < 12) continue;
                    if(cellCount>=80)continue;
                    // Larger clusters must narrow between two offsets in both directions. Trace:
                    // 30 cells falls in the 25 class, which needs pose_max_w[2] > pose_max_w[5]
                    // and pose_max_h[2] > pose_max_h[5]. It then records (w + w1 + 2, h + 2, 30)
                    // and marks a 5×5 block as picked so later scans skip it.
                    if(cellCount >= 49)
                    {
                        if (pose_max_w[3] > pose_max_w[6] && pose_max_h[3] > pose_max_h[6])
                        {
                            // x is the absolute grid column (w1 added back), y the row and z the
                            // cell count.
                            l.Add(new TOUModel.Point_xyz() { x = w + w1+3, y = h+3, z = cellCount });
                            for (int w1_i = 0; w1_i < 7; w1_i++)
                            {
                                for (int h_i = 0; h_i < 7; h_i++)
                                {
                                    pick[w + w1_i, h + h_i] = true;
                                }
                            }
                        }
                        else continue;
                    }else if(cellCount >= 36)
                    {
                        if (pose_max_w[3] > pose_max_w[5] && pose_max_h[3] > pose_max_h[5])
                        {
                            l.Add(new TOUModel.Point_xyz() { x = w +w1 + 3, y = h+3, z = cellCount });
                                for (int w1_i = 0; w1_i < 6; w1_i++)
                                {
                                    for (int h_i = 0; h_i < 6; h_i++)
                                    {
                                        pick[w + w1_i, h + h_i] = true;
                                    }
                                }
                        }
                        else continue;
                    }else if(cellCount>=25)
                    {
                        if(pose_max_w[2] > pose_max_w[5] && pose_max_h[2] > pose_max_h[5])
                        {
                            l.Add(new TOUModel.Point_xyz() { x = w +w1 + 2, y = h+2, z = cellCount });
                            for (int w1_i = 0; w1_i < 5; w1_i++)
                            {
                                for (int h_i = 0; h_i < 5; h_i++)
                                {
                                    pick[w + w1_i, h + h_i] = true;
                                }
                            }

                        }
                        else continue;
                    }else if(cellCount>=12)
                    {
                        if(pose_max_w[2] > pose_max_w[4] && pose_max_h[2] > pose_max_h[4])
                        {
                            l.Add(new TOUModel.Point_xyz() { x = w + w1 + 2, y = h + 2, z = cellCount });
                            for (int w1_i = 0; w1_i < 4; w1_i++)
                            {
                                for (int h_i = 0; h_i < 4; h_i++)
                                {
                                    pick[w + w1_i, h + h_i] = true;
                                }
                            }
                        }
                        else continue;
                    }
                    else
                    {
                        l.Add(new TOUModel.Point_xyz() { x = w + w1 + 1, y = h + 1, z = cellCount });
                        for (int w1_i = 0; w1_i < 3; w1_i++)
                        {
                            for (int h_i = 0; h_i < 3; h_i++)
                            {
                                pick[w + w1_i, h + h_i] = true;
                            }
                        }
                    }

                }
            }
            l =  l.OrderBy(e => e.y).ToList<TOUModel.Point_xyz>();

            //去除相邻点
            bool[] excluded = new bool[l.Count];
            // Three consecutive candidates spanning fewer than 20 rows are all excluded. Rows 100,
            // 105 and 118 span 18, so all three are dropped.
            for (int i = 2; i < l.Count; i++)
            {
                double len = (l[i].y) - (l[i - 2].y);
                if (len < 20)
                {
                    excluded[i - 2] = true;
                    excluded[i - 1] = true;
                    excluded[i] = true;
                }

            }
            List<double> l1 = new List<double>();
            for (int i = 0; i < l.Count; i++)
            {
                if (excluded[i] == false)
                {
                    l1.Add((l[i].x));
                }
            }
            l1 = l1.OrderBy(e => e).ToList();
            // Math.Max keeps the length non-negative when fewer than four columns survive; the
            // loop then does not run.
            double[] resulte = new double[Math.Max(0, l1.Count - 3)];
            bool isFirst = true;
            List<double> donglu = new List<double>();
            // Four consecutive columns within 10 form a group. The first group adds its lowest
            // column; later groups add their highest column if it lies more than 20 beyond the
            // last one added. Trace: 50, 52, 55, 57, 90, 92, 95, 96 gives [50] at i = 0, then 96
            // at i = 4.
            for (int i = 0; i < l1.Count - 3; i++)
            {
                resulte[i] = l1[i + 3] - l1[i];
                if (resulte[i] < 10)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        donglu.Add(l1[i]);
                    }
                    else
                        if (l1[i + 3] - donglu[donglu.Count - 1] > 20) donglu.Add(l1[i + 3]);
                }
            }
            for (int i = 0; i < l.Count; i++)
            {
                 // A candidate survives only if its column is within 10 of some donglu entry. With
                 // donglu empty the inner loop does not run, so only the row-spacing exclusion
                 // applies.
                 for(int i2 = 0;i2< donglu.Count;i2++)
                {
                    if ((Math.Abs(donglu[i2] - l[i].x) < 10))
                    {
                        break;
                    }
                    if (i2 == donglu.Count - 1) excluded[i] = true;
                }
                if (excluded[i]) continue;
                List<Tunnel_point> lt = new List<Tunnel_point>();
                int sw = (int)(l[i].x);
                int sh = (int)(l[i].y);
                // The search half-width is the truncated square root of the cell count. 30 cells
                // gives 5, so a candidate at column 120, row 40 gathers columns 115 to 125 and
                // rows 35 to 45, clipped to ListID's bounds.
                int sr = (int)Math.Sqrt(l[i].z);
                for (int w0 = Math.Max(0, sw - sr); w0 < Math.Min(ListID.GetLength(0), sw + sr + 1); w0++)
                {
                    for (int h1 = Math.Max(0, sh - sr); h1 < Math.Min(ListID.GetLength(1), sh + sr + 1); h1++)
                    {
                        if (ListID[w0, h1] == null)
                        {
                            continue;
                        }
                        foreach (int j in ListID[w0, h1])
                        {
                            // xe holds the LD index, X the candidate's position in the row-sorted
                            // list and Y the grid column.
                            lt.Add(new Tunnel_point() { Xs = LD[j][0], Ys = LD[j][1], ds = LD[j][2], xe = j, X = i, Y = w0 });
                        }
                    }
                }
                // llt gets one list per kept candidate in row order; a list is empty when all its
                // cells were null.
                llt.Add(lt);
            }
        }
        /// <summary>
        /// x maps to row h and y to column w. Trace: x = 1.2345 with expand 400 and hmin 100 gives
        /// 493.8, truncated to 493, then 393. The cast truncates toward zero.
        /// </summary>
        public static void  getHW(double x,double y,out int h,out int w)
        {
            h = (int)(x * expand) - hmin;
            w = (int)(y * expand) - wmin;
        }
    }
}
