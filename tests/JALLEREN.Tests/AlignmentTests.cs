using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALLEREN.Module;
using JALLEREN.Tool;
using JALLEREN.UserPageBLL;
using Math_House;
using TOUModel;
using TOUPublic.UI.Form;
using Xunit;

namespace JALLEREN.Tests
{
    /// <summary>The center line (Curve_element_calculation, LandXML/JSON import, center-line pages)</summary>
    public class AlignmentTests
    {
        // X north, Y east, azimuth from +X towards +Y (radians). Start (3000, 5000), azimuth 0.5.
        // Clothoid from its tangent point, l along the tangent, A² = L·R:
        //   x = l − l⁵/40A⁴ + l⁹/3456A⁸,  y = l³/6A² − l⁷/336A⁶ + l¹¹/42240A¹⁰,  turn = L/2R.
        //   L=60, R=300 (A²=18000): x = 59.94003, y = 1.99857, turn 0.1.   L=50, R=250 (A²=12500): x = 49.95002, y = 1.66548, turn 0.1.
        // line 100 @0.5 → (3087.7583, 5047.9426); right spiral in: + x·t(0.5) + y·n(0.5), n = (−sin, cos) → (3139.4024, 5078.4332);
        // right arc R300 0.6→0.8 (L = 60): centre = start + 300·n(0.6) = (2970.0097, 5326.0339), end = centre − 300·n(0.8) → (3185.2165, 5117.0219);
        // right spiral out to 0.9: end = start + x·t(0.9) − y·n(0.9) → (3224.0414, 5162.7322); line 80 → (3273.7701, 5225.3984);
        // left spiral in 0.9→0.8: + x·t(0.9) − y·n(0.9) → (3306.1242, 5263.4903); left arc R250 0.8→0.6 (L = 50):
        // centre = start − 250·n(0.8) = (3485.4632, 5089.3136), end → (3344.3026, 5295.6475); left spiral out to 0.5 → (3387.3394, 5321.0564);
        // line 100 @0.5 → (3475.0977, 5368.9990).  (A Simpson integration of the heading gives the same points to 0.1 mm.)
        // Each <Curve> also carries its PI (start + R·tan(Δ/2) along the start tangent) after <End>, as LandXML orders them.
        private const string PlaneXml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<LandXML version=""1.2"">
<Alignments>
<Alignment name=""A1"" length=""610"" staStart=""0"">
<CoordGeom>
<Line dir=""0.5"" length=""100"" staStart=""0""><Start>3000.0000 5000.0000</Start><End>3087.7583 5047.9426</End></Line>
<Spiral length=""60"" radiusStart=""INF"" radiusEnd=""300"" rot=""cw"" spiType=""clothoid"" staStart=""100"" dirStart=""0.5"" dirEnd=""0.6""><Start>3087.7583 5047.9426</Start><End>3139.4024 5078.4332</End></Spiral>
<Curve rot=""cw"" radius=""300"" length=""60"" staStart=""160"" dirStart=""0.6"" dirEnd=""0.8""><Start>3139.4024 5078.4332</Start><Center>2970.0097 5326.0339</Center><End>3185.2165 5117.0219</End><PI>3164.2453 5095.4292</PI></Curve>
<Spiral length=""60"" radiusStart=""300"" radiusEnd=""INF"" rot=""cw"" spiType=""clothoid"" staStart=""220"" dirStart=""0.8"" dirEnd=""0.9""><Start>3185.2165 5117.0219</Start><End>3224.0414 5162.7322</End></Spiral>
<Line dir=""0.9"" length=""80"" staStart=""280""><Start>3224.0414 5162.7322</Start><End>3273.7701 5225.3984</End></Line>
<Spiral length=""50"" radiusStart=""INF"" radiusEnd=""250"" rot=""ccw"" spiType=""clothoid"" staStart=""360"" dirStart=""0.9"" dirEnd=""0.8""><Start>3273.7701 5225.3984</Start><End>3306.1242 5263.4903</End></Spiral>
<Curve rot=""ccw"" radius=""250"" length=""50"" staStart=""410"" dirStart=""0.8"" dirEnd=""0.6""><Start>3306.1242 5263.4903</Start><Center>3485.4632 5089.3136</Center><End>3344.3026 5295.6475</End><PI>3323.6002 5281.4842</PI></Curve>
<Spiral length=""50"" radiusStart=""250"" radiusEnd=""INF"" rot=""ccw"" spiType=""clothoid"" staStart=""460"" dirStart=""0.6"" dirEnd=""0.5""><Start>3344.3026 5295.6475</Start><End>3387.3394 5321.0564</End></Spiral>
<Line dir=""0.5"" length=""100"" staStart=""510""><Start>3387.3394 5321.0564</Start><End>3475.0977 5368.9990</End></Line>
</CoordGeom>
</Alignment>
</Alignments>
</LandXML>
";

