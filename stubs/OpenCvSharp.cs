// Stand-in for OpenCvSharp 2.x (OpenCvSharp.CPlusPlus): the library and its native OpenCV are not served here.
// Only the members GetPhoto calls (Mat is disposable, as there), plus Mat.Get for the ball finder that reads GetPhoto's picture.
// 8-bit images only; the pixels are kept in a byte[] of rows*cols*channels, channels in OpenCV's B,G,R order.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace OpenCvSharp.CPlusPlus
{
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    // Only the target of GetPhoto's `using Point = ...` alias.
    public struct Point
    {
    }

    public struct MatType
    {
        public static readonly MatType CV_8UC1 = new MatType(1);
        public static readonly MatType CV_8UC3 = new MatType(3);

        internal readonly int Channels;

        private MatType(int channels)
        {
            Channels = channels;
        }
    }

    public struct Scalar
    {
        public static readonly Scalar White = new Scalar(255, 255, 255);

        internal readonly double Val0, Val1, Val2;

        public Scalar(double v0, double v1 = 0, double v2 = 0)
        {
            Val0 = v0;
            Val1 = v1;
            Val2 = v2;
        }
    }

    // Channels B, G, R as OpenCV stores them.
    public struct Vec3b
    {
        internal readonly byte Item0, Item1, Item2;

        public Vec3b(byte item0, byte item1, byte item2)
        {
            Item0 = item0;
            Item1 = item1;
            Item2 = item2;
        }
    }

    public class Mat : IDisposable
    {
        internal int Rows, Cols, Channels;
        internal byte[] Data;

        public Mat(Size size, MatType type)
        {
            if (size.Width < 0 || size.Height < 0)
                throw new ArgumentException("negative image size");
            Rows = size.Height;
            Cols = size.Width;
            Channels = type.Channels;
            Data = new byte[Rows * Cols * Channels];
        }

        public Mat(Size size, MatType type, Scalar s) : this(size, type)
        {
            double[] v = { s.Val0, s.Val1, s.Val2 };
            for (int i = 0; i < Data.Length; i++)
                Data[i] = Saturate(v[i % Channels]);
        }

        // Copies data in its memory order from (row, col) on, as OpenCvSharp does (the rest of the image at
        // most): data shaped [rows, cols] puts data[i, j] at (row + i, col + j).
        public void SetArray<T>(int row, int col, T[,] data)
        {
            if (typeof(T) != typeof(byte))
                throw new NotSupportedException("only byte data (8-bit images)");
            int start = Offset(row, col);
            int count = Math.Min(data.Length, Data.Length - start);
            Buffer.BlockCopy(data, 0, Data, start, count);
        }

        public void Set<T>(int row, int col, T value)
        {
            int i = Offset(row, col);
            if (value is Vec3b v && Channels == 3)
            {
                Data[i] = v.Item0;
                Data[i + 1] = v.Item1;
                Data[i + 2] = v.Item2;
            }
            else
            {
                throw new ArgumentException(typeof(T).Name + " does not fit a " + Channels + "-channel image");
            }
        }

        public T Get<T>(int row, int col)
        {
            int i = Offset(row, col);
            // Only byte from a one-channel image is allowed. OpenCvSharp's Get reads any T at the
            // pixel without this check.
            if (typeof(T) == typeof(byte) && Channels == 1)
                return (T)(object)Data[i];
            throw new ArgumentException(typeof(T).Name + " does not fit a " + Channels + "-channel image");
        }

        public void CopyTo(Mat m)
        {
            m.Rows = Rows;
            m.Cols = Cols;
            m.Channels = Channels;
            m.Data = (byte[])Data.Clone();
        }

        // Releases the pixels, as OpenCvSharp's Mat releases its native buffer.
        public void Dispose()
        {
            Data = null;
        }

        private int Offset(int row, int col)
        {
            if (row < 0 || row >= Rows || col < 0 || col >= Cols)
                throw new ArgumentOutOfRangeException("(" + row + ", " + col + ") is outside " + Rows + "x" + Cols);
            return (row * Cols + col) * Channels;
        }

        internal static byte Saturate(double v)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
        }
    }

    public static class Cv2
    {
        // Bilinear, with OpenCV's pixel-centre mapping, to dsize (GetPhoto passes fx = fy = 0).
        public static void Resize(Mat src, Mat dst, Size dsize, double fx = 0, double fy = 0)
        {
            if (src.Rows == 0 || src.Cols == 0)
                throw new ArgumentException("empty source image");
            int w = dsize.Width, h = dsize.Height;
            // An empty dsize throws here. OpenCV then takes the size from fx and fy, which this
            // stub never reads.
            if (w <= 0 || h <= 0)
                throw new ArgumentException("dsize is empty");
            int ch = src.Channels;
            byte[] outData = new byte[w * h * ch];
            for (int y = 0; y < h; y++)
            {
                Locate((y + 0.5) * src.Rows / h - 0.5, src.Rows, out int y0, out int y1, out double wy);
                for (int x = 0; x < w; x++)
                {
                    Locate((x + 0.5) * src.Cols / w - 0.5, src.Cols, out int x0, out int x1, out double wx);
                    for (int c = 0; c < ch; c++)
                    {
                        double top = src.Data[(y0 * src.Cols + x0) * ch + c] * (1 - wx) + src.Data[(y0 * src.Cols + x1) * ch + c] * wx;
                        double bottom = src.Data[(y1 * src.Cols + x0) * ch + c] * (1 - wx) + src.Data[(y1 * src.Cols + x1) * ch + c] * wx;
                        // Computed in double and rounded. OpenCV's 8-bit bilinear resize works in
                        // fixed point, so a pixel may differ from it by one.
                        outData[(y * w + x) * ch + c] = Mat.Saturate(top * (1 - wy) + bottom * wy);
                    }
                }
            }
            dst.Rows = h;
            dst.Cols = w;
            dst.Channels = ch;
            dst.Data = outData;
        }

        private static void Locate(double s, int n, out int i0, out int i1, out double weight)
        {
            i0 = (int)Math.Floor(s);
            weight = s - i0;
            if (i0 < 0)
            {
                i0 = 0;
                weight = 0;
            }
            if (i0 >= n - 1)
            {
                i0 = n - 1;
                weight = 0;
            }
            i1 = Math.Min(i0 + 1, n - 1);
        }

        // Writes by the file's extension; a grey image is written as RGB with equal channels.
        public static bool ImWrite(string file, Mat m)
        {
            ImageFormat format;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": format = ImageFormat.Png; break;
                case ".jpg":
                case ".jpeg": format = ImageFormat.Jpeg; break;
                case ".bmp": format = ImageFormat.Bmp; break;
                case ".tif":
                case ".tiff": format = ImageFormat.Tiff; break;
                default: throw new ArgumentException("no writer for the extension of " + file);
            }
            if (m.Rows == 0 || m.Cols == 0)
                throw new ArgumentException("empty image");
            using (var bmp = new Bitmap(m.Cols, m.Rows, PixelFormat.Format24bppRgb))
            {
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, m.Cols, m.Rows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                byte[] line = new byte[m.Cols * 3];
                for (int y = 0; y < m.Rows; y++)
                {
                    for (int x = 0; x < m.Cols; x++)
                    {
                        int i = (y * m.Cols + x) * m.Channels;
                        for (int c = 0; c < 3; c++)
                            line[x * 3 + c] = m.Data[m.Channels == 3 ? i + c : i];
                    }
                    Marshal.Copy(line, 0, bd.Scan0 + y * bd.Stride, line.Length);
                }
                bmp.UnlockBits(bd);
                bmp.Save(file, format);
            }
            return true;
        }
    }
}
