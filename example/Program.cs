using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALLEREN;
using JALLEREN.Module;
using JALLEREN.Tool;
using JALLEREN.UserPageBLL;
using Math_House;
using TOUModel;

// 主流程示例：做窗口所做的事——启动工作空间，建项目（中线、竖曲线、设计断面），
// 算超欠挖，写入并读回成果，生成断面报告与方量表，写 Word 报告（经 stubs/ 中的 Word 替身）。
static class Program
{
    // 平曲线：直线 100 m（方位角 0.5 rad）接右偏圆曲线 R300、长 60 m
    const string PlaneXml = @"<LandXML><Alignments><Alignment name=""主线""><CoordGeom>
<Line dir=""0.5"" length=""100"" staStart=""0""><Start>3000 5000</Start><End>3087.7583 5047.9426</End></Line>
<Curve rot=""cw"" radius=""300"" length=""60"" staStart=""100"" dirStart=""0.5"" dirEnd=""0.7""><Start>3087.7583 5047.9426</Start><Center>2943.9306 5311.2173</Center><End>3137.1959 5081.7647</End></Curve>
</CoordGeom></Alignment></Alignments></LandXML>";

    // 竖曲线：0 m 高程 100，80 m 变坡点高程 101.6（+2%→-1%），R 4000，终点 160 m
    const string ProfileXml = @"<LandXML><Alignments><Alignment><Profile><ProfAlign>
<PVI>0 100</PVI><CircCurve length=""120"" radius=""4000"">80 101.6</CircCurve><PVI>160 100.8</PVI>
</ProfAlign></Profile></Alignment></Alignments></LandXML>";