        // PVIs (0,100) (250,105) (550,99) (850,102): grades +2 %, −2 %, +1 %.
        // Crest at 250: R 5000, length 200 (T = 100 = 5000·0.04/2), curve 150..350;  sag at 550: R 6000, length 180 (T = 90), curve 460..640.
        private const string ProfileXml = @"<?xml version=""1.0""?>
<LandXML><Alignments><Alignment name=""A1"" length=""850"" staStart=""0""><Profile name=""P1""><ProfAlign name=""P1"">
<PVI>0 100</PVI>
<CircCurve length=""200"" radius=""5000"">250 105</CircCurve>
<CircCurve length=""180"" radius=""6000"">550 99</CircCurve>
<PVI>850 102</PVI>
</ProfAlign></Profile></Alignment></Alignments></LandXML>
";

        /// <summary>
        /// Reads the two-curve alignment from PlaneXml and checks the page rows built from it. It
        /// then checks that Get_NEZ on the generated elements passes through every start point the
        /// file gives.
        /// </summary>
        [Fact]
        public void HorizontalCurve_FromLandXml_PageAndGeometry()
        {
            string root = TestFolder.Use();
            string path = Path.Combine(root, "plane.xml");
            File.WriteAllText(path, PlaneXml);

            ReadFile.ReadAXMLFile(path, out List<Plane_CE> read);
            List<Plane_CE> checkedCe = ParameterAdjust.PCE_check(read);
            var page = new CenterLinePPageBLL();
            page.Updata(checkedCe);

            var rows = page.Oplance_ce_Showing;
            // There is one row per file element, in file order; a reordering or a dropped element
            // shifts every index used below.
            Assert.Equal(new[] { Kind_pcs.直线, Kind_pcs.缓和曲线, Kind_pcs.曲线, Kind_pcs.缓和曲线, Kind_pcs.直线, Kind_pcs.缓和曲线, Kind_pcs.曲线, Kind_pcs.缓和曲线, Kind_pcs.直线 },
                rows.Select(r => r.Kind_show).ToArray());
            Assert.Equal(new[] { Line_R.Right, Line_R.Left }, new[] { rows[2].Line_R, rows[6].Line_R });
            // l_r is +1 on the cw (right) turn and −1 on the ccw (left) turn; the lines' values
            // are not checked.
            Assert.Equal(new[] { 1, 1, 1, -1, -1, -1 }, new[] { rows[1], rows[2], rows[3], rows[5], rows[6], rows[7] }.Select(r => r.l_r));
            // spiral C = A² = L·R: 60·300 = 18000 (A = 134.164), 50·250 = 12500 (A = 111.803); arcs and lines have none
            Assert.Equal(new double[] { 0, 18000, 0, 18000, 0, 12500, 0, 12500, 0 }, rows.Select(r => Math.Round(r.C, 6)));
            // A = √C: √18000 = 134.164 and √12500 = 111.803, compared to three decimals.
            Assert.Equal(134.164, rows[1].A, 3);
            Assert.Equal(111.803, rows[7].A, 3);
            // arcs: R and length R·|Δ| for both turns (300·0.2 = 60, 250·0.2 = 50)
            Assert.Equal(300, rows[2].R);
            // the arcs' centres as the file gives them (the <PI> after <Center> does not replace them)
            Assert.Equal(new[] { 2970.0097, 5326.0339, 3485.4632, 5089.3136 }, new[] { rows[2].Center_x, rows[2].Center_y, rows[6].Center_x, rows[6].Center_y });
            Assert.Equal(60, rows[2].Ls, 6);
            Assert.Equal(50, rows[6].Ls, 6);
            // 0.5 rad = 28.647890° = 28°38′52.40″
            Assert.Equal("28°38′52.40″", rows[0].La1_dufenmiao);

            // Plane_ce_generate appends an element after the last one, so nine file elements give
            // ten.
            List<Plane_ce> pce = ParameterAdjust.Plane_ce_generate(page.PlaneshowToCe());
            Assert.Equal(10, pce.Count);
            Assert.Equal(0, pce[9].Ls);
            var none = new List<Vertical_ce>();
            double x, y, z;
            for (int i = 0; i < 9; i++)
            {
                // each element starts on its file point (read[0] is the <Alignment> header), and the element before it ends there
                Curve_element_calculation.Get_NEZ(pce, none, pce[i].Mileage, 0, 0, out x, out y, out z);
                Assert.True(Math.Abs(x - read[i + 1].start_x) < 1e-3 && Math.Abs(y - read[i + 1].start_y) < 1e-3, "start of " + i);
                if (i == 0)
                    continue;
                // 1e-7 m before element i the search still uses element i − 1, so this checks that
                // its end meets pce[i]'s start within 1 mm.
                Curve_element_calculation.Get_NEZ(pce, none, pce[i].Mileage - 1e-7, 0, 0, out x, out y, out z);
                Assert.True(Math.Abs(x - pce[i].X) < 1e-3 && Math.Abs(y - pce[i].Y) < 1e-3, "end of " + (i - 1));
            }
            // 610 is the alignment length from the header, so this point is the last <End>.
            Curve_element_calculation.Get_NEZ(pce, none, 610, 0, 0, out x, out y, out z);
            Assert.Equal(3475.0977, x, 3);
            Assert.Equal(5368.9990, y, 3);
        }

