/*
 * Process-wide static state shared by the windows: paths under the application startup folder, the
 * WorldClass model lists, the current project and task objects, the settings and the colour map
 * LCP. Each Decode method replaces one WorldClass list with the entries read from a JSON .tou file
 * under ParameterPath, and each Code method serializes a whole list back to its file. The Save
 * methods update WorldClass first and then write the whole file. CheckSetting loads or creates
 * Setting.json and keeps LCP and Setting.OU_ColorMap pointing at the same list.
 */
using Math_House;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using JALLEREN.Tool;
using TOUModel;

namespace JALLEREN
{
	public static class PublicResource
	{
		public static string SettingPath = System.Windows.Forms.Application.StartupPath + @"\TOUSystem\Parameter\Setting.json";
		public static string AppPath = System.Windows.Forms.Application.StartupPath;
		public static float f0 = 1f;

		public static string ParameterPath = System.Windows.Forms.Application.StartupPath + @"\TOUSystem\Parameter\";
		public static string DataPath = System.Windows.Forms.Application.StartupPath + @"\TOUSystem\Data\";
		public static string Data_cachePath = System.Windows.Forms.Application.StartupPath + @"\TOUSystem\Data_cache\";
		public static string ReportMode1 = System.Windows.Forms.Application.StartupPath + @"\Resources\成果报告模板.doc";
		/// <summary>
		/// The Decode methods below replace this object's lists wholesale, so references taken
		/// before a reload keep pointing at the old lists.
		/// </summary>
		public static TOUModel.WorldClass WorldClass = new TOUModel.WorldClass();
        //预生成
		public static Project project_now = new Project();
		public static CenterLine_Unit centerline_unit = new CenterLine_Unit();
		public static Section_Unit section_unit = new Section_Unit();
		public static Period_Model period_model = new Period_Model();
		public static List<Section_Unit> lsection_unit = new List<Section_Unit>();




		public static PTask task_now = new PTask();

		public static PTask task_now1 = new PTask();
		public static PTask task_now2 = new PTask();
		public static PTask task_now3 = new PTask();

        //数据显示
        public static PTask task_select = new PTask();
		public static PTask task_solve = new PTask();
		public static PTask task_Result = new PTask();
		public static int DataMode = 0;