    static void Main()
    {
        string work = Path.Combine(Path.GetTempPath(), "jalleren-example");
        Directory.CreateDirectory(work);

        // 1. 启动工作空间（程序目录下的 TOUSystem 文件）
        new MainWindowBLL().Ini();

        // 2. 中线：导入 LandXML，经平曲线页生成线元；竖曲线
        string planePath = Path.Combine(work, "plane.xml"), profilePath = Path.Combine(work, "profile.xml");
        File.WriteAllText(planePath, PlaneXml);
        File.WriteAllText(profilePath, ProfileXml);
        // The line's end is the start plus 100·(cos 0.5, sin 0.5) ≈ (87.76, 47.94). The curve
        // turns 60/300 = 0.2 rad, matching dirStart 0.5 and dirEnd 0.7.
        ReadFile.ReadAXMLFile(planePath, out List<Plane_CE> planeRead);
        var planePage = new CenterLinePPageBLL();
        planePage.Updata(ParameterAdjust.PCE_check(planeRead));
        List<Plane_ce> pce = ParameterAdjust.Plane_ce_generate(planePage.PlaneshowToCe());
        // The grades are (101.6−100)/80 = +2% and (100.8−101.6)/80 = −1%. The curve length is 4000
        // × 0.03 = 120 m.
        ReadFile.ReadAXML2File(profilePath, out List<Vertical_ce> profileRead);
        List<Vertical_ce> vce = ParameterAdjust.Vertical_ce_generate(ParameterAdjust.Vce_check(profileRead));

        // 3. 设计断面：马蹄形（两侧直墙 x=±4、高 3 m，拱顶半径 5）
        var section = new Section_Unit
        {
            ID = 0,
            Section_Name = "马蹄形",
            Sec_elementes = new List<Section_element>
            {
                new Section_element { Start_x = -4, Start_y = 0, End_x = -4, End_y = 3 },
                new Section_element { Start_x = -4, Start_y = 3, End_x = 4, End_y = 3, R = 5, kind = Kind_se.cicur },
                new Section_element { Start_x = 4, Start_y = 3, End_x = 4, End_y = 0 },
            }
        };
        // Ds is computed from the element list at this moment; it has to be recomputed if
        // Sec_elementes changes later.
        section.Ds = DesignSection.Authorize_Ds(section.Sec_elementes);
        PublicResource.WorldClass.section_set = new List<Section_Unit> { section };
        PublicResource.WorldClass.project_set = new List<Project> { new Project
        {
            ID = 1,
            Project_Name = "示例隧道",
            CreatTime = DateTime.Now.ToString(),
            centerLine_Now = new CenterLine_Unit { CenterLine_Name = "主线", P_cef = pce, V_cef = vce, StartM = 0, EndM = 160 },
        } };
        PublicResource.SaveSectionSet();
        PublicResource.SaveProjectSet();

        // 4. 扫描点（已转到工程坐标）：里程 120…130 每 1 m 一个断面，沿轮廓的点外移 +0.12 m（超挖）或内移 -0.05 m（欠挖）
        var calc = new OU_Calculate { PCE = pce, VCE = vce, SU = section };
        // The fixed seed makes the noise, and so the printed figures, the same on every run.
        var rnd = new Random(1);
        var results = new List<Tunnel_point>();
        // These values go by ref into every Cal_CQ call and are never reset between points, so
        // whatever Cal_CQ stores in them carries over to the next point.
        double lastMileage = 0;
        int planeIndex = 0, sectionIndex = 0, profileIndex = 0, pointsIn = 0;
        for (double mileage = 120; mileage <= 130; mileage += 1)
        {
            for (int k = 0; k < 200; k++)
            {
                // Every fourth point (k = 0, 4, 8, …) gets underbreak. That is 50 of the 200
                // points per station; the other 150 are overbreak.
                double offset = k % 4 == 0 ? -0.05 : 0.12;
                // k/199 makes k = 0 give f = 0 and k = 199 give f = 1, so both wall bottoms are
                // sampled.
                OnOutline(k / 199.0, offset, out double xs, out double ys);
                Curve_element_calculation.Get_NEZ(pce, vce, mileage, xs, ys, out double x, out double y, out double z);
                // This adds up to ±0.001 m of noise in X and Y only. Z is left unchanged.
                var p = new Faro_point { X = x + (rnd.NextDouble() - 0.5) * 0.002, Y = y + (rnd.NextDouble() - 0.5) * 0.002, Z = z };
                pointsIn++;
                Tunnel_point t = calc.Cal_CQ(p, ref lastMileage, ref planeIndex, ref sectionIndex, ref profileIndex, PublicResource.Setting.Max_Underbreak, PublicResource.Setting.Max_Over);
                // A result with Mileage 0 is dropped. Scanned stations here start at 120, so zero
                // never stands for a real station.
                if (t.Mileage != 0)
                    results.Add(t);
            }
        }

        // 5. 成果写入 .cqw 并读回
        string cqw = Path.Combine(work, "示例.cqw");
        // All arrays have results.Count entries. Mileage stays double; the others are narrowed to
        // float.
        WriteToFile.WriteCQW(cqw, results.Count, results.Select(t => (float)t.Xs).ToArray(), results.Select(t => (float)t.Ys).ToArray(),
            results.Select(t => (float)t.xe).ToArray(), results.Select(t => t.Mileage).ToArray(), results.Select(t => (float)t.ds).ToArray());
        ReadFile.ReadCQW(cqw, out int num, out float[] Xs, out float[] Ys, out float[] Xe, out double[] Mileage, out float[] Ds);
        var nt = new NTunnel_point { Num = num, Xs = Xs, Ys = Ys, xe = Xe, Mileage = Mileage, ds = Ds };

        // 6. 断面报告与方量表
        calc.SavePath = Path.Combine(work, "断面图");
        var head = new SectionReport { Project = "示例隧道", Road = "主线", ProMessage = "K0+120~K0+130", DoPerson = PublicResource.Setting.MeasurePerson, DoCompany = PublicResource.Setting.MeasureCompany, DoDate = DateTime.Now.ToString("yyyy-MM-dd"), DoMessage = PublicResource.Setting.MeasureMessage };
        calc.Cal_Quantity(nt, head, 120, 130, 1, 0);
        calc.Cal_SecOU(nt, 120, 130, 2, 0);

        // 7. Word 报告（模板在程序目录；Linux 上 WordBuild 的 “目录\文件” 路径是目录旁的一个文件）
        string template = System.Windows.Forms.Application.StartupPath + "\\TOU报告模板.doc";
        string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TOU报告模板.doc");
        // The copy happens only when the template is missing. File.Copy throws if the target
        // already exists.
        if (!File.Exists(template))
            File.Copy(shipped, template);
        string report = Path.Combine(work, "示例报告.doc");
        bool written = new WordBuild().WriteReport(report, calc.SPS, calc.table, calc.table.GetLength(0));

        Console.WriteLine("点数：输入 " + pointsIn + "，算得超欠挖 " + results.Count);
        // Average, Max and Min throw on an empty sequence, so this needs at least one result.
        Console.WriteLine("超欠挖：平均 " + results.Average(t => t.ds).ToString("F3") + " m，最大超挖 " + results.Max(t => t.ds).ToString("F3") + " m，最大欠挖 " + results.Min(t => t.ds).ToString("F3") + " m");
        Console.WriteLine("断面报告：" + calc.SPS.Count + " 个（" + string.Join(" ", calc.SPS.Select(s => SupportMath.ToMileageStr(s.Mileage, 3, "K"))) + "）");
        // The last row of the table is read as the totals. Columns 6, 7 and 8 are printed as
        // excavation, overbreak and underbreak.
        int last = calc.table.GetLength(0) - 1;
        Console.WriteLine("方量合计：开挖 " + calc.table[last, 6] + " m³，超挖 " + calc.table[last, 7] + " m³，欠挖 " + calc.table[last, 8] + " m³");
        Console.WriteLine("报告：" + (written ? report : "未写成"));
        Console.WriteLine("断面图：" + calc.SavePath + "（" + calc.SPS.Count(s => File.Exists(s.SavePhotoPath)) + " 张）");
    }

    // 马蹄形轮廓上按长度比例 f（0…1，左墙底→拱顶→右墙底）取点，沿外法线移 offset
    static void OnOutline(double f, double offset, out double xs, out double ys)
    {
        // The crown arc length is 2·R·asin(half chord/R) = 2·5·asin(4/5) ≈ 9.273 m. The whole
        // outline is 3 + 9.273 + 3 ≈ 15.273 m, so f is spread evenly over that length.
        double crown = 5 * 2 * Math.Asin(0.8), length = 3 + crown + 3, s = f * length;
        // On the left wall the outward normal is −x, so a positive offset lowers xs below −4.
        if (s <= 3) { xs = -4 - offset; ys = s; return; }
        // On the right wall ys = length − s, so height falls from 3 back to 0 as f goes to 1.
        if (s >= 3 + crown) { xs = 4 + offset; ys = length - s; return; }
        // The angle is measured about the origin, the centre of the R 5 crown. It starts at π −
        // atan2(3,4) ≈ 2.498 rad, which is the point (−4,3), and falls by s/5. At the crown's end
        // it reaches 2.498 − 1.855 ≈ 0.644 rad, which is the point (4,3).
        double a = Math.PI - Math.Atan2(3, 4) - (s - 3) / 5;
        // On the crown the offset is added to the radius, so a positive offset moves the point
        // outward along the normal.
        xs = (5 + offset) * Math.Cos(a);
        ys = (5 + offset) * Math.Sin(a);
    }
}