        /// <summary>
        /// Reads the two-curve profile from ProfileXml. It checks the PVIs, the crest and sag
        /// kinds, and heights on tangents, on curves and at PVIs.
        /// </summary>
        [Fact]
        public void VerticalCurve_FromLandXml_PageAndHeights()
        {
            string root = TestFolder.Use();
            string path = Path.Combine(root, "profile.xml");
            File.WriteAllText(path, ProfileXml);

            ReadFile.ReadAXML2File(path, out List<Vertical_ce> read);
            List<Vertical_ce> vce = ParameterAdjust.Vertical_ce_generate(ParameterAdjust.Vce_check(read));
            var page = new CenterLineHPageBLL();
            page.Updata(vce);

            Assert.Equal(new double[] { 0, 250, 550, 850 }, page.Vertical_Cefs.Select(v => v.Mileage));
            // Slope is the grade into each PVI in percent: (105 − 100)/250 = 2, (99 − 105)/300 =
            // −2, (102 − 99)/300 = 1; the first PVI has none. Rounding to 9 decimals drops the
            // division's last bits.
            Assert.Equal(new double[] { 0, 2, -2, 1 }, page.Vertical_Cefs.Select(v => Math.Round(v.Slope, 9)));
            // K as Vertical_ce_generate sets it (1, a crest, where the grade falls), and the page's kind from K (1 → Ridge)
            Assert.Equal(new[] { 1, -1 }, new[] { vce[1].K, vce[2].K });
            Assert.Equal(new[] { Kind_vce.Ridge, Kind_vce.Depression }, new[] { vce[1].Kind_vce, vce[2].Kind_vce });
            Assert.Equal(new[] { Kind_vce.Ridge, Kind_vce.Depression }, new[] { page.Vertical_Cefs[1].Kind_vce, page.Vertical_Cefs[2].Kind_vce });

            // tangents: 100 + 2%·100 = 102; 105 − 2%·150 = 102; 99 + 1%·150 = 100.5.
            // crest, m 200 (x = 50 from 150): 105 + 2%·(−50) − 50²/(2·5000) = 103.75; at the PVI 105 − E (100²/10000 = 1) = 104.
            // sag, m 500 (x = 40 from 460): 99 − 2%·(−50) + 40²/(2·6000) = 100.13333.
            var expected = new Dictionary<double, double> { { 0, 100 }, { 100, 102 }, { 200, 103.75 }, { 250, 104 }, { 400, 102 }, { 500, 100.13333 }, { 700, 100.5 }, { 850, 102 } };
            foreach (var kv in expected)
            {
                Assert.True(Curve_element_calculation.MileageToHeight_Index_1(vce, kv.Key, out int index, out double h));
                Assert.Equal(kv.Value, h, 4);
            }
            // Mileages outside the first and last PVI (0..850) give false.
            Assert.False(Curve_element_calculation.MileageToHeight_Index_1(vce, -1, out _, out _));
            Assert.False(Curve_element_calculation.MileageToHeight_Index_1(vce, 851, out _, out _));

            // the alignment's plane curves before the profile add no PVI
            File.WriteAllText(path, ProfileXml.Replace("<Profile ", "<CoordGeom><Curve radius=\"500\" length=\"100\"/></CoordGeom><Profile "));
            ReadFile.ReadAXML2File(path, out read);
            Assert.Equal(new double[] { 0, 250, 550, 850 }, ParameterAdjust.Vce_check(read).Select(v => v.Mileage));
        }