		public static double Start_Mileage = -999;
		public static double End_Mileage = -999;
		/// <summary>
		/// Recursively deletes dir after clearing its attributes. Each level swallows its own
		/// exceptions: if a nested call fails, its parent carries on, its Directory.Delete then
		/// throws on the non-empty folder, and that exception is swallowed too. Nothing is reported
		/// to the caller.
		/// </summary>
		public static void DeleteDir(string dir)
		{

			try
			{
				//去除文件夹和子文件的只读属性
				//去除文件夹的只读属性
				System.IO.DirectoryInfo dirInfo = new DirectoryInfo(dir);
				// This runs before the existence check, so a missing dir throws here and the call
				// just returns.
				dirInfo.Attributes = FileAttributes.Normal | FileAttributes.Directory;

				//去除文件的只读属性
				System.IO.File.SetAttributes(dir, System.IO.FileAttributes.Normal);

				if (Directory.Exists(dir))//如果文件夹存在
				{
					foreach (string entry in Directory.GetFileSystemEntries(dir))//遍历文件夹
					{
						if (File.Exists(entry))//判断是否文件还是文件夹
											 //如果是文件,则调用删除文件方法删除文件
							File.Delete(entry);
						//否则调用递归方法 传入相应参数
						else
							DeleteDir(entry);
					}
					//删除文件夹
					Directory.Delete(dir);
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// A missing file creates and writes the defaults. An existing file is parsed into Setting,
		/// and a null colour map or theme resets everything to defaults. Otherwise LCP takes the
		/// stored map.
		/// </summary>
		public static void CheckSetting()
		{
			if (!File.Exists(SettingPath))
			{
				IniSetting();
			}
			else
			{
				string json = ReadFile.ReadFile_Default(SettingPath);
				ReadJsonFile.ReadTextToJToken(json, out JToken jToken);
				ReadJsonFile.ReadSettingParameter(jToken, out Setting);
				if (Setting.OU_ColorMap == null || Setting.ThemeName == null)
					IniSetting();
				else
					LCP = Setting.OU_ColorMap;
			}

			// For example, a file with "OU_ColorMap": [] and a theme set makes LCP that empty
			// list. It is then rebuilt with the 14 default bands and put back into Setting in
			// memory only, without writing the file.
			if (LCP.Count == 0)
			{
				LCP_Ini();
				Setting.OU_ColorMap = LCP;
			}
		}

		public static List<ColorPicker> LCP = new List<ColorPicker>();
		public static Setting_Parameter Setting = new Setting_Parameter();
		/// <summary>
		/// Replaces Setting with fixed defaults but keeps a non-empty LCP, so a colour map already
		/// loaded survives, and then writes the settings file.
		/// </summary>
		public static void IniSetting()
		{
			Setting = new Setting_Parameter() { ThemeName = "White", MeasureCompany = "示例测绘公司", MeasurePerson = "张三", MeasureMessage = "测试", FilterOverPoint_Limit = 30, IsAutoSaveCloud = true, BallRidus = 0.0499, OU_ColorMap = new List<ColorPicker>(), Max_Over = 1, Max_Underbreak = 1, Mileage_User = 20, MileageUnit_Quantity = 0.3, MileageUnit_Section = 1, Width_CutSection = 10 };

			if (LCP.Count == 0)
				LCP_Ini();
			Setting.OU_ColorMap = LCP;

            WriteToFile.WriteToJson(Setting, out string json);
			WriteToFile.WriteLine(json, SettingPath, true);

		}

		public static void UpdateSetting()
		{
			// LCP follows Setting's map, so edits to Setting.OU_ColorMap must be made before this
			// call to take effect.
			LCP = Setting.OU_ColorMap;

            WriteToFile.WriteToJson(Setting, out string json);
			WriteToFile.WriteLine(json, SettingPath, true);
		}
        #region 数据存储
        public static void SaveWorld()
        {

        }
		public static void SaveProjectSet()
		{
			CodeProject(PublicResource.ParameterPath + "Project.tou");
        }
		public static void SaveProjectSet_UpdateProject(Project p)
		{
			// Matching is by Project_Name. Find returns the first match and only that one is
			// removed; p is appended at the end, so an updated project moves to the last position
			// before the whole set is written.
			Project project_orign = WorldClass.project_set.Find(l => l.Project_Name == p.Project_Name);
			if (project_orign != null)
			{
				WorldClass.project_set.Remove(project_orign);
			}
			WorldClass.project_set.Add(p);
			CodeProject(PublicResource.ParameterPath + "Project.tou");
        }
		public static void SaveProjectSet_UpdateTask(PTask pTask)
		{
			// Saves only when both the project and the task are found by name; otherwise nothing
			// is changed or written. DataMessage is copied field by field into a new object, so
			// later changes to pTask.DataMessage do not reach the stored task.
			Project project_orign = WorldClass.project_set.Find(l => (l.Project_Name == pTask.Project_Name));
			if (project_orign != null)
			{
				PTask task_orign = project_orign.Task_Set.Find(l => l.Task_Name == pTask.Task_Name);
				if (task_orign != null)
				{
					task_orign.DataMessage = new Data_Message() { ymax = pTask.DataMessage.ymax, ymin = pTask.DataMessage.ymin, ymax_all = pTask.DataMessage.ymax_all, ymin_all = pTask.DataMessage.ymin_all, xmax = pTask.DataMessage.xmax, xmax_all = pTask.DataMessage.xmax_all, xmin = pTask.DataMessage.xmin, xmin_all = pTask.DataMessage.xmin_all, hmax_all = pTask.DataMessage.hmax_all, hmin_all = pTask.DataMessage.hmin_all };
					task_orign.CloudData_Road = pTask.CloudData_Road;
					task_orign.ResultData_Road = pTask.ResultData_Road;
					task_orign.Task_progress = pTask.Task_progress;
					task_orign.StartM = pTask.StartM;
					task_orign.EndM = pTask.EndM;
					task_orign.period = pTask.period;
					SaveProjectSet();
				}
			}
		}
		public static void SaveCenterLineSet()
		{
			CodeCenterLineSet(PublicResource.ParameterPath + "CenterLineSet.tou");
		}
		public static void SaveSectionSet()
		{
			// Before writing, each project's section references whose name matches a section_set
			// entry are pointed at that entry, the first match, so projects share the edited
			// objects. Unmatched entries are left as they are. Only the section file is written
			// here, not the project file.
			foreach (var project in WorldClass.project_set)
			{
				if (project.SectionSet_units != null)
				{
					foreach (var item in project.SectionSet_units)
					{
						for (int i = 0; i < WorldClass.section_set.Count; i++)
						{
							if (item.section_set_unit.Section_Name == WorldClass.section_set[i].Section_Name)
							{
								item.section_set_unit = WorldClass.section_set[i];
								break;
							}
						}
					}
				}
			}
            CodeSectionSet(PublicResource.ParameterPath + "SectionSet.tou");
        }
        public static void SavePeriodModelsSet()
        {
            CodePeriodModels(PublicResource.ParameterPath + "PeriodModels.tou");
        }
        #endregion
        #region 数据读取
        public static void DecodeProjectSet(string path)
		{
			ReadJsonFile.ReadPathToJToken(path, out JToken jToken);
			// The list is replaced before reading, so an unreadable or empty file leaves an empty
			// list instead of the old entries.
			WorldClass.project_set = new List<Project>();
			if (jToken == null) return;
			foreach (JToken item in jToken)
			{
				ReadJsonFile.ReadProject(item, out Project p);
				WorldClass.project_set.Add(p);
			}
		}

		public static void DecodeCenterLineSet(string path)
		{
			ReadJsonFile.ReadPathToJToken(path, out JToken jToken);
			WorldClass.centerLine_set = new List<CenterLine_Unit>();
			if (jToken == null) return;
			foreach (JToken item in jToken)
			{
				ReadJsonFile.ReadCenterLine_Unit(item, out CenterLine_Unit p);
				WorldClass.centerLine_set.Add(p);

			}
		}

		public static void DecodeSectionSet(string path)
		{
			ReadJsonFile.ReadPathToJToken(path, out JToken jToken);
			WorldClass.section_set = new List<Section_Unit>();
			if (jToken == null) return;
			foreach (JToken item in jToken)
			{
				ReadJsonFile.ReadSection_Unit(item, out Section_Unit p);
				WorldClass.section_set.Add(p);

			}
		}
		
		public static void DecodePeriodModels(string path)
		{
			// ReadPara returns a type tag and a text. With the tag "PMS" that text is parsed as
			// the JSON; with any other tag the whole file is parsed as JSON. This matches the two
			// writes done by CodePeriodModels.
			ReadFile.ReadPara(path, out string paraType, out string json);
            JToken jToken;
            if (paraType == "PMS")
			{
				ReadJsonFile.ReadTextToJToken(json, out jToken);
			}
			else
			{
                ReadJsonFile.ReadPathToJToken(path, out jToken);
            }
			WorldClass.Period_Models = new List<Period_Model>();
			if (jToken == null) return;
			foreach (JToken item in jToken)
			{
				ReadJsonFile.ReadPeriod_Model(item, out Period_Model p);
                WorldClass.Period_Models.Add(p);


			}
		}

		#endregion

		#region 数据写入
		public static void CodeProject(string path)
		{
			WriteToFile.WriteToJson(WorldClass.project_set, out string json);
			WriteToFile.WriteLine(json, path, true);
		}

        public static void CodeCenterLineSet(string path)
        {
            WriteToFile.WriteToJson(WorldClass.centerLine_set, out string json);
            WriteToFile.WriteLine(json, path, true);
        }

        public static void CodeSectionSet(string path)
        {
            WriteToFile.WriteToJson(WorldClass.section_set, out string json);
            WriteToFile.WriteLine(json, path, true);
        }
		public static void CodePeriodModels(string path)
		{
			
			// The plain JSON is written first and then written again with the "PMS" tag on the
			// same path, which is the form DecodePeriodModels looks for.
			WriteToFile.WriteToJson(WorldClass.Period_Models, out string json);
            WriteToFile.WriteLine(json, path, true);
            WriteToFile.WritePara(path,"PMS",json,true);
        }
        #endregion

        public static List<Period_Model> PeriodModels = new List<Period_Model>();
        public static double ωMin = 1;
        public static double ωMax = 1;
        public static int expand=20;
		public static Section_Unit Sec_Default = new Section_Unit();
		
        
        /// <summary>
        /// Builds 14 contiguous value bands from negative to positive infinity, where each
        /// right_limit equals the next band's left_limit. A value of 0.1, for example, lies in the
        /// 0.075 to 0.125 band; which side owns a shared boundary is left to the code that reads
        /// the map.
        /// </summary>
        public static void LCP_Ini()
		{
			LCP = new List<ColorPicker>();
            LCP.Add(new ColorPicker() { left_limit = double.NegativeInfinity, right_limit = -1, R = 128, G = 28, B = 33 });
            LCP.Add(new ColorPicker() { left_limit = -1, right_limit = -0.3, R = 178, G = 34, B = 34 });
            LCP.Add(new ColorPicker() { left_limit = -0.3, right_limit = -0.2, R = 255, G = 30, B = 0 });
            LCP.Add(new ColorPicker() { left_limit = -0.2, right_limit = -0.1, R = 238, G = 124, B = 72 });
            LCP.Add(new ColorPicker() { left_limit = -0.1, right_limit = -0.05, R = 218, G = 165, B = 32 });
            LCP.Add(new ColorPicker() { left_limit = -0.05, right_limit = -0.025, R = 255, G = 215, B = 0 });
            LCP.Add(new ColorPicker() { left_limit = -0.025, right_limit = 0, R = 255, G = 255, B = 71 });
            LCP.Add(new ColorPicker() { left_limit = 0, right_limit = 0.05, R = 46, G = 139, B = 87 });
            LCP.Add(new ColorPicker() { left_limit = 0.05, right_limit = 0.075, R = 99, G = 172, B = 67 });
            LCP.Add(new ColorPicker() { left_limit = 0.075, right_limit = 0.125, R = 175, G = 210, B = 99 });
            LCP.Add(new ColorPicker() { left_limit = 0.125, right_limit = 0.225, R = 100, G = 198, B = 208 });
            LCP.Add(new ColorPicker() { left_limit = 0.225, right_limit = 1, R = 48, G = 138, B = 203 });
            LCP.Add(new ColorPicker() { left_limit = 1, right_limit = 2.7, R = 62, G = 104, B = 177 });
            LCP.Add(new ColorPicker() { left_limit = 2.7, right_limit = double.PositiveInfinity, R = 28, G = 46, B = 97 });
            
        }
        public static double Deta_Section = 1.0;
		public static double Deta_Quantity = 0.3;
        public static string MeasurePerson = "某";
        public static string MeasureCompany = "示例测绘公司";
        public static string MeasureNote = "无";
    }
}
