using System;
using System.Collections.Generic;

namespace Math_House
{
    /// <summary>中线计算：坐标与里程、偏距、高程的互算</summary>
    public static class Curve_element_calculation
    {
        public static bool CoordsToMileage_Index_00(List<Plane_ce> pce, double X, double Y, out double x0, out double y0, out double co, out double sita, out int index, ref double m)
        {
            throw new NotImplementedException("[alignment]");
        }

        public static bool MileageToHeight_Index_1(List<Vertical_ce> vce, double m, out int index, out double h)
        {
            throw new NotImplementedException("[alignment]");
        }

        public static void Get_NEZ(List<Plane_ce> pce, List<Vertical_ce> vce, double m, double xs, double ys, out double x, out double y, out double z)
        {
            throw new NotImplementedException("[alignment]");
        }
    }
}