        /// <summary>
        /// Writes an alignment and a profile with WriteToJson and reads them back both from the
        /// file and from the text.
        /// </summary>
        [Fact]
        public void JsonImport_ReadsWhatWriteToJsonWrote()
        {
            string root = TestFolder.Use();
            List<Plane_ce> pce = RoundTripAlignment();
            List<Vertical_ce> vce = RoundTripProfile();
            WriteToFile.WriteToJson(pce, out string pText);
            WriteToFile.WriteToJson(vce, out string vText);
            string pPath = Path.Combine(root, "pce.json"), vPath = Path.Combine(root, "vce.json");
            WriteToFile.WriteLine(pText, pPath);
            WriteToFile.WriteLine(vText, vPath);

            Assert.True(ReadJsonFile.JsonToInput(pPath, "PCE", out _, out List<Plane_ce> pFile, out _, out _));
            Assert.True(ReadJsonFile.JsonToInput(vPath, "VCE", out _, out _, out List<Vertical_ce> vFile, out _));
            Assert.True(ReadJsonFile.TextToPlanece(pText, out List<Plane_ce> pRead));
            Assert.True(ReadJsonFile.TextToVce(vText, out List<Vertical_ce> vRead));
            // Only "PCE" and "VCE" are used here; any other kind name gives false.
            Assert.False(ReadJsonFile.JsonToInput(pPath, "XYZ", out _, out _, out _, out _));
            // a record with a field missing or not a number is no success
            WriteToFile.WriteLine(pText.Replace("\"Ls\":", "\"Ls_\":"), pPath);
            Assert.False(ReadJsonFile.JsonToInput(pPath, "PCE", out _, out _, out _, out _));
            Assert.False(ReadJsonFile.TextToPlanece(pText.Replace("\"Ls\":", "\"Ls_\":"), out _));
            // This Replace must find "R":4000.0, the crest radius of RoundTripProfile as
            // WriteToJson writes it. If that text differs, nothing is replaced and the read
            // succeeds.
            Assert.False(ReadJsonFile.TextToVce(vText.Replace("\"R\":4000.0", "\"R\":\"abc\""), out _));

            SameValues(pce, pFile);
            SameValues(pce, pRead);
            SameValues(vce, vFile);
            SameValues(vce, vRead);
            Assert.Contains(pRead, p => p.Kind == Kind_pc.A && p.l_r == -1);
            Assert.Contains(vRead, v => v.Kind_vce == Kind_vce.Depression);
        }

