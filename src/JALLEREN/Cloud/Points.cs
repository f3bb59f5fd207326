/*
 * Plain value structs for point-cloud points with a grey byte or RGB bytes, bare XYZ points and a
 * measured line between two coloured points. Sequential layout keeps the field order fixed in
 * memory, as marshalling needs.
 */
using System.Runtime.InteropServices;

namespace JALLEREN.Cloud
{
    /// <summary>点云点：坐标与强度（灰度）</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public double x;
        public double y;
        public double z;
        public byte c;
    }

    /// <summary>彩色点云点</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PointRGB
    {
        public double x;
        public double y;
        public double z;
        public byte r;
        public byte g;
        public byte b;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PointXYZ
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>量测线：两端点与长度</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PcvLine
    {
        public PointRGB point1;
        public PointRGB point2;
        public double distance;
    }

    /// <summary>
    /// Callback type that takes no arguments and returns nothing.
    /// </summary>
    public delegate void GetPoint();
}
