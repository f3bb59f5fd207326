/*
 * These xUnit tests drive the section view models (element dialog, section edit page, section
 * manager window) and the geometry in DesignSection and Section_calculation. They use two fixed
 * outlines, a horseshoe and a radius-5 circle, together with generated measured points. Messages
 * collects every broadcast text from a view model. Answer clicks a modal DetermineBox from a timer
 * so that calls which block on confirmation can return. Tests that set PublicResource.WorldClass
 * or write files call TestFolder.Use first. The expected numbers come from closed-form geometry,
 * worked out in the comments above each test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JALLEREN.Tool;
using JALLEREN.UserPageBLL;
using JALLEREN.WindowPageBLL;
using Math_House;
using Newtonsoft.Json;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;
using Xunit;

namespace JALLEREN.Tests
{
    /// <summary>
    /// Several tests assign PublicResource.WorldClass.section_set, which is static, so one test's
    /// setup can be seen by the next test that reads it.
    /// </summary>
    public class SectionTests
    {
        /// <summary>
        /// Straight element of kind strlin; R keeps its default value.
        /// </summary>
        static Section_element Ln(double x1, double y1, double x2, double y2)
        {
            return new Section_element { kind = Kind_se.strlin, Start_x = x1, Start_y = y1, End_x = x2, End_y = y2 };
        }

        /// <summary>
        /// The kind defaults to cicur; Circle passes 右镶边 for its first arc.
        /// </summary>
        static Section_element Arc(double x1, double y1, double x2, double y2, double r, Kind_se kind = Kind_se.cicur)
        {
            return new Section_element { kind = kind, Start_x = x1, Start_y = y1, End_x = x2, End_y = y2, R = r };
        }

        // 马蹄形：左墙 (-4,0)→(-4,3)，拱 (-4,3)→(4,3) R=5（圆心 (0,0)，半角 α=atan(4/3)，弧长 5·2α=9.27295），右墙 (4,3)→(4,0)
        static List<Section_element> Horseshoe()
        {
            // The elements chain end to start: the wall ends at (-4,3), where the arc starts, and
            // the arc ends at (4,3), where the right wall starts.
            return new List<Section_element> { Ln(-4, 0, -4, 3), Arc(-4, 3, 4, 3, 5), Ln(4, 3, 4, 0) };
        }

        // 半径 5 的圆：右镶边大弧 (-3,-4)→(3,-4) 经拱顶，小弧 (3,-4)→(-3,-4) 经底，圆心都在 (0,0)
        static List<Section_element> Circle()
        {
            // The second arc ends at (-3,-4), where the first one starts, so this outline closes
            // on itself.
            return new List<Section_element> { Arc(-3, -4, 3, -4, 5, Kind_se.右镶边), Arc(3, -4, -3, -4, 5) };
        }

        // 马蹄形实测三点：拱顶外 0.1 与两墙外 0.1 的 y = 1 处
        static List<Tunnel_point> HorseshoePoints()
        {
            // The points are listed crown first, then right, then left, which is not outline
            // order.
            return new List<Tunnel_point>
            {
                new Tunnel_point { Xs = 0, Ys = 5.1 }, new Tunnel_point { Xs = 4.1, Ys = 1 }, new Tunnel_point { Xs = -4.1, Ys = 1 },
            };
        }

        // 圆心 (0,0)、半径 r 上自 0° 起每 0.5° 一点的整圈
        static List<Tunnel_point> FullRing(double r)
        {
            // There are 720 steps of π/360 (0.5°), covering 0° to 359.5°, so the first point is
            // not repeated at the end.
            return Enumerable.Range(0, 720).Select(i => i * Math.PI / 360)
                .Select(a => new Tunnel_point { Xs = r * Math.Cos(a), Ys = r * Math.Sin(a) }).ToList();
        }

        // 圆心 (0,0)、半径 r 上 0°…180° 每 0.5° 一点
        static List<Tunnel_point> HalfRing(double r)
        {
            // There are 361 points, so both 0° and 180° are included; the first point is at (r,0)
            // and the last is at (-r,0).
            return Enumerable.Range(0, 361).Select(i => i * Math.PI / 360)
                .Select(a => new Tunnel_point { Xs = r * Math.Cos(a), Ys = r * Math.Sin(a) }).ToList();
        }

        /// <summary>
        /// Subscribe before the call under test, because the returned list fills live as messages
        /// are broadcast.
        /// </summary>
        static List<string> Messages(NotityHelper vm)
        {
            var l = new List<string>();
            // The handler stays attached for the whole life of vm, so every later broadcast is
            // also added to l.
            vm.MessageBoxBroadCastEvent += (s, m) => l.Add(m);
            return l;
        }

        // 在测试线程上启动计时器：模态确认框弹出后点“是”或“否”
        static IDisposable Answer(bool accept)
        {
            // A WinForms timer ticks on the thread that created it. The modal box runs its own
            // message loop on that thread, so ticks still arrive while the box blocks the call.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = System.Windows.Forms.Application.OpenForms.OfType<DetermineBox>().FirstOrDefault();
                // Until the box opens, each tick does nothing and the timer keeps polling every 50
                // ms.
                if (box == null)
                    return;
                // Stop before clicking so that only one box is answered per Answer call.
                timer.Stop();
                (accept ? box.AcceptButton : box.CancelButton).PerformClick();
            };
            timer.Start();
            // The timer is returned as IDisposable so a using block ends it. If no box ever opens,
            // as on the "please select" path, it is simply disposed.
            return timer;
        }

        // ---------- 断面元对话框 ----------

        [Theory]
        [InlineData("直线", "", false, Kind_se.strlin, 0)]
        [InlineData("圆曲线", "5", false, Kind_se.cicur, 5)]
        [InlineData("圆曲线", "5", true, Kind_se.cicur2, 5)]
        public void AddSecUnit_IniChainsStart_CheckBuildsElement(string type, string r, bool over180, Kind_se kind, double R)
        {
            // Ini is given the previous element (0,0)→(-4,3), and the dialog pre-fills Start with
            // that element's end, (-4,3).
            var vm = new AddSecUnitBLL();
            vm.Ini(Ln(0, 0, -4, 3));
            Assert.Equal("-4", vm.Start_x);
            Assert.Equal("3", vm.Start_y);
            vm.End_x = "4";
            vm.End_y = "3";
            vm.Type = type;
            vm.R = r;
            vm.Isover180 = over180;
            // Check turns the text fields into vm.Sec. The three rows show "直线" → strlin with R 0,
            // an arc → cicur, and an arc with Isover180 → cicur2.
            Assert.True(vm.Check());
            // IsCanR is true only for the arc types.
            Assert.Equal(type != "直线", vm.IsCanR);
            Assert.Equal(kind, vm.Sec.kind);
            Assert.Equal(R, vm.Sec.R);
            Assert.Equal(new[] { -4.0, 3, 4, 3 }, new[] { vm.Sec.Start_x, vm.Sec.Start_y, vm.Sec.End_x, vm.Sec.End_y });
        }

        [Theory]
        [InlineData("直线", "x1", "")]
        [InlineData("圆曲线", "1", "五")]
        public void AddSecUnit_BadNumber_Broadcasts(string type, string endx, string r)
        {
            var vm = new AddSecUnitBLL();
            var msgs = Messages(vm);
            // With Ini(null) there is no previous element to chain from, so the start fields are
            // set by hand.
            vm.Ini(null);
            vm.Start_x = "0";
            vm.Start_y = "0";
            vm.End_x = endx;
            vm.End_y = "1";
            vm.Type = type;
            vm.R = r;
            // The first row has a bad End_x and the second a bad R. Either one makes Check fail
            // and broadcast exactly one format message.
            Assert.False(vm.Check());
            Assert.Equal(new[] { "请检查数据格式（应为数字）" }, msgs);
        }

        // ---------- 断面编辑页 ----------

        [Fact]
        public void SectionPage_Ini_CopiesRows_AddedRowStartsAtLastEnd()
        {
            var unit = new Section_Unit { Section_Name = "马蹄形", Sec_elementes = Horseshoe() };
            // The DesignSection that comes back is discarded; only its effect on the source
            // elements matters here, before Ini copies them.
            DesignSection.Authorize_Ds(unit.Sec_elementes);
            var vm = new SectionPageBLL();
            vm.Ini(unit);
            // Type_Ds lists end, middle and start point in that order.
            Assert.Equal("结束点,中间点,开始点", string.Join(",", vm.Type_Ds));
            Assert.Equal(3, vm.OSecEle.Count);
            Assert.Equal(5, vm.OSecEle[1].R);
            Assert.Equal(unit.Sec_elementes[1].Length, vm.OSecEle[1].Length, 1e-9);
            // The rows are copies, so editing the grid does not change the elements of the
            // Section_Unit.
            Assert.NotSame(unit.Sec_elementes[1], vm.OSecEle[1]);
            // Ini alone does not count as a change.
            Assert.False(vm.isChange);

            // 窗口把表格的行交回（OS_num 记下 3 行），再交回多一行的表格：新行的起点接上一行的终点
            vm.OSecEle = new ObservableCollection<Section_element>(vm.OSecEle);
            // The appended row sets only End. After assignment its start is taken from the
            // previous row's end, (4,0), and the larger row count sets isChange.
            var rows = new ObservableCollection<Section_element>(vm.OSecEle) { new Section_element { End_x = 0, End_y = -1 } };
            vm.OSecEle = rows;
            Assert.Equal(4, rows[3].Start_x);
            Assert.Equal(0, rows[3].Start_y);
            Assert.True(vm.isChange);
        }

        [Fact]
        public void SectionPage_Ini2_SwitchingName_UpdatesRows()
        {
            // Ini2 takes the name list and Update reads PublicResource.WorldClass.section_set,
            // which is why the global set is filled first.
            TestFolder.Use();
            var a = new Section_Unit { ID = 0, Section_Name = "马蹄形", Sec_elementes = Horseshoe() };
            var b = new Section_Unit { ID = 1, Section_Name = "圆", Sec_elementes = Circle() };
            DesignSection.Authorize_Ds(a.Sec_elementes);
            DesignSection.Authorize_Ds(b.Sec_elementes);
            PublicResource.WorldClass.section_set = new List<Section_Unit> { a, b };
            var vm = new SectionPageBLL();
            int drawn = 0;
            // _even is the redraw callback. It reads 1 after the name switch, so Ini2 itself did
            // not call it.
            vm._even = () => drawn++;
            vm.Ini2(a, new List<string> { "马蹄形", "圆" });
            Assert.Equal("马蹄形", vm.NowSecName);
            Assert.Equal(new[] { "马蹄形", "圆" }, vm.Osec);
            Assert.Equal(3, vm.OSecEle.Count);

            vm.NowSecName = "圆";                      // Update("圆")
            Assert.Equal(1, drawn);
            Assert.Equal("右镶边,cicur", string.Join(",", vm.OSecEle.Select(s => s.kind)));
            Assert.Equal(b.Sec_elementes.Select(s => s.Length), vm.OSecEle.Select(s => s.Length));

            // Updata with a list replaces the rows but leaves NowSecName alone: the Start_x values
            // come back as the horseshoe's -4, -4, 4.
            vm.Updata(a.Sec_elementes);
            Assert.Equal(new[] { -4.0, -4, 4 }, vm.OSecEle.Select(s => s.Start_x));
            Assert.Equal(a.Sec_elementes.Select(s => s.Length), vm.OSecEle.Select(s => s.Length));

            // Updata with a unit and a set also moves NowSecName to that unit's name.
            vm.Updata(b, PublicResource.WorldClass.section_set);
            Assert.Equal("圆", vm.NowSecName);
            Assert.Equal(2, vm.OSecEle.Count);
            Assert.Equal(b.Sec_elementes.Select(s => s.Length), vm.OSecEle.Select(s => s.Length));
        }

        [Theory]
        [InlineData(true, true, "删除成功!", 2)]
        [InlineData(false, true, "全部删除成功!", 0)]
        [InlineData(false, false, "请选择需要删除的信息!", 3)]
        public void SectionPage_Delete(bool selected, bool accept, string message, int left)
        {
            // The data rows give three outcomes. A selected row plus "yes" removes that row. No
            // selection plus "yes" removes every row. No selection plus "no" only broadcasts the
            // select prompt and leaves all 3 rows.
            var vm = new SectionPageBLL();
            var msgs = Messages(vm);
            vm.Ini(new Section_Unit { Sec_elementes = Horseshoe() });
            if (selected)
                vm.Selection_sec = vm.OSecEle[1];
            // Delete can block on a DetermineBox, so Answer has to be running before the call.
            using (Answer(accept))
                vm.Delete();
            Assert.Equal(new[] { message }, msgs);
            Assert.Equal(left, vm.OSecEle.Count);
            if (selected)
            {
                // Row 1 was the only element with R = 5, so its absence shows the right row went.
                Assert.DoesNotContain(vm.OSecEle, s => s.R == 5);
                using (Answer(false))
                    vm.Delete();   // 删掉的行不再算选中
                Assert.Equal("请选择需要删除的信息!", msgs.Last());
                Assert.Equal(left, vm.OSecEle.Count);
            }
        }

        // ---------- 断面管理窗 ----------

        [Fact]
        public void EditSection_AddSec_TakesFirstFreeId_WithEmptySection()
        {
            // IDs 0 and 2 are taken, so AddSec should fill the gap with 1; the set lists C first
            // to show that order in the set is not what matters.
            TestFolder.Use();
            PublicResource.WorldClass.section_set = new List<Section_Unit>
            {
                new Section_Unit { ID = 2, Section_Name = "C" }, new Section_Unit { ID = 0, Section_Name = "A" },
            };
            var vm = new EditSectionBLL();
            vm.Ini();
            // The names come out A, C even though section_set lists C before A.
            Assert.Equal(new[] { "A", "C" }, vm.SectionName_Ds);
            vm.AddSec("B");
            var n = vm.OSU.Last();
            Assert.Equal(1, n.ID);
            // The new unit is the same instance in both vm.OSU and the global set.
            Assert.Contains(n, PublicResource.WorldClass.section_set);
            // B is appended at the end and the list is not re-sorted.
            Assert.Equal(new[] { "A", "C", "B" }, vm.SectionName_Ds);
            int index = 0;
            // A new section has no elements, so locating the point (0,0) against its Ds fails.
            Assert.False(Section_calculation.Getds_Index_0(n.Ds, 0, 0, 1, 1, ref index, out double d, out double xe));
            vm.AddSec("D");
            // With 0, 1 and 2 taken, the next free ID is 3.
            Assert.Equal(3, vm.OSU.Last().ID);
        }

        [Fact]
        public void EditSection_DeleteSec_FirstRefused_OthersAfterConfirm()
        {
            TestFolder.Use();
            PublicResource.WorldClass.section_set = new List<Section_Unit>
            {
                new Section_Unit { ID = 0, Section_Name = "A" }, new Section_Unit { ID = 1, Section_Name = "B" },
            };
            var vm = new EditSectionBLL();
            var msgs = Messages(vm);
            vm.Ini();
            vm.Selection_su = vm.OSU[0];
            // The first section is refused with a message and no confirmation box, so no Answer is
            // needed.
            vm.DeleteSec();
            Assert.Equal(new[] { "首断面为预设断面只能修改，无法删除" }, msgs);

            vm.Selection_su = vm.OSU[1];
            // Answering "no" leaves the global set unchanged; answering "yes" removes B from both
            // the set and the name list.
            using (Answer(false))
                vm.DeleteSec();
            Assert.Equal(2, PublicResource.WorldClass.section_set.Count);
            using (Answer(true))
                vm.DeleteSec();
            Assert.Equal(new[] { "A" }, PublicResource.WorldClass.section_set.Select(s => s.Section_Name));
            Assert.Equal(new[] { "A" }, vm.SectionName_Ds);
        }

        [Fact]
        public void EditSection_Save_RefusesDuplicateName_ElseWritesAndProjectsFollow()
        {
            TestFolder.Use();
            // The file that Save writes and DecodeSectionSet reads.
            string path = PublicResource.ParameterPath + "SectionSet.tou";
            var old = new Section_Unit { ID = 1, Section_Name = "圆", Sec_elementes = new List<Section_element>() };
            // The project holds a separate ID-1 unit named 圆; after saving, this entry should
            // point to the edited instance from vm.OSU.
            PublicResource.WorldClass.project_set.Add(new Project
            {
                Project_Name = "P",
                SectionSet_units = new List<SectionSet_Unit> { new SectionSet_Unit { section_set_unit = old } },
            });
            PublicResource.WorldClass.section_set = new List<Section_Unit>
            {
                new Section_Unit { ID = 0, Section_Name = "马蹄形", Sec_elementes = Horseshoe() },
                new Section_Unit { ID = 1, Section_Name = "圆", Sec_elementes = Circle() },
            };
            var vm = new EditSectionBLL();
            var msgs = Messages(vm);
            vm.Ini();
            // Renaming the second unit to the first one's name makes Save refuse the change,
            // broadcast the conflict and write no file.
            vm.OSU[1].Section_Name = "马蹄形";
            vm.Save();
            Assert.Equal(new[] { "保存失败，原因：命名冲突：马蹄形" }, msgs);
            Assert.False(File.Exists(path));

            vm.OSU[1].Section_Name = "圆";
            vm.Save();
            // A successful save adds no message, so the conflict message is still the only one.
            Assert.Single(msgs);
            Assert.Same(vm.OSU[1], PublicResource.WorldClass.project_set[0].SectionSet_units[0].section_set_unit);
            // Reading the file back replaces section_set, which checks what Save wrote: both names
            // and the circle's two elements.
            PublicResource.DecodeSectionSet(path);
            Assert.Equal(new[] { "马蹄形", "圆" }, PublicResource.WorldClass.section_set.Select(s => s.Section_Name));
            Assert.Equal(2, PublicResource.WorldClass.section_set[1].Sec_elementes.Count);
        }

        // ---------- 断面文件 ----------

        [Fact]
        public void Sec_check_HalfCircle_GetsItsCentreAndLength()
        {
            // 弦长正好 2R（算出来略大于 2R）
            var se = new Section_element { kind = Kind_se.cicur, Start_x = 0, Start_y = -0.95, End_x = 0, End_y = 5.15, R = 3.05 };
            // The chord from y -0.95 to 5.15 is 6.1, which equals 2R = 6.1, though in floating
            // point it comes out slightly larger. Sec_check must still give the midpoint (0,2.1)
            // as centre and the half-circle length 3.05π.
            JALLEREN.Module.ParameterAdjust.Sec_check(se);
            Assert.Equal(0, se.Center_x, 9);
            Assert.Equal(2.1, se.Center_y, 9);
            Assert.Equal(Math.PI * 3.05, se.Length, 9);
        }

        [Fact]
        public void ReadJsonFile_JsonToInputSec_And_TextToSection()
        {
            string root = TestFolder.Use();
            var secs = Circle();
            DesignSection.Authorize_Ds(secs);
            string text = JsonConvert.SerializeObject(secs);
            string path = Path.Combine(root, "sec.json");
            File.WriteAllText(path, text);

            // "SEC" is the type tag that has to match; the same file read with "XYZ" returns
            // false.
            Assert.True(ReadJsonFile.JsonToInput(path, "SEC", out var jd, out var pce, out var vce, out var read));
            // Both the file path and the raw-text path must rebuild the kinds, coordinates, radii
            // and the derived Length.
            Assert.True(ReadJsonFile.TextToSection(text, out var read2));
            foreach (var l in new[] { read, read2 })
            {
                Assert.Equal("右镶边,cicur", string.Join(",", l.Select(s => s.kind)));
                Assert.Equal(new[] { -3.0, 3 }, l.Select(s => s.Start_x));
                Assert.Equal(new[] { -4.0, -4 }, l.Select(s => s.End_y));
                Assert.Equal(secs[0].Length, l[0].Length, 1e-9);
                Assert.Equal(5, l[1].R);
            }
            Assert.False(ReadJsonFile.JsonToInput(path, "XYZ", out jd, out pce, out vce, out read));
            Assert.False(ReadJsonFile.TextToSection("{不是断面", out read2));
            // Newtonsoft writes the double 5 as 5.0, so this replacement turns R into a
            // non-numeric string and the parse must fail.
            Assert.False(ReadJsonFile.TextToSection(text.Replace("\"R\":5.0", "\"R\":\"五\""), out read2));
        }

        // ---------- 设计断面 ----------

        // 马蹄形面积：矩形 8×3=24 加弓形 R²/2·(2α−sin2α)=12.5·(1.854590−0.96)=11.182380，共 35.182380；
        // h0=1 去掉 8，h0=4 只剩 y>4 的弓形（半角 β=acos0.8，12.5·(2β−0.96)=4.087528，弧长 10β=6.435011）。
        // 周长：两墙各 3−h0 加拱 9.272952。实测折线 (-4.1,1)→(0,5.1)→(4.1,1) 两段各 4.1√2，h0=0 时两端再各落 1 到 y=0，h0=4 时各剩 1.1√2。
        [Theory]
        [InlineData(0, 35.182380, 15.272952, 13.596551)]
        [InlineData(1, 27.182380, 13.272952, 11.596551)]
        [InlineData(4, 4.087528, 6.435011, 3.111270)]
        public void Horseshoe_AreaAndPerimeterAbove(double h0, double area, double length, double measured)
        {
            // Area is taken from the built DesignSection, but Get_Perimeter takes the raw elements
            // and measured points. l is the design outline above h0 and l1 is the measured
            // polyline.
            var ds = DesignSection.Authorize_Ds(Horseshoe());
            Assert.Equal(area, Section_calculation.Get_DesignArea_up(ds, h0), 1e-5);
            var tps = HorseshoePoints();
            Section_calculation.Get_Perimeter(Horseshoe(), tps, h0, out double l, out double l1);
            Assert.Equal(length, l, 1e-5);
            Assert.Equal(measured, l1, 1e-5);
        }

        [Fact]
        public void Focus_IsCentroidOfEnclosedArea()
        {
            // 马蹄形：形心 y =（24·1.5 + 弓形矩 2/3·R³sin³α = 2/3·125·0.512 = 42.6667）/ 35.182380 = 2.235968
            var ds = DesignSection.Authorize_Ds(Horseshoe());
            // The horseshoe is symmetric about x = 0, so Focus_X is 0; Authorize_Ds also fills the
            // arc's centre at (0,0).
            Assert.Equal(0, ds.Focus_X, 1e-9);
            Assert.Equal(2.235968, ds.Focus_Y, 1e-5);
            Assert.Equal(new[] { 0.0, 0 }, new[] { Math.Round(ds.Elements[1].Center_x, 9), Math.Round(ds.Elements[1].Center_y, 9) });
            // 圆：形心在圆心，y≥0 的面积 12.5π，长度 5π
            var c = DesignSection.Authorize_Ds(Circle());
            Assert.Equal(0, c.Focus_X, 1e-9);
            Assert.Equal(0, c.Focus_Y, 1e-9);
            Assert.Equal(12.5 * Math.PI, Section_calculation.Get_DesignArea_up(c, 0), 1e-9);
            // With no measured points, the measured length l1 is 0.
            Section_calculation.Get_Perimeter(Circle(), new List<Tunnel_point>(), 0, out double l, out double l1);
            Assert.Equal(5 * Math.PI, l, 1e-9);
            Assert.Equal(0, l1);
        }

        // 马蹄形 xe：左墙 3，拱顶在拱上 5α=4.636476 处（xe=7.636476），右墙 y=1 处 xe=3+9.272952+2。
        // 圆 xe 自 (-3,-4)（方位 π+atan(4/3)）顺时针：拱顶 5·(π/2+0.927295)=12.490458，底 5·(2π−asin0.6)=28.198421
        [Theory]
        [InlineData(false, 0, 5.1, true, 0.1, 1, 7.636476)]
        [InlineData(false, 0, 4.9, true, -0.1, 1, 7.636476)]
        [InlineData(false, -4.1, 1.5, true, 0.1, 0, 1.5)]
        [InlineData(false, -3.9, 1.5, true, -0.1, 0, 1.5)]
        [InlineData(false, 4.1, 1, true, 0.1, 2, 14.272952)]
        [InlineData(false, 0, 5.6, false, 0.6, 1, 7.636476)]
        [InlineData(false, 0, 4.4, false, -0.6, 1, 7.636476)]
        [InlineData(true, 0, 5.1, true, 0.1, 0, 12.490458)]
        [InlineData(true, 0, -4.9, true, -0.1, 1, 28.198421)]
        [InlineData(true, 0, 0.5, false, -4.5, 0, 12.490458)]
        public void Getds_Index_0_SignedDistanceAlongOutline(bool circle, double x, double y, bool ok, double d, int index, double xe)
        {
            // i starts at -1 and is returned as the index of the element the point was matched to.
            // For example, (4.1,1) lands on the right wall, index 2, with xe = 3 + 9.272952 + 2.
            var ds = DesignSection.Authorize_Ds(circle ? Circle() : Horseshoe());
            int i = -1;
            // With both limits at 0.5, offsets of ±0.1 are accepted and ±0.6 is refused, and so is
            // the circle centre at 4.5. Even when the call returns false, d, the index and xe are
            // still set: positive outside, negative inside.
            Assert.Equal(ok, Section_calculation.Getds_Index_0(ds, x, y, 0.5, 0.5, ref i, out double dd, out double xxe));
            Assert.Equal(d, dd, 1e-6);
            Assert.Equal(index, i);
            Assert.Equal(xe, xxe, 1e-5);
        }

        // 实测点在圆外 0.1：S1≈π(5.1²−5²)/2=1.586504，S2≈0，S≈12.5π+S1；圆内 0.1：S2≈−π(5²−4.9²)/2=−1.555088。
        // （每 0.5° 一点的折线比圆弧少约 r²/2·π·δ²/6 ≈ 5e-4 的面积）。长度：设计 5π，实测≈5.1π / 4.9π（折线差不到 1e-4）
        [Theory]
        [InlineData(5.1, 1.586504, 0)]
        [InlineData(4.9, 0, -1.555088)]
        public void ActualArea_AndPerimeter_HalfAnnulus(double r, double s1, double s2)
        {
            // Reversed, the ring runs from (-r,0) over the top to (r,0), the same way the circle's
            // first arc goes over the crown.
            var tps = HalfRing(r);
            tps.Reverse();
            // S is the total area above h0, S1 the overbreak (positive) and S2 the underbreak
            // (negative).
            Section_calculation.Get_ActualArea(Circle(), tps, out double S, out double S1, out double S2, 0);
            Assert.Equal(s1, S1, 1e-3);
            Assert.Equal(s2, S2, 1e-3);
            Assert.Equal(12.5 * Math.PI + s1 + s2, S, 1e-3);
            Section_calculation.Get_Perimeter(Circle(), tps, 0, out double l, out double l1);
            Assert.Equal(5 * Math.PI, l, 1e-9);
            Assert.Equal(r * Math.PI, l1, 1e-3);
        }

        // 设计为 2×2 的框（左墙、顶、右墙），实测为右移 0.5 的同样的框：交集 1.5×(2−h0)，
        // 超挖 = 欠挖 = 0.5×(2−h0)，S = 设计面积
        [Theory]
        [InlineData(0, 4, 1)]
        [InlineData(1, 2, 0.5)]
        public void ActualArea_OverAndUnderbreak_Together(double h0, double s, double s1)
        {
            var box = new List<Section_element> { Ln(0, 0, 0, 2), Ln(0, 2, 2, 2), Ln(2, 2, 2, 0) };
            // The four corners are listed out of outline order, yet the expected values are those
            // of the shifted box. For example, at h0 = 0: S = 4 and overbreak 0.5×2 = 1.
            var tps = new List<Tunnel_point>
            {
                new Tunnel_point { Xs = 2.5, Ys = 2 }, new Tunnel_point { Xs = 0.5, Ys = 0 },
                new Tunnel_point { Xs = 2.5, Ys = 0 }, new Tunnel_point { Xs = 0.5, Ys = 2 },
            };
            Section_calculation.Get_ActualArea(box, tps, out double S, out double S1, out double S2, h0);
            Assert.Equal(s, S, 1e-9);
            Assert.Equal(s1, S1, 1e-9);
            Assert.Equal(-s1, S2, 1e-9);
        }

        // 2×2 的框，实测点都在框外 0.1，只取 y ≥ h0 = 0.8 的点（两端最低在 y = 1）：实测轮廓两端落到 h0，
        // S = 2.2×1.3 = 2.86 = 设计 2×1.2 + 超挖 0.46，没有欠挖；实测长度 0.2 + 1.1 + 2.2 + 1.1 + 0.2 = 4.8
        [Fact]
        public void ActualArea_PointsAllOutside_AboveAnH0InsideTheScan_NoUnderbreak()
        {
            var box = new List<Section_element> { Ln(0, 0, 0, 2), Ln(0, 2, 2, 2), Ln(2, 2, 2, 0) };
            // Seven x,y pairs going up the left side, across the top and down the right side.
            double[] xy = { -0.1, 1, -0.1, 1.5, -0.1, 2.1, 1, 2.1, 2.1, 2.1, 2.1, 1.5, 2.1, 1 };
            var tps = Enumerable.Range(0, xy.Length / 2).Select(i => new Tunnel_point { Xs = xy[2 * i], Ys = xy[2 * i + 1] }).ToList();
            Section_calculation.Get_ActualArea(box, tps, out double S, out double S1, out double S2, 0.8);
            Assert.Equal(new[] { 2.86, 0.46, 0 }, new[] { S, S1, S2 }.Select(v => Math.Round(v, 9)));
            Section_calculation.Get_Perimeter(box, tps, 0.8, out double l, out double l1);
            // Design length above 0.8 is the two walls at 1.2 each plus the top of 2, which gives
            // 4.4.
            Assert.Equal(4.4, l, 9);
            Assert.Equal(4.8, l1, 9);
        }

        // 圆（首尾接于 (-3,-4)），h0 = -6 在接点之下：实测为 r = 4.9 每 0.5° 一点的整圈，接点两侧的邻点直接相连，
        // 即 720 边形：长度 720·9.8·sin0.25° = 30.787510，面积 360·4.9²·sin0.5° = 75.428682，欠挖 = 其减 25π
        [Fact]
        public void ActualArea_AndPerimeter_ClosedDesign_H0BelowJunction_RingHasNoDrops()
        {
            var tps = FullRing(4.9);
            Section_calculation.Get_ActualArea(Circle(), tps, out double S, out double S1, out double S2, -6);
            // The underbreak is 75.428682 − 25π = −3.111134, and all of the ring is inside, so
            // there is no overbreak.
            Assert.Equal(new[] { 75.428682, 0, -3.111134 }, new[] { S, S1, S2 }.Select(v => Math.Round(v, 6)));
            Section_calculation.Get_Perimeter(Circle(), tps, -6, out double l, out double l1);
            Assert.Equal(30.787510, l1, 6);
        }

        // 首尾相接的设计轮廓有部分在 h0 之下（调用者只留 y ≥ h0 的点）：实测环在该部分断开，两端落到 h0，不计横跨缺口的弦。
        // 马蹄形以仰拱 (4,0)→(-4,0) R=5（圆心 (0,3)）闭合、h0 = 0：仰拱全在 h0 之下，与不闭合的马蹄形同值；
        // 圆只留 r = 4.9 整圈中 y ≥ -4.5 的 627 点：底部缺口两端落到 -4.5 并沿其闭合，欠挖 = S − 设计面积 77.071669
        [Theory]
        [InlineData(false, 0, 13.596551, 25.010000, 0.220068, -10.392448)]
        [InlineData(true, -4.5, 26.780841, 74.385981, 0, -2.685687)]
        public void ActualArea_AndPerimeter_ClosedDesign_PartBelowH0_RingOpensThere(bool circle, double h0, double length, double s, double s1, double s2)
        {
            // For the horseshoe, the closing invert arc runs from (4,0) to (-4,0), joining the
            // right wall's end back to the left wall's start.
            var secs = circle ? Circle() : Horseshoe().Concat(new[] { Arc(4, 0, -4, 0, 5) }).ToList();
            var tps = circle ? FullRing(4.9).Where(p => p.Ys >= h0).ToList() : HorseshoePoints();
            Section_calculation.Get_ActualArea(secs, tps, out double S, out double S1, out double S2, h0);
            Assert.Equal(new[] { s, s1, s2 }, new[] { S, S1, S2 }.Select(v => Math.Round(v, 6)));
            Section_calculation.Get_Perimeter(secs, tps, h0, out double l, out double l1);
            // Only the measured length is checked here; the design length is already covered by
            // the earlier tests.
            Assert.Equal(length, l1, 6);
        }

        [Fact]
        public void Get_Ls1_PairsEachPointWithItsFoot()
        {
            var ds = DesignSection.Authorize_Ds(Circle());
            var tps = HalfRing(5.1);
            // Get_Ls1 returns one pair per measured point, in the same order.
            var pairs = Section_calculation.Get_Ls1(ds, tps);
            Assert.Equal(tps.Count, pairs.Count);
            // The test checks every 45th point, that is, every 22.5° from 0° to 180°.
            for (int i = 0; i < tps.Count; i += 45)
            {
                double a = i * Math.PI / 360;
                Assert.Equal(new[] { tps[i].Xs, tps[i].Ys }, new[] { pairs[i].X1, pairs[i].Y1 });
                Assert.Equal(5 * Math.Cos(a), pairs[i].X2, 1e-9);
                Assert.Equal(5 * Math.Sin(a), pairs[i].Y2, 1e-9);
                // Each foot lies at the same angle on radius 5, so ds is 5.1 − 5 = 0.1.
                Assert.Equal(0.1, pairs[i].ds, 1e-9);
            }
        }

        [Fact]
        public void SaveSectionSet_DecodeSectionSet_RebuildsDs()
        {
            TestFolder.Use();
            PublicResource.WorldClass.section_set = new List<Section_Unit>
            {
                new Section_Unit { ID = 0, Section_Name = "马蹄形", Sec_elementes = Horseshoe() },
                new Section_Unit { ID = 1, Section_Name = "圆", Sec_elementes = Circle() },
            };
            foreach (var su in PublicResource.WorldClass.section_set)
                su.Ds = DesignSection.Authorize_Ds(su.Sec_elementes);
            PublicResource.SaveSectionSet();
            // section_set is cleared so that everything checked below comes from the file alone.
            PublicResource.WorldClass.section_set = null;
            PublicResource.DecodeSectionSet(PublicResource.ParameterPath + "SectionSet.tou");

            var set = PublicResource.WorldClass.section_set;
            // The decoded Ds must give the same centroid and area as those computed directly from
            // the elements in the earlier tests.
            Assert.Equal(2.235968, set[0].Ds.Focus_Y, 1e-5);
            Assert.Equal(0, set[0].Ds.Focus_X, 1e-9);
            Assert.Equal(35.182380, Section_calculation.Get_DesignArea_up(set[0].Ds, 0), 1e-5);
            Assert.Equal(0, set[1].Ds.Focus_Y, 1e-9);
            Assert.Equal(12.5 * Math.PI, Section_calculation.Get_DesignArea_up(set[1].Ds, 0), 1e-9);
        }
    }
}