        [Fact]
        public void CenterLinePages_ShowAndDelete()
        {
            TestFolder.Use();
            // Ini reads these lists from the shared centerline_unit. V_cef is given out of mileage
            // order, and the page is expected to show it sorted.
            PublicResource.centerline_unit = new CenterLine_Unit
            {
                P_jdf = new List<Plane_jd> { new Plane_jd { Name = "JD1", X = 1, Y = 2, R = 300 }, new Plane_jd { Name = "JD2", X = 3, Y = 4, R = 250 } },
                P_cef = RoundTripAlignment(),
                V_cef = new List<Vertical_ce> { new Vertical_ce { Mileage = 500, h = 3, K = 1 }, new Vertical_ce { Mileage = 0, h = 1 }, new Vertical_ce { Mileage = 250, h = 2, K = -1 } },
            };
            var messages = new List<string>();

            var plane = new CenterLinePPageBLL();
            plane.MessageBoxBroadCastEvent += (s, m) => messages.Add(m);
            plane.Ini(true);
            // 12 elements, the end marker (Ls = 0) is not shown
            Assert.Equal(12, plane.Oplance_ce_Showing.Count);
            Assert.Equal(new[] { Kind_pcs.直线, Kind_pcs.缓和曲线, Kind_pcs.曲线 }, plane.Oplance_ce_Showing.Take(3).Select(r => r.Kind_show).ToArray());
            Assert.Equal(Line_R.Left, plane.Oplance_ce_Showing[8].Line_R);
            Assert.Equal(new[] { "JD1", "JD2" }, plane.Oplane_Jdf.Select(j => j.Name));

            // Row 3 is the spiral 400→200.
            var row = plane.Oplance_ce_Showing[3];
            plane.Selection_ce2 = row;
            plane.Delete_pce();
            Assert.Equal(11, plane.Oplance_ce_Showing.Count);
            Assert.DoesNotContain(row, plane.Oplance_ce_Showing);
            plane.Selection_jd = plane.Oplane_Jdf[0];
            plane.Delete_pjd();
            Assert.Equal(new[] { "JD2" }, plane.Oplane_Jdf.Select(j => j.Name));

            // nothing selected: the confirmation box; "no" keeps everything, "yes" clears all
            plane.Selection_jd = null;
            // The timer must be running before Delete_pjd, because the confirmation box is modal
            // and the call does not return until it is answered.
            AnswerConfirm(false);
            plane.Delete_pjd();
            Assert.Single(plane.Oplane_Jdf);
            plane.Selection_ce2 = null;
            AnswerConfirm(true);
            plane.Delete_pce();
            Assert.Empty(plane.Oplance_ce_Showing);
            // There is one message per delete call, in call order; the third comes from the delete
            // answered "no".
            Assert.Equal(new[] { "删除成功!", "删除成功!", "请选择需要删除的信息!", "删除成功!" }, messages);

            var height = new CenterLineHPageBLL();
            height.Ini();
            Assert.Equal(new double[] { 0, 250, 500 }, height.Vertical_Cefs.Select(v => v.Mileage));
            // Kind comes from K: −1 and the default 0 give Depression, and 1 gives Ridge.
            Assert.Equal(new[] { Kind_vce.Depression, Kind_vce.Depression, Kind_vce.Ridge }, height.Vertical_Cefs.Select(v => v.Kind_vce).ToArray());
            height.Selection_ve = height.Vertical_Cefs[1];
            height.Delete_vce();
            Assert.Equal(new double[] { 0, 500 }, height.Vertical_Cefs.Select(v => v.Mileage));
        }

