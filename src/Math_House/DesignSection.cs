using System;
using System.Collections.Generic;

namespace Math_House
{
    /// <summary>设计断面</summary>
    public class DesignSection
    {
        public double Focus_X { get; set; }
        public double Focus_Y { get; set; }

        public static DesignSection Authorize_Ds(List<Section_element> l)
        {
            throw new NotImplementedException("[section]");
        }
    }

    /// <summary>断面计算：超欠挖值、面积与周长</summary>
    public static class Section_calculation
    {
        public static bool Getds_Index_0(DesignSection ds, double xs, double ys, double UMax, double OMax, ref int index, out double d, out double xe)
        {
            throw new NotImplementedException("[section]");
        }

        public static List<Point_Pair> Get_Ls1(DesignSection ds, List<Tunnel_point> tps)
        {
            throw new NotImplementedException("[section]");
        }

        public static double Get_DesignArea_up(DesignSection ds, double h0)
        {
            throw new NotImplementedException("[section]");
        }

        public static void Get_ActualArea(List<Section_element> secs, List<Tunnel_point> tps, out double S, out double S1, out double S2, double h0)
        {
            throw new NotImplementedException("[section]");
        }

        public static void Get_Perimeter(List<Section_element> secs, List<Tunnel_point> tps, double h0, out double Length, out double Length1)
        {
            throw new NotImplementedException("[section]");
        }
    }
}
