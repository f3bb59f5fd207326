/*
 * Tests project persistence and the project pages. A shared sample project is saved through
 * PublicResource into Project.tou and decoded back. The tests compare the result as Json text,
 * damage one Json path and expect decoding to throw, build the navigation trees and check their
 * button routes, and drive the period, task, angle, result and report page logic. State passes
 * through static members of PublicResource (WorldClass, project_now, task_now, Setting,
 * Sec_Default), so each test sets what it reads before reading it. Tests that touch files call
 * TestFolder.Use first.
 */
using System.Collections.Generic;
using System.Linq;
using JALLEREN.Module;
using JALLEREN.UserPageBLL;
using JALLEREN.WindowPageBLL;
using Math_House;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// The list holds ID 2 before ID 1. This lets the tests tell consumers that keep list order
        /// (the tree, EditPeriodBLL, TaskManagerBLL) from PeriodPageBLL, whose PeriodName_Ds lists
        /// 上台阶 first.
        /// </summary>
        static Period_Model TwoPeriods()
        {
            return new Period_Model
            {
                Model_Name = "上下台阶",
                Time = 20260101,
                Periods = new List<Period>
                {
                    new Period { ID = 2, Period_Name = "下台阶", Period_Mean = "二期" },
                    new Period { ID = 1, Period_Name = "上台阶", Period_Mean = "一期" },
                }
            };
        }

        /// <summary>
        /// Every call builds a new project and a new period model, so two calls share no objects.
        /// The section setting and task T1 point at Periods[1] (ID 1), and T2 points at Periods[0]
        /// (ID 2). The tree and period-filter assertions below depend on this split.
        /// </summary>
        static Project SampleProject()
        {
            var pm = TwoPeriods();
            var section = new Section_Unit { ID = 0, Section_Name = "S1", Sec_elementes = new List<Section_element> { new Section_element { Start_x = -5, End_x = -5, End_y = 4 } } };
            ParameterAdjust.Sec_check(section.Sec_elementes[0]);
            return new Project
            {
                ID = 7,
                Project_Name = "一号隧道",
                CreatTime = "2026-12-10",
                PeriodModel = pm,
                centerLine_Now = new CenterLine_Unit
                {
                    CenterLine_Name = "主线",
                    P_cef = new List<Plane_ce> { new Plane_ce { Kind = Kind_pc.L, X = 100, Y = 200, Ls = 50, Mileage = 1000, La_cos = 1 } },
                    V_cef = new List<Vertical_ce> { new Vertical_ce { Mileage = 1000, h = 10, K = -1, Kind_vce = Kind_vce.Depression } },
                },
                SectionSet_units = new List<SectionSet_Unit> { new SectionSet_Unit { ID = 1, StartM = 1000, EndM = 1050, period = pm.Periods[1], section_set_unit = section } },
                Task_Set = new List<PTask>
                {
                    new PTask { Task_ID = 1, Task_Name = "T1", Project_Name = "一号隧道", period = pm.Periods[1], StartM = 1000, EndM = 1010, CloudData_Road = "a.fls", ResultData_Road = "a.cqw", CreatTime = "x", Task_progress = new Progress_Message { FlsSaveRoad = "1.fls", AnalysisData1Road = "1.xyz" } },
                    new PTask { Task_ID = 2, Task_Name = "T2", Project_Name = "一号隧道", period = pm.Periods[0], StartM = 1010, EndM = 1020, CloudData_Road = "b.fls", ResultData_Road = "b.cqw", CreatTime = "y", Task_progress = new Progress_Message { FlsSaveRoad = "2.fls", AnalysisData1Road = "2.xyz" } },
                }
            };
        }

        [Fact]
        public void ProjectSet_IsSavedAndDecodedEqual_AndATaskUpdateIsStored()
        {
            TestFolder.Use();
            var p = SampleProject();
            var second = SampleProject();
            second.Project_Name = "二号隧道";
            // The whole list is replaced, and SaveProjectSet writes this list.
            PublicResource.WorldClass.project_set = new List<Project> { p, second };
            PublicResource.SaveProjectSet();
            // Each decode replaces WorldClass.project_set, so every check below reads what was
            // last written to disk.
            PublicResource.DecodeProjectSet(PublicResource.ParameterPath + "Project.tou");

            var back = PublicResource.WorldClass.project_set[0];
            // Comparing the serialized text checks every nested field (tasks, periods, centre
            // line, section elements) in one assertion.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(p), Newtonsoft.Json.JsonConvert.SerializeObject(back));

            // second is the in-memory object, not the decoded one. After
            // SaveProjectSet_UpdateProject the file must still list both projects in their old
            // order, and the second must now hold three tasks.
            second.Task_Set.Add(new PTask { Task_ID = 3, Task_Name = "T3", Project_Name = "二号隧道", period = second.PeriodModel.Periods[1] });
            PublicResource.SaveProjectSet_UpdateProject(second);
            PublicResource.DecodeProjectSet(PublicResource.ParameterPath + "Project.tou");
            Assert.Equal(new[] { "一号隧道", "二号隧道" }, PublicResource.WorldClass.project_set.Select(x => x.Project_Name));
            Assert.Equal(3, PublicResource.WorldClass.project_set[1].Task_Set.Count);

            // The update is a fresh PTask that carries only the project and task names plus the
            // new values. DataMessage is used without being assigned here, so a new PTask already
            // carries one. After saving, task index 1 of the first project (T2) must hold the new
            // StartM, EndM, ResultData_Road and xmax.
            var update = new PTask { Project_Name = "一号隧道", Task_Name = "T2", StartM = 1012, EndM = 1018, CloudData_Road = "c.fls", ResultData_Road = "c.cqw", period = back.PeriodModel.Periods[0] };
            update.DataMessage.xmax = 5;
            PublicResource.SaveProjectSet_UpdateTask(update);
            PublicResource.DecodeProjectSet(PublicResource.ParameterPath + "Project.tou");
            var t2 = PublicResource.WorldClass.project_set[0].Task_Set[1];
            Assert.Equal(1012, t2.StartM);
            Assert.Equal(1018, t2.EndM);
            Assert.Equal("c.cqw", t2.ResultData_Road);
            Assert.Equal(5, t2.DataMessage.xmax);
        }

        /// <summary>
        /// Each row gives a Json path into the saved file and either a replacement value or null. A
        /// replacement puts the string "x" where a number is stored. Null removes that property,
        /// which drops a whole list or object. Every row must make decoding throw rather than
        /// return a project with parts missing.
        /// </summary>
        [Theory]
        [InlineData("[0].SectionSet_units", null)]                                   // 项目缺断面设置
        [InlineData("[0].Task_Set[0].Task_ID", "\"x\"")]                             // 任务
        [InlineData("[0].Task_Set[0].period.ID", "\"x\"")]                           // 任务的分期
        [InlineData("[0].Task_Set[0].DataMessage.xmax", "\"x\"")]                    // 成果范围
        [InlineData("[0].Task_Set[0].Task_progress.ControlPoint", null)]             // 进度缺控制点
        [InlineData("[0].Task_Set[0].Task_progress.SevenParameter.k", "\"x\"")]      // 七参数
        [InlineData("[0].PeriodModel.Time", "\"x\"")]                                // 分期模板
        [InlineData("[0].centerLine_Now.V_cef", null)]                               // 中线缺竖曲线
        [InlineData("[0].centerLine_Now.P_jdf", "[{\"Mileage\":1000}]")]             // 交点缺字段
        [InlineData("[0].centerLine_Now.P_cef[0].Ls", "\"x\"")]                      // 平曲线线元
        [InlineData("[0].centerLine_Now.V_cef[0].R", "\"x\"")]                       // 竖曲线
        [InlineData("[0].SectionSet_units[0].ID", "\"x\"")]                          // 断面设置
        [InlineData("[0].SectionSet_units[0].section_set_unit.Sec_elementes", null)] // 断面缺断面元
        [InlineData("[0].SectionSet_units[0].section_set_unit.Sec_elementes[0].R", "\"x\"")]
        public void DecodeProjectSet_ARecordThatCannotBeRead_FailsInsteadOfGivingAPartialProject(string path, string value)
        {
            TestFolder.Use();
            var p = SampleProject();
            // One control point is added so the saved progress carries a non-empty ControlPoint
            // list for the removal row.
            p.Task_Set[0].Task_progress.ControlPoint.Add(new ControlPoint { name = "C1", x = 1, y = 2, z = 3 });
            PublicResource.WorldClass.project_set = new List<Project> { p };
            PublicResource.SaveProjectSet();
            string file = PublicResource.ParameterPath + "Project.tou";
            var json = Newtonsoft.Json.Linq.JToken.Parse(System.IO.File.ReadAllText(file));
            var token = json.SelectToken(path);
            // For a removal, the selected token is the property's value. Its Parent is the
            // JProperty, so Remove deletes the key and its value together.
            if (value == null)
                token.Parent.Remove();
            else
                token.Replace(Newtonsoft.Json.Linq.JToken.Parse(value));
            System.IO.File.WriteAllText(file, json.ToString());

            // ThrowsAny accepts any exception type, so the rows need not all fail the same way.
            Assert.ThrowsAny<System.Exception>(() => PublicResource.DecodeProjectSet(file));
        }

        /// <summary>
        /// Unlike the removals above, a project saved with null PeriodModel and centerLine_Now
        /// still decodes. It comes back with a centre line whose P_cef is empty rather than null.
        /// </summary>
        [Fact]
        public void DecodeProjectSet_AProjectWithoutPeriodModelOrCenterLine_IsRead()
        {
            TestFolder.Use();
            var p = SampleProject();
            p.PeriodModel = null;
            p.centerLine_Now = null;
            PublicResource.WorldClass.project_set = new List<Project> { p };
            PublicResource.SaveProjectSet();
            PublicResource.DecodeProjectSet(PublicResource.ParameterPath + "Project.tou");
            var back = Assert.Single(PublicResource.WorldClass.project_set);
            Assert.Equal(2, back.Task_Set.Count);
            Assert.Empty(back.centerLine_Now.P_cef);
        }

        [Fact]
        public void Tree_ShowsTheProject_WithItsButtons()
        {
            var p = SampleProject();
            // GoWhere route strings are compared whole. WorldToTree gives the root its own button,
            // one child per project and two buttons on the project node.
            WindowTypeAdjust.WorldToTree(new List<Project> { p }, out var world);
            Assert.Equal("T1T1T0T0T0", world.LButtonType[0].GoWhere);
            var pname = world.TreeChildren.Single();
            Assert.Equal("一号隧道", pname.Name);
            Assert.Equal(new[] { "T1T2T7", "T1T3T7" }, pname.LButtonType.Select(b => b.GoWhere));

            // ProToTree puts the centre line at child 0 and the periods at child 1, in model list
            // order.
            WindowTypeAdjust.ProToTree(p, out var tree);
            var centerLine = tree.TreeChildren[0];
            Assert.Equal(new[] { "平曲线", "竖曲线" }, centerLine.TreeChildren.Select(c => c.Name));
            Assert.Equal("T2T5T7T1", centerLine.TreeChildren[0].LButtonType[0].GoWhere);
            var periods = tree.TreeChildren[1];
            Assert.Equal(new[] { "下台阶", "上台阶" }, periods.TreeChildren.Select(c => c.Name));
            // Index 1 is the period with ID 1, which owns the section setting and task T1. Its
            // children are therefore the section library node followed by T1.
            var upper = periods.TreeChildren[1];
            Assert.Equal("T5T1T7T1", upper.LButtonType[0].GoWhere);
            Assert.Equal(new[] { "断面库", "T1" }, upper.TreeChildren.Select(c => c.Name));
            Assert.Equal(new[] { "T5T4T7T1T1", "T5T5T7T1T1", "T5T2T7T1T1" }, upper.TreeChildren[1].LButtonType.Select(b => b.GoWhere));
            // The task node's first button carries PID set to the 任务处理 child type cast to int.
            Assert.Equal((int)TOUPublic.Win_ChildType.任务处理, upper.TreeChildren[1].LButtonType[0].PID);

            // WorldToTree_pro builds a single node for the project rather than a world root.
            WindowTypeAdjust.WorldToTree_pro(p, out var two);
            Assert.Equal("一号隧道", two.Name);
            Assert.Equal("T2T3T7", two.TreeChildren[0].LButtonType[0].GoWhere);
        }

        [Fact]
        public void PeriodModels_AreEditedSavedAndSplitIntoSectionUnits()
        {
            TestFolder.Use();
            var edit = new EditPeriodBLL();
            var pm = TwoPeriods();
            edit.Selection_pm = pm;
            // Setting Selection_pm fills OP in the model's list order.
            Assert.Equal(new[] { "下台阶", "上台阶" }, edit.OP.Select(x => x.Period_Name));

            PublicResource.WorldClass.Period_Models = new List<Period_Model> { pm };
            PublicResource.SavePeriodModelsSet();
            // The list is cleared before decoding, so the decoded model list must be created by
            // DecodePeriodModels itself.
            PublicResource.WorldClass.Period_Models = null;
            PublicResource.DecodePeriodModels(PublicResource.ParameterPath + "PeriodModels.tou");
            var back = PublicResource.WorldClass.Period_Models.Single();
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(pm), Newtonsoft.Json.JsonConvert.SerializeObject(back));

            // Sec_Default is the section that new section units take.
            PublicResource.Sec_Default = new Section_Unit { Section_Name = "默认" };
            var three = TwoPeriods();
            three.Model_Name = "三台阶";
            three.Periods.Add(new Period { ID = 3, Period_Name = "中台阶" });
            // The three-period model is added after the decode, so page.Ini must read
            // WorldClass.Period_Models as it stands at that call.
            PublicResource.WorldClass.Period_Models.Add(three);
            var page = new PeriodPageBLL { StartMileage = 100, EndMileage = 200 };
            page.Ini();
            Assert.Equal(new[] { "上下台阶", "三台阶" }, page.Model_Ds);
            page.IniPeriod("上下台阶");
            Assert.Equal(new[] { "上台阶", "下台阶" }, page.PeriodName_Ds);
            Assert.Equal("上台阶", page.PeriodName);
            // One unit is created for the chosen model. It spans StartMileage to EndMileage (100
            // to 200) and carries Sec_Default.
            var unit = Assert.Single(page.OSecSet);
            Assert.Equal("默认", unit.section_set_unit.Section_Name);
            Assert.Equal(100, unit.StartM);
            Assert.Equal(200, unit.EndM);
            // The same model is chosen twice. Each time OSecSet must hold exactly one unit, the
            // same object as the first in SecSet_All, so repeating a choice adds no duplicate.
            foreach (var model in new[] { "三台阶", "三台阶" })
            {
                page.IniPeriod(model);
                Assert.Same(page.SecSet_All.First(), Assert.Single(page.OSecSet));
            }

            var messages = new List<string>();
            page.MessageBoxBroadCastEvent += (s, m) => messages.Add(m);
            // An unknown model name is reported only through MessageBoxBroadCastEvent, once per
            // call.
            page.IniPeriod("没有的模板");
            Assert.Equal(new[] { "当前模板不存在！请刷新" }, messages);
        }

        [Fact]
        public void Tasks_AreListedAndFilteredByPeriod()
        {
            // project_now is set directly, and Ini takes the period list from it without any file.
            PublicResource.project_now = SampleProject();
            var page = new TaskManagerBLL();
            page.Ini();
            Assert.Equal(new[] { "下台阶", "上台阶" }, page.PeriodName_Ds);
            // The first period in model order is selected after Ini.
            Assert.Equal("下台阶", page.PeriodName);

            page.pTasks_All = PublicResource.project_now.Task_Set;
            page.UpdateTaskName();
            Assert.Equal(new[] { "T1", "T2" }, page.TaskNameList);
            // Filtering by 上台阶 keeps only T1, the task whose period is that model's ID 1.
            page.UpdateTaskShow(new List<string> { "上台阶" });
            Assert.Equal(new[] { "T1" }, page.pTasks_now.Select(t => t.Task_Name));
        }

        [Theory]
        [InlineData(0.785398163, "45.0.0.00")]      // 45°
        [InlineData(0.0174532925, "1.0.0.00")]      // 0°59′59.99999″ rounds to 60″ → carried into 1°
        [InlineData(1.0, "57.17.44.81")]            // 57.2957795° = 57°17′44.806″
        public void InputAngle_ShowsDegreesMinutesSeconds(double radians, string text)
        {
            var page = new InputAngleBLL();
            string shown = null;
            // Ini both stores the text in DUFENMIAO and raises updateDFM_even with it, so the two
            // must agree.
            page.updateDFM_even += s => shown = s;
            page.Ini(radians);
            Assert.Equal(text, page.DUFENMIAO);
            Assert.Equal(text, shown);
        }

        [Fact]
        public void SmallDialogs_RoundAreas_AndShowTheSettings()
        {
            // Both areas are rounded to three decimals when set: 12.34567 gives 12.346, and 0.0004
            // gives 0.
            var result = new Result_oldBLL { DesignArea = 12.34567, InArea = 0.0004 };
            Assert.Equal(12.346, result.DesignArea);
            Assert.Equal(0, result.InArea);

            TestFolder.Use();
            // IniSetting runs first and only MeasureCompany is changed afterwards. Person and
            // Deta_Q therefore come from what IniSetting and INI supply; Deta_Q is 0.3, not the
            // 0.5 passed to INI.
            PublicResource.IniSetting();
            PublicResource.Setting.MeasureCompany = "测量公司";
            PublicResource.task_now = new PTask { Project_Name = "一号隧道" };
            var report = new InputReportMessageBLL();
            report.INI(1000, 1100, 0.5);
            Assert.Equal("测量公司", report.Company);
            Assert.Equal("张三", report.Person);
            Assert.Equal(0.3, report.Deta_Q);
            // The project name comes from task_now, not from an argument of INI.
            Assert.Equal("一号隧道", report.Project);
        }
    }
}