        /// <summary>Element index in RoundTripAlignment: 0 line, 1 right spiral entering (∞→400), 2 right arc 400,
        /// 3 right spiral between radii (400→200), 5 right spiral leaving (200→∞), 8 left arc 300,
        /// 9 left spiral between radii (300→600), 10 left spiral leaving (600→∞), 11 last line.</summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(5)]
        [InlineData(8)]
        [InlineData(9)]
        [InlineData(10)]
        [InlineData(11)]
        public void RoundTrip_NezToMileageOffsetHeight(int element)
        {
            List<Plane_ce> pce = RoundTripAlignment();
            List<Vertical_ce> vce = RoundTripProfile();
            // f = 0 and f = 1 put the point exactly on the boundaries between elements.
            foreach (double f in new[] { 0, 0.3, 0.7, 1 })
            {
                double m = pce[element].Mileage + f * pce[element].Ls;
                // Offsets of −6, −3, 0, 3 and 6 m to the side, and heights of −1, 3.5 and 8 m
                // above the profile.
                for (double xs = -6; xs <= 6; xs += 3)
                {
                    for (double ys = -1; ys <= 8; ys += 4.5)
                    {
                        Curve_element_calculation.Get_NEZ(pce, vce, m, xs, ys, out double X, out double Y, out double Z);
                        double[] first = null;
                        // the incoming mileage may only speed the search: the same answer from any start
                        foreach (double hint in new[] { m, 0, 1e6 })
                        {
                            double mm = hint;
                            Assert.True(Curve_element_calculation.CoordsToMileage_Index_00(pce, X, Y, out double x0, out double y0, out double co, out double sita, out int index, ref mm));
                            Assert.True(Curve_element_calculation.MileageToHeight_Index_1(vce, mm, out _, out double h0));
                            // The offset back from the foot point (x0, y0) is the component along
                            // (−sita, co). That is the normal n = (−sin, cos) of the class header
                            // when co and sita are the cosine and sine of the azimuth there.
                            double xsBack = -sita * (X - x0) + co * (Y - y0);
                            Assert.True(Math.Abs(mm - m) < 1e-3 && Math.Abs(xsBack - xs) < 1e-3 && Math.Abs(Z - h0 - ys) < 1e-3,
                                $"element {element} m {m} xs {xs} ys {ys}: got m {mm} xs {xsBack} ys {Z - h0}");
                            // All outputs, the index included, must be exactly equal whatever
                            // mileage the search starts from.
                            var answer = new[] { mm, x0, y0, co, sita, index };
                            if (first == null) first = answer;
                            Assert.Equal(first, answer);
                        }
                    }
                }
            }
        }

        [Fact]
        public void CoordsToMileage_BeforeStartOrAfterEnd_False()
        {
            List<Plane_ce> pce = RoundTripAlignment();
            var none = new List<Vertical_ce>();
            // The last item is the end element appended by Plane_ce_generate; the parts add up to
            // 1000 + 450 = 1450.
            double start = pce[0].Mileage, end = pce[pce.Count - 1].Mileage;
            // 1 m beyond either end on the extended tangent, 2 m to the side; and a point exactly abreast of the start
            Curve_element_calculation.Get_NEZ(pce, none, start - 1, 2, 0, out double bx, out double by, out _);
            Curve_element_calculation.Get_NEZ(pce, none, end + 1, -2, 0, out double ax, out double ay, out _);
            Curve_element_calculation.Get_NEZ(pce, none, start, 3, 0, out double sx, out double sy, out _);
            foreach (double hint in new[] { start, end })
            {
                double m = hint;
                Assert.False(Curve_element_calculation.CoordsToMileage_Index_00(pce, bx, by, out _, out _, out _, out _, out _, ref m));
                Assert.False(Curve_element_calculation.CoordsToMileage_Index_00(pce, ax, ay, out _, out _, out _, out _, out _, ref m));
                // A point beside the very start still counts as on the alignment, at mileage start
                // and element 0.
                Assert.True(Curve_element_calculation.CoordsToMileage_Index_00(pce, sx, sy, out _, out _, out _, out _, out int index, ref m));
                Assert.Equal(start, m, 6);
                Assert.Equal(0, index);
            }
        }

        #region helpers

