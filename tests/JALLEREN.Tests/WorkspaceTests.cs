/*
 * Checks workspace start-up through MainWindowBLL and the settings page against a fresh
 * TestFolder. The tests cover three cases: a first start writes the parameter files and defaults;
 * saved sections and settings are read back at the next start; and a settings file that is missing
 * parts or holds a non-numeric colour limit is replaced by the defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALLEREN.WindowPageBLL;
using Math_House;
using TOUModel;
using Xunit;

namespace JALLEREN.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void FirstStart_CreatesTheWorkspaceFiles_AndASecondStartLoadsThem()
        {
            TestFolder.Use();
            var main = new MainWindowBLL();
            var pages = new List<string>();
            // Subscribed before Ini, so the page that Ini selects is recorded first.
            main.UpdateNowPage_Even += p => pages.Add(p);
            main.Ini();

            // An empty Parameter folder gets all five files on the first Ini.
            foreach (var name in new[] { "Project.tou", "PeriodModels.tou", "SectionSet.tou", "CenterLineSet.tou", "Setting.json" })
                Assert.True(File.Exists(PublicResource.ParameterPath + name), name);
            Assert.Equal("项目页", main.NowPage);
            Assert.Equal(14, PublicResource.Setting.OU_ColorMap.Count);
            Assert.Equal("示例测绘公司", PublicResource.Setting.MeasureCompany);

            // A section is saved, the in-memory world cleared and a second Ini run, so the default
            // section can only come from the saved file.
            PublicResource.WorldClass.section_set.Add(new Section_Unit { ID = 0, Section_Name = "马蹄形", Sec_elementes = new List<Section_element> { new Section_element { Start_x = -5, Start_y = 0, End_x = -5, End_y = 4 } } });
            PublicResource.SaveSectionSet();
            PublicResource.WorldClass = new WorldClass();
            new MainWindowBLL().Ini();
            Assert.Equal("马蹄形", PublicResource.Sec_Default.Section_Name);
            Assert.Equal(4, PublicResource.Sec_Default.Sec_elementes[0].End_y);

            // Setting NowPage raises UpdateNowPage_Even with the new name.
            main.NowPage = "X";
            Assert.Equal(new[] { "项目页", "X" }, pages);
        }

        [Fact]
        public void Settings_AreWrittenAndReadBack_AndTheColourMapIsUsedAtTheNextStart()
        {
            TestFolder.Use();
            // CheckSetting creates or loads Setting.json before the page reads it.
            PublicResource.CheckSetting();
            var page = new SettingPageBLL();
            page.Ini();
            Assert.Equal(PublicResource.Setting.MeasurePerson, page.MeasurePerson);

            page.MeasureCompany = "隧道测量队";
            page.MeasurePerson = "李四";
            page.Max_Over = 0.8;
            page.Max_Underbreak = 0.6;
            page.IsAutoSaveCloud = false;
            page.OU_ColorMap = new List<ColorPicker>
            {
                new ColorPicker { left_limit = double.NegativeInfinity, right_limit = 0, R = 255 },
                new ColorPicker { left_limit = 0, right_limit = double.PositiveInfinity, B = 255 },
            };
            page.UpdateSetting();

            // Setting and LCP are cleared in memory, so the values checked next come only from the
            // file UpdateSetting wrote, including the infinite colour limits.
            PublicResource.Setting = new Setting_Parameter();
            PublicResource.LCP = new List<ColorPicker>();
            PublicResource.CheckSetting();
            var s = PublicResource.Setting;
            Assert.Equal("隧道测量队", s.MeasureCompany);
            Assert.Equal("李四", s.MeasurePerson);
            Assert.Equal(0.8, s.Max_Over);
            Assert.Equal(0.6, s.Max_Underbreak);
            Assert.False(s.IsAutoSaveCloud);
            Assert.Equal(2, PublicResource.LCP.Count);
            Assert.True(double.IsNegativeInfinity(PublicResource.LCP[0].left_limit));
            Assert.True(double.IsPositiveInfinity(PublicResource.LCP[1].right_limit));
            Assert.Equal(255, PublicResource.LCP[1].B);
        }

        [Fact]
        public void Settings_WithoutThemeOrColourMap_AreReplacedByTheDefaults()
        {
            TestFolder.Use();
            // The file has only two fields. The missing theme and colour map cause all of it to be
            // replaced by the defaults, so even the given company text is not kept, and the file
            // is rewritten.
            File.WriteAllText(PublicResource.SettingPath, "{\"MeasureCompany\":\"X\",\"MeasurePerson\":\"Y\"}");
            PublicResource.CheckSetting();
            Assert.Equal("White", PublicResource.Setting.ThemeName);
            Assert.Equal("示例测绘公司", PublicResource.Setting.MeasureCompany);
            Assert.Equal(14, PublicResource.LCP.Count);
            Assert.Contains("示例测绘公司", File.ReadAllText(PublicResource.SettingPath));

            // a colour whose limit is not a number: the whole file is taken as broken, no zero range is used
            string saved = File.ReadAllText(PublicResource.SettingPath);
            File.WriteAllText(PublicResource.SettingPath, saved.Replace("\"right_limit\":-0.3", "\"right_limit\":\"x\""));
            PublicResource.LCP = new List<ColorPicker>();
            PublicResource.CheckSetting();
            // The default colour map's second entry has right_limit −0.3, the value the broken
            // text replaced.
            Assert.Equal(-0.3, PublicResource.LCP[1].right_limit);
        }
    }
}
