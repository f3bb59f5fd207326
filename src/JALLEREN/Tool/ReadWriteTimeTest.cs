/*
 * Writes and reads the same five-column record set in three formats: space-separated text lines,
 * raw binary values, and length-prefixed strings in a binary file. Each writer has a matching
 * reader, pairing Test1 with ReadTest1, Test2 with ReadTest2 and Test3 with ReadTest3. The binary
 * formats begin with an Int32 record count, which their readers use to size the output arrays. The
 * text format has no header, so its reader counts non-empty lines instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace JALLEREN.Tool
{
    public class ReadWriteTimeTest
    {
        //创建文件 文件比较小 临时调试用
        public static void Test1(string savepath, int num, float[] Xs, float[] Ys, float[] Xe, double[] Mileage, float[] Ds)
        {
            // Opening with Create and closing at once creates or truncates the file, so the Append
            // stream that follows starts at offset zero.
            FileStream fs = new FileStream(savepath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Close();
            FileStream fs2 = new FileStream(savepath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            // ReadTest1 reads with the same Encoding.Default, so both sides agree on the byte
            // encoding.
            TextWriter sw = new StreamWriter(fs2, System.Text.Encoding.Default);
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            for (int i = 0; i < num; i++)
            {
                // N3 formats with three decimals and group separators in the current culture; for
                // example, 1234.5f gives "1,234.500" where commas group and periods mark decimals,
                // and ReadTest1 parses with the same culture.
                string record = string.Format("{0:N3}",Xs[i]) + " " + string.Format("{0:N3}", Ys[i]) + " " + string.Format("{0:N3}", Xe[i]) + " " + string.Format("{0:N3}", Mileage[i]) + " " + string.Format("{0:N3}", Ds[i]);

                // Text is buffered and written in chunks: when a record would bring the builder to
                // 104,857,600 characters (100 × 1024 × 1024), the buffer is written, emptied and
                // restarted with that record.
                if (strb.Length + record.Length < 1024 * 1024 * 100)
                {
                    strb.AppendLine(record);
                }
                else
                {
                    sw.Write(strb.ToString());
                    sw.Flush();
                    strb.Remove(0, strb.Length);
                    strb.AppendLine(record);
                }
            }
            // Writes whatever is left after the loop, which is everything when the limit was never
            // reached.
            sw.Write(strb.ToString());
            sw.Flush();
            sw.Close();
            fs2.Close();
        }
        public static void Test2(string savepath, int num, float[] Xs, float[] Ys, float[] Xe, double[] Mileage, float[] Ds)
        {
            FileStream fs = new FileStream(savepath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Close();
            FileStream fs2 = new FileStream(savepath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs2, System.Text.Encoding.ASCII);
            // The header is the count as a 4-byte Int32; each record then takes 4+4+4+8+4 = 24
            // bytes, so num = 10 gives a 244-byte file.
            bw.Write(num);
            for (int i = 0; i < num; i++)
            {
                bw.Write(Xs[i]);
                bw.Write(Ys[i]);
                bw.Write(Xe[i]);
                bw.Write(Mileage[i]);
                bw.Write(Ds[i]);
            }
            // Closing bw flushes it and also closes fs2; the second close has no further effect.
            bw.Close();
            fs2.Close();
        }
        public static void Test3(string savepath, int num, float[] Xs, float[] Ys, float[] Xe, double[] Mileage, float[] Ds)
        {
            FileStream fs = new FileStream(savepath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Close();
            FileStream fs2 = new FileStream(savepath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs2, System.Text.Encoding.ASCII);
            bw.Write(num);
            for (int i = 0; i < num; i++)
            {
                // Each value is written as a length-prefixed string, with a 7-bit encoded byte
                // count before the ASCII bytes, so "1.000" takes 1 + 5 = 6 bytes.
                bw.Write(string.Format("{0:N3}",Xs[i]));
                bw.Write(string.Format("{0:N3}", Ys[i]));
                bw.Write(string.Format("{0:N3}", Xe[i]));
                bw.Write(string.Format("{0:N3}", Mileage[i]));
                bw.Write(string.Format("{0:N3}", Ds[i]));
            }
            bw.Close();
            fs2.Close();
        }
        //读取为字符串再转换
        public static void ReadTest1(string readpath, out int num, out float[] Xs, out float[] Ys, out float[] Xe, out double[] Mileage, out float[] Ds)
        {
            string[] readstr;
            // Fields are split on spaces or semicolons, although Test1 writes only spaces.
            char[] charSeparators = new char[] { ' ', ';' };
            using (StreamReader sr = new StreamReader(readpath, System.Text.Encoding.Default))
            {
                // Splitting on both CR and LF with empty entries removed turns "\r\n" line ends
                // into single breaks and drops blank lines, so num counts only non-empty lines.
                readstr = sr.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            num = readstr.Length;
            Xs = new float[num];
            Ys = new float[num];
            Xe = new float[num];
            Mileage = new double[num];
            Ds = new float[num];

            for (int i = 0; i < num; i++)
            {
                // A line with fewer than five fields throws IndexOutOfRangeException, and a
                // non-numeric field throws FormatException; nothing here catches either.
                string[] temstr = readstr[i].Split(charSeparators);
                Xs[i] = Convert.ToSingle(temstr[0]);
                Ys[i] = Convert.ToSingle(temstr[1]);
                Xe[i] = Convert.ToSingle(temstr[2]);
                Mileage[i] = Convert.ToDouble(temstr[3]);
                Ds[i] = Convert.ToSingle(temstr[4]);
            }
        }
        //直接读取成浮点类型
        public static void ReadTest2(string readpath, out int num, out float[] Xs, out float[] Ys, out float[] Xe, out double[] Mileage, out float[] Ds)
        {
            using FileStream fs = new FileStream(readpath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // The arrays are sized from this header, so it must match the number of records that
            // follow.
            num = br.ReadInt32();
            Xs = new float[num];
            Ys = new float[num];
            Xe = new float[num];
            Mileage = new double[num];
            Ds = new float[num];
            // Any exception while reading, such as end of stream on a short file, is swallowed;
            // entries not reached stay zero and num still reports the header value.
            try
            {
                for (int i = 0; i < num; i++)
                {
                    Xs[i] = br.ReadSingle();
                    Ys[i] = br.ReadSingle();
                    Xe[i] = br.ReadSingle();
                    Mileage[i] = br.ReadDouble();
                    Ds[i] = br.ReadSingle();
                }
            }
            catch{ }
            br.Close();
            fs.Close();
        }

        //读取为字符串再转换
        public static void ReadTest3(string readpath, out int num, out float[] Xs, out float[] Ys, out float[] Xe, out double[] Mileage, out float[] Ds)
        {
            using FileStream fs = new FileStream(readpath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // Same header as ReadTest2; each field is then a length-prefixed string parsed with
            // the current culture.
            num = br.ReadInt32();
            Xs = new float[num];
            Ys = new float[num];
            Xe = new float[num];
            Mileage = new double[num];
            Ds = new float[num];
            // As in ReadTest2, a read or parse failure ends the loop silently and leaves later
            // entries at zero.
            try
            {
                for (int i = 0; i < num; i++)
                {
                    Xs[i] = Convert.ToSingle(br.ReadString());
                    Ys[i] = Convert.ToSingle(br.ReadString());
                    Xe[i] = Convert.ToSingle(br.ReadString());
                    Mileage[i] = Convert.ToDouble(br.ReadString());
                    Ds[i] = Convert.ToSingle(br.ReadString());
                }
            }
            catch { }
            // Closing br also closes fs, and the using declaration disposes fs again when the
            // method exits.
            br.Close();
            fs.Close();
        }    
    }

}