        /// <summary>
        /// Line, right spiral ∞→400, arc 400, spiral 400→200, arc 200, spiral 200→∞, line, left spiral ∞→300, arc 300,
        /// spiral 300→600, spiral 600→∞, line; starting at mileage 1000, (500, 800), azimuth 5.9 rad (crossing north).
        /// Start points by Simpson integration of the heading A0 ± (s/R1 + (1/R2 − 1/R1)·s²/2L), through Plane_ce_generate.
        /// </summary>
        private static List<Plane_ce> RoundTripAlignment()
        {
            // Each part is kind, length, start radius, end radius and side (+1 right, −1 left). A
            // radius of 0 is taken as curvature 0 below.
            var parts = new (Kind_pc kind, double ls, double r1, double r2, int lr)[]
            {
                (Kind_pc.L, 50, 0, 0, 1), (Kind_pc.A, 40, 0, 400, 1), (Kind_pc.C, 30, 400, 400, 1), (Kind_pc.A, 30, 400, 200, 1),
                (Kind_pc.C, 30, 200, 200, 1), (Kind_pc.A, 40, 200, 0, 1), (Kind_pc.L, 30, 0, 0, 1), (Kind_pc.A, 40, 0, 300, -1),
                (Kind_pc.C, 40, 300, 300, -1), (Kind_pc.A, 30, 300, 600, -1), (Kind_pc.A, 40, 600, 0, -1), (Kind_pc.L, 50, 0, 0, 1),
            };
            var list = new List<Plane_ce>();
            double x = 500, y = 800, a = 5.9, mileage = 1000;
            foreach (var p in parts)
            {
                list.Add(new Plane_ce
                {
                    Kind = p.kind, Mileage = mileage, X = x, Y = y, Azimuthan = a, Ls = p.ls, l_r = p.lr,
                    R1 = p.r1, R2 = p.r2, R = p.kind == Kind_pc.C ? p.r1 : 0,
                });
                double k1 = p.r1 == 0 ? 0 : 1 / p.r1, k2 = p.r2 == 0 ? 0 : 1 / p.r2, a0 = a, ls = p.ls;
                // Heading along the part: the curvature k1 + (k2 − k1)·s/ls changes linearly as on
                // a clothoid, and stays constant on an arc (k1 = k2). With l_r = +1 the azimuth
                // grows, a right turn in the X-north, Y-east frame. For example, the first spiral
                // turns 40/(2·400) = 0.05 rad.
                Func<double, double> th = s => a0 + p.lr * (k1 * s + (k2 - k1) * s * s / (2 * ls));
                // Simpson's rule needs an even number of intervals.
                const int n = 400;
                for (int i = 0; i <= n; i++)
                {
                    // Simpson weights 1, 4, 2, …, 4, 1 times h/3, with h = ls/n.
                    double w = (i == 0 || i == n ? 1 : i % 2 == 1 ? 4 : 2) * ls / n / 3;
                    x += w * Math.Cos(th(i * ls / n));
                    y += w * Math.Sin(th(i * ls / n));
                }
                // The next part starts on this one's end heading, so the parts join without a
                // kink.
                a = th(ls);
                mileage += ls;
            }
            // Plane_ce_generate then adds the end element that the tests count on.
            return ParameterAdjust.Plane_ce_generate(list);
        }

        /// <summary>PVIs (990, 50), (1150, 53.2) with a crest of R 4000, (1500, 51), through Vertical_ce_generate.</summary>
        private static List<Vertical_ce> RoundTripProfile()
        {
            // The grades are +2 % and (51 − 53.2)/350 = −0.629 %. The crest's tangent length is T
            // = 4000·0.02629/2 ≈ 52.6, so the curve runs from about 1097.4 to 1202.6.
            return ParameterAdjust.Vertical_ce_generate(new List<Vertical_ce>
            {
                new Vertical_ce { Mileage = 990, h = 50 },
                new Vertical_ce { Mileage = 1150, h = 53.2, R = 4000 },
                new Vertical_ce { Mileage = 1500, h = 51 },
            });
        }

        /// <summary>Every public number and enum of the two lists' items agree.</summary>
        private static void SameValues<T>(List<T> expected, List<T> actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                foreach (var prop in typeof(T).GetProperties())
                {
                    object e = prop.GetValue(expected[i]), a = prop.GetValue(actual[i]);
                    // Doubles are compared with a relative tolerance of 1e-9, absolute below 1. So
                    // 4000 may differ by 4e-6 after the text round trip.
                    if (e is double d)
                        Assert.True(Math.Abs(d - (double)a) <= 1e-9 * Math.Max(1, Math.Abs(d)), $"{prop.Name}[{i}]: {d} vs {a}");
                    else
                        Assert.Equal(e, a);
                }
            }
        }

        /// <summary>Answers the next DetermineBox (a modal Windows Forms dialog) from a timer on this thread.</summary>
        private static void AnswerConfirm(bool yes)
        {
            // A Forms timer ticks on this thread's message loop, which the modal box runs while it
            // is shown. So it clicks the box from inside the blocked Delete call.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form is DetermineBox box)
                    {
                        // The timer is stopped before the click, so one timer answers only one
                        // box.
                        timer.Stop();
                        timer.Dispose();
                        (yes ? box.AcceptButton : box.CancelButton).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        #endregion
    }
}
