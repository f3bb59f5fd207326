using System;
using System.Collections.Generic;
using Math_House;

namespace JALLEREN.Tool
{
    /// <summary>断面图绘制</summary>
    public class DrawPhoto
    {
        public void GetSection_ForAll(List<Point_Pair> all, List<Point_Pair> section, List<Section_element> design, string path, string title)
        {
            throw new NotImplementedException("[analysis]");
        }
    }
}
