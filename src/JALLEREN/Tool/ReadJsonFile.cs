/*
 * Turns JSON text from files or strings into the model objects of TOUModel: plane and vertical
 * curve elements, section elements, whole projects with their tasks, scanner connection lists and
 * software settings. The entry points read a file or string into a JToken and pass each array item
 * to a Read* method, which builds one object per token and calls the other readers for nested
 * objects, so a project read walks down through periods, center lines, section sets, tasks and
 * progress data. Most Read* methods rethrow any failure unless the token is a JSON null, in which
 * case they return a default object. The bool entry points turn exceptions into false, while the
 * settings reader signals failure by nulling its color map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Math_House;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TOUModel;
namespace JALLEREN.Tool
{
    /// <summary>
    /// Holds only static parsers and no fields, so calls share nothing but the tokens passed in and
    /// can run in any order.
    /// </summary>
    public class ReadJsonFile
    {
        /// <summary>
        /// Reads a JSON array from the file at jsonPath and fills one out list according to
        /// jsonformat: "SEC" fills Lsection_Elementes, "PCE" fills Lplane_cef and "VCE" fills
        /// Lver_CE, while the other lists come back empty. Returns false for any other format
        /// string and for any exception.
        /// </summary>
        public static bool JsonToInput(string jsonPath, string jsonformat, out List<Plane_jd> Lplane_Jdf, out List<Plane_ce> Lplane_cef, out List<Vertical_ce> Lver_CE, out List<Section_element> Lsection_Elementes)
        {
            // The lists are created before the try so every out parameter holds a list even when
            // the method returns false.
            Lplane_Jdf = new List<Plane_jd>();
            Lplane_cef = new List<Plane_ce>();
            Lver_CE = new List<Vertical_ce>();
            Lsection_Elementes = new List<Section_element>();
            try
            {
                string jsonText = ReadFile.ReadFile_Default(jsonPath);
                // The cast requires the document root to be an array; an object root makes the
                // cast throw, and the catch turns that into false.
                JArray jo = (JArray)JsonConvert.DeserializeObject(jsonText);

                // The format is checked only after the file is read and parsed, so an unknown
                // format still costs a full read before returning false.
                if (jsonformat == "SEC")
                {
                    foreach (var item in jo)
                    {
                        Section_element section_Elementes;
                        ReadSection_elementes(item, out section_Elementes);
                        Lsection_Elementes.Add(section_Elementes);
                    }
                }
                else if (jsonformat == "PCE")
                {
                    foreach (var item in jo)
                    {
                        Plane_ce plane_cef;
                        ReadPlane_ce(item, out plane_cef);
                        Lplane_cef.Add(plane_cef);
                    }
                }
                else if (jsonformat == "VCE")
                {
                    foreach (var item in jo)
                    {
                        Vertical_ce vertical_Cef;
                        ReadVertical_ce(item, out vertical_Cef);
                        Lver_CE.Add(vertical_Cef);
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch(Exception)
            {
                // Any exception ends the whole read with false, including one from reading, from
                // parsing, or from a Read* method rethrowing for a non-null item. Items already
                // added before the bad one stay in the selected list.
                return false;
            }
        }


        /// <summary>
        /// Unlike JsonToInput, this does not cast the root to JArray; it enumerates the parsed
        /// token directly. An item that is JSON null is added as a default Plane_ce. Any other bad
        /// item makes the method return false, and the items parsed before it stay in the list.
        /// </summary>
        public static bool TextToPlanece(string jsonText, out List<Plane_ce> Lplane_cef)
        {
            Lplane_cef = new List<Plane_ce>();
            try
            {
                JToken jo;
                ReadTextToJToken(jsonText, out jo);
                foreach (var item in jo)
                {
                    Plane_ce plane_cef;
                    ReadPlane_ce(item, out plane_cef);
                    Lplane_cef.Add(plane_cef);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as TextToPlanece, but passes each item through ReadVertical_ce
        /// and returns false on the first item that throws.
        /// </summary>
        public static bool TextToVce(string jsonText, out List<Vertical_ce> Lver_CE)
        {
            Lver_CE = new List<Vertical_ce>();
            try
            {
                JToken jo;
                ReadTextToJToken(jsonText, out jo);
                foreach (var item in jo)
                {
                    Vertical_ce vertical_Cef;
                    ReadVertical_ce(item, out vertical_Cef);
                    Lver_CE.Add(vertical_Cef);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Follows the same pattern for section elements through ReadSection_elementes; an item
        /// written as JSON null becomes a default Section_element instead of failing the call.
        /// </summary>
        public static bool TextToSection(string jsonText, out List<Section_element> Lsection_Elementes)
        {
            Lsection_Elementes = new List<Section_element>();
            try
            {
                JToken jo;
                ReadTextToJToken(jsonText, out jo);
                foreach (var item in jo)
                {
                    Section_element section_Elementes;
                    ReadSection_elementes(item, out section_Elementes);
                    Lsection_Elementes.Add(section_Elementes);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }





        /// <summary>
        /// Unlike the Text* entry points, this catches nothing, so errors from reading the file or
        /// parsing its text reach the caller.
        /// </summary>
        public static void ReadPathToJToken(string jsonPath, out JToken jo)
        {
            string jsonText = ReadFile.ReadFile_Default(jsonPath);
            ReadTextToJToken(jsonText, out jo);
        }
        public static void ReadTextToJToken(string jsonText, out JToken jo)
        {
            // Object and array roots come back from DeserializeObject as JObject and JArray, which
            // the cast passes through unchanged, and callers then enumerate jo directly.
            jo = (JToken)JsonConvert.DeserializeObject(jsonText);
        }



        /// <summary>
        /// Fills a Plane_jd from one JSON object, and every key is required. A missing key makes
        /// jo[...] return null, so ToString throws and the catch rethrows. The error is swallowed
        /// only when jo is a JSON null token, which leaves the default Plane_jd. A C# null jo is
        /// rethrown as well, because jo?.Type is then null, which is not equal to JTokenType.Null.
        /// </summary>
        public static void ReadPlane_jd(JToken jo, out Plane_jd plane_Jdf)
        {
            plane_Jdf = new Plane_jd();
            try
            {
                plane_Jdf.Mileage = Convert.ToDouble(jo["Mileage"].ToString());
                plane_Jdf.X = Convert.ToDouble(jo["X"].ToString());
                plane_Jdf.Y = Convert.ToDouble(jo["Y"].ToString());
                plane_Jdf.R = Convert.ToDouble(jo["R"].ToString());
                plane_Jdf.T1 = Convert.ToDouble(jo["T1"].ToString());
                plane_Jdf.T2 = Convert.ToDouble(jo["T2"].ToString());
                plane_Jdf.R1 = Convert.ToDouble(jo["R1"].ToString());
                plane_Jdf.R2 = Convert.ToDouble(jo["R2"].ToString());
                plane_Jdf.a = Convert.ToDouble(jo["a"].ToString());
                plane_Jdf.Deflection = Convert.ToDouble(jo["Deflection"].ToString());
                plane_Jdf.E = Convert.ToDouble(jo["E"].ToString());
                plane_Jdf.L = Convert.ToDouble(jo["L"].ToString());
                plane_Jdf.Ls1 = Convert.ToDouble(jo["Ls1"].ToString());
                plane_Jdf.Ls2 = Convert.ToDouble(jo["Ls2"].ToString());
                // Name keeps the token's text as it is, with no conversion.
                plane_Jdf.Name = jo["Name"].ToString();
                plane_Jdf.C1 = Convert.ToDouble(jo["C1"].ToString());
                plane_Jdf.C2 = Convert.ToDouble(jo["C2"].ToString());
                // The code must be integer text within short range; Convert.ToInt16 rejects text
                // such as "1.0" or a member name. The cast does not check that the number is a
                // defined L_R member.
                plane_Jdf.l_r = (L_R)Convert.ToInt16(jo["l_r"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }

        }

        /// <summary>
        /// Fills a Plane_ce from one JSON object. Every key is required except A and C, which sit
        /// in their own inner try; the same JSON-null rule as ReadPlane_jd applies to the outer
        /// catch.
        /// </summary>
        public static void ReadPlane_ce(JToken jo, out Plane_ce plane_cef)
        {
            plane_cef = new Plane_ce();
            try
            {
                plane_cef.Mileage = Convert.ToDouble(jo["Mileage"].ToString());
                plane_cef.X = Convert.ToDouble(jo["X"].ToString());
                plane_cef.Y = Convert.ToDouble(jo["Y"].ToString());
                plane_cef.Ls = Convert.ToDouble(jo["Ls"].ToString());
                plane_cef.La_cos = Convert.ToDouble(jo["La_cos"].ToString());
                plane_cef.La_sin = Convert.ToDouble(jo["La_sin"].ToString());
                plane_cef.Azimuthan = Convert.ToDouble(jo["Azimuthan"].ToString());
                // Name and Kind are stored as enums cast from their integer codes, while l_r stays
                // a plain short here, unlike in ReadPlane_jd.
                plane_cef.Name = (Name_pc)Convert.ToInt16(jo["Name"].ToString());
                plane_cef.l_r = Convert.ToInt16(jo["l_r"].ToString());
                plane_cef.Kind = (Kind_pc)Convert.ToInt16(jo["Kind"].ToString());

                // A and C are optional: if either is missing or unparsable, the error is swallowed
                // and parsing moves on to R1. Because A is read first, a bad A leaves both at
                // their defaults, while a bad C keeps the A already read.
                try
                {
                    plane_cef.A = Convert.ToDouble(jo["A"].ToString());
                    plane_cef.C = Convert.ToDouble(jo["C"].ToString());
                }
                catch { }

                plane_cef.R1 = Convert.ToDouble(jo["R1"].ToString());
                plane_cef.R2 = Convert.ToDouble(jo["R2"].ToString());
                plane_cef.Center_x = Convert.ToDouble(jo["Center_x"].ToString());
                plane_cef.Center_y = Convert.ToDouble(jo["Center_y"].ToString());
                plane_cef.R = Convert.ToDouble(jo["R"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// 竖曲线json
        /// </summary>
        public static void ReadVertical_ce(JToken jo, out Vertical_ce vertical_Cef)
        {
            // Every key is required. K must be integer text within short range. The JSON key
            // "Kind" feeds the Kind_vce field, so the key name differs from the field name.
            vertical_Cef = new Vertical_ce();
            try
            {
                vertical_Cef.Mileage = Convert.ToDouble(jo["Mileage"].ToString());
                vertical_Cef.Slope = Convert.ToDouble(jo["Slope"].ToString());
                vertical_Cef.R = Convert.ToDouble(jo["R"].ToString());
                vertical_Cef.T1 = Convert.ToDouble(jo["T1"].ToString());
                vertical_Cef.T2 = Convert.ToDouble(jo["T2"].ToString());
                vertical_Cef.K = Convert.ToInt16(jo["K"].ToString());
                vertical_Cef.E = Convert.ToDouble(jo["E"].ToString());
                vertical_Cef.h = Convert.ToDouble(jo["h"].ToString());
                vertical_Cef.Line_Length = Convert.ToDouble(jo["Line_Length"].ToString());
                vertical_Cef.Kind_vce = (Kind_vce)Convert.ToInt16(jo["Kind"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// 计算推算道路、车道线用的断面元json
        /// </summary>
        public static void ReadSection_elementes(JToken jo, out Section_element section_Elementes)
        {
            // Every key is required, and the kind code is read from the lower-case key "kind".
            // JObject lookup is case-sensitive, so a key written as "Kind" would not match and
            // would throw.
            section_Elementes = new Section_element();
            try
            {
                section_Elementes.Start_a = Convert.ToDouble(jo["Start_a"].ToString());
                section_Elementes.Start_d = Convert.ToDouble(jo["Start_d"].ToString());
                section_Elementes.Start_x = Convert.ToDouble(jo["Start_x"].ToString());
                section_Elementes.Start_y = Convert.ToDouble(jo["Start_y"].ToString());
                section_Elementes.End_a = Convert.ToDouble(jo["End_a"].ToString());
                section_Elementes.End_x = Convert.ToDouble(jo["End_x"].ToString());
                section_Elementes.End_y = Convert.ToDouble(jo["End_y"].ToString());
                section_Elementes.Center_x = Convert.ToDouble(jo["Center_x"].ToString());
                section_Elementes.Center_y = Convert.ToDouble(jo["Center_y"].ToString());
                section_Elementes.Length = Convert.ToDouble(jo["Length"].ToString());
                section_Elementes.R = Convert.ToDouble(jo["R"].ToString());
                section_Elementes.Vx = Convert.ToDouble(jo["Vx"].ToString());
                section_Elementes.Vy = Convert.ToDouble(jo["Vy"].ToString());
                section_Elementes.kind = (Kind_se)Convert.ToInt16(jo["kind"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }


        /// <summary>
        /// 读取道路项目
        /// </summary>
        public static void ReadProject(JToken jo, out Project project)
        {
            // Builds a Project by handing each nested object to its own reader in this order:
            // period model, current center line, section sets, then tasks. A nested key that is
            // missing reaches the nested reader as C# null; that reader rethrows, which aborts the
            // whole project. A nested key that holds JSON null instead yields a default nested
            // object, and the read continues.
            project = new Project();
            try
            {
                project.Project_Name = jo["Project_Name"].ToString();
                project.CreatTime = jo["CreatTime"].ToString();
                // ID must be integer text within int range, because Convert.ToInt32 throws on a
                // fraction or an overflow.
                project.ID = Convert.ToInt32(jo["ID"].ToString());
                Period_Model periodModel;
                ReadPeriod_Model(jo["PeriodModel"], out periodModel);
                project.PeriodModel = periodModel;
                CenterLine_Unit centerLine_Unit;
                ReadCenterLine_Unit(jo["centerLine_Now"], out centerLine_Unit);
                project.centerLine_Now = centerLine_Unit;
                // Each list is created before its loop. foreach over a missing key throws, while a
                // key holding JSON null has no children, so the list stays empty.
                project.SectionSet_units = new List<SectionSet_Unit>();
                foreach (var item in jo["SectionSet_units"])
                {
                    SectionSet_Unit sectionSet_Unit;
                    ReadSectionSet_Unit(item, out sectionSet_Unit);
                    project.SectionSet_units.Add(sectionSet_Unit);
                }
                project.Task_Set = new List<PTask>();
                foreach (var item in jo["Task_Set"])
                {
                    PTask pTask;
                    ReadPTask(item, out pTask);
                    project.Task_Set.Add(pTask);
                }
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// Reads the period first, then the scalar fields, then the data bounds and the progress.
        /// period, DataMessage and Task_progress accept JSON null and give default objects, but a
        /// missing key rethrows up to the caller.
        /// </summary>
        public static void ReadPTask(JToken jo, out PTask pTask)
        {
            pTask = new PTask();
            try
            {
                Period period;
                ReadPeriod(jo["period"], out period);
                pTask.period = period;
                pTask.Project_Name = jo["Project_Name"].ToString();
                pTask.Task_Name = jo["Task_Name"].ToString();
                pTask.Task_ID = Convert.ToInt32(jo["Task_ID"].ToString());
                pTask.StartM = Convert.ToDouble(jo["StartM"].ToString());
                pTask.EndM = Convert.ToDouble(jo["EndM"].ToString());
                pTask.ResultData_Road = jo["ResultData_Road"].ToString();
                pTask.CreatTime = jo["CreatTime"].ToString();
                pTask.CloudData_Road = jo["CloudData_Road"].ToString();
                Data_Message data_Message;
                ReadDataMessage(jo["DataMessage"], out data_Message);
                pTask.DataMessage = data_Message;
                Progress_Message progress_Message;
                ReadProgress_Message(jo["Task_progress"], out progress_Message);
                pTask.Task_progress = progress_Message;
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// This is the smallest nested reader, shared by ReadPTask, ReadPeriod_Model and
        /// ReadSectionSet_Unit; all three keys are required.
        /// </summary>
        public static void ReadPeriod(JToken jo, out Period period)
        {
            period = new Period();
            try
            {
                period.Period_Name = jo["Period_Name"].ToString();
                period.Period_Mean = jo["Period_Mean"].ToString();
                period.ID = Convert.ToInt32(jo["ID"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// Time must be integer text within long range, and each entry of Periods goes through
        /// ReadPeriod in array order.
        /// </summary>
        public static void ReadPeriod_Model(JToken jo, out Period_Model period_Model)
        {
            period_Model = new Period_Model();
            try
            {
                period_Model.Model_Name = jo["Model_Name"].ToString();
                period_Model.Time = Convert.ToInt64(jo["Time"].ToString());
                period_Model.Periods = new List<Period>();
                foreach (var item in jo["Periods"])
                {
                    Period period;
                    ReadPeriod(item, out period);
                    period_Model.Periods.Add(period);
                }
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// Reads the mileage range, then the three element arrays in a fixed order: P_jdf, P_cef,
        /// V_cef. A failing element in any array rethrows, so the arrays after it are never read.
        /// </summary>
        public static void ReadCenterLine_Unit(JToken jo, out CenterLine_Unit centerLine_Unit)
        {
            centerLine_Unit = new CenterLine_Unit();
            try
            {
                centerLine_Unit.CenterLine_Name = jo["CenterLine_Name"].ToString();
                centerLine_Unit.ID = Convert.ToInt32(jo["ID"].ToString());
                centerLine_Unit.StartM = Convert.ToDouble(jo["StartM"].ToString());
                centerLine_Unit.EndM = Convert.ToDouble(jo["EndM"].ToString());
                centerLine_Unit.P_jdf = new List<Plane_jd>();
                centerLine_Unit.P_cef = new List<Plane_ce>();
                centerLine_Unit.V_cef = new List<Vertical_ce>();
                foreach (var item in jo["P_jdf"])
                {
                    Plane_jd plane_Jdf;
                    ReadPlane_jd(item, out plane_Jdf);
                    centerLine_Unit.P_jdf.Add(plane_Jdf);
                }
                foreach (var item in jo["P_cef"])
                {
                    Plane_ce plane_cef;
                    ReadPlane_ce(item, out plane_cef);
                    centerLine_Unit.P_cef.Add(plane_cef);
                }
                foreach (var item in jo["V_cef"])
                {
                    Vertical_ce vertical_Cef;
                    ReadVertical_ce(item, out vertical_Cef);
                    centerLine_Unit.V_cef.Add(vertical_Cef);
                }

            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// Reads the ID and mileage range, then the nested section, then the period, each through
        /// its own reader.
        /// </summary>
        public static void ReadSectionSet_Unit(JToken jo, out SectionSet_Unit sectionSet_Unit)
        {
            sectionSet_Unit = new SectionSet_Unit();
            try
            {
                sectionSet_Unit.ID = Convert.ToInt32(jo["ID"].ToString());
                sectionSet_Unit.StartM = Convert.ToDouble(jo["StartM"].ToString());
                sectionSet_Unit.EndM = Convert.ToDouble(jo["EndM"].ToString());
                Section_Unit section_Unit;
                ReadSection_Unit(jo["section_set_unit"], out section_Unit);
                sectionSet_Unit.section_set_unit = section_Unit;
                Period period;
                ReadPeriod(jo["period"], out period);
                sectionSet_Unit.period = period;
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }
        public static void ReadSection_Unit(JToken jo, out Section_Unit section_Unit)
        {
            section_Unit = new Section_Unit();
            try
            {
                section_Unit.Section_Name = jo["Section_Name"].ToString();
                section_Unit.ID = Convert.ToInt32(jo["ID"].ToString());
                section_Unit.Sec_elementes = new List<Section_element>();
                foreach (var item in jo["Sec_elementes"])
                {
                    Section_element section_Elementes;
                    ReadSection_elementes(item, out section_Elementes);
                    section_Unit.Sec_elementes.Add(section_Elementes);
                }
                // Ds is derived from the completed element list, so this line must stay after the
                // loop; if an element throws, Ds is never computed.
                section_Unit.Ds = DesignSection.Authorize_Ds(section_Unit.Sec_elementes);

            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// All ten bounds are required numeric values, and a missing one rethrows.
        /// </summary>
        public static void ReadDataMessage(JToken jo, out Data_Message data_Message)
        {
            data_Message = new Data_Message();
            try
            {
                data_Message.xmin = Convert.ToDouble(jo["xmin"].ToString());
                data_Message.xmin_all = Convert.ToDouble(jo["xmin_all"].ToString());
                data_Message.xmax = Convert.ToDouble(jo["xmax"].ToString());
                data_Message.xmax_all = Convert.ToDouble(jo["xmax_all"].ToString());
                data_Message.ymin = Convert.ToDouble(jo["ymin"].ToString());
                data_Message.ymin_all = Convert.ToDouble(jo["ymin_all"].ToString());
                data_Message.ymax = Convert.ToDouble(jo["ymax"].ToString());
                data_Message.ymax_all = Convert.ToDouble(jo["ymax_all"].ToString());
                data_Message.hmin_all = Convert.ToDouble(jo["hmin_all"].ToString());
                data_Message.hmax_all = Convert.ToDouble(jo["hmax_all"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        /// <summary>
        /// The ControlPoint and ScanPoint arrays share ReadControlPoint. SevenParameter is read
        /// last, so a failure in either point list rethrows before the parameters are read.
        /// </summary>
        public static void ReadProgress_Message(JToken jo, out Progress_Message progress_Message)
        {
            progress_Message = new Progress_Message();
            try
            {
                progress_Message.FlsSaveRoad = jo["FlsSaveRoad"].ToString();
                progress_Message.AnalysisData1Road = jo["AnalysisData1Road"].ToString();
                progress_Message.ControlPoint = new List<ControlPoint>();
                // sevenParameter is declared here but is assigned only by ReadSevenParameter after
                // both loops have finished.
                SevenParameter sevenParameter;
                foreach (var item in jo["ControlPoint"])
                {
                    ControlPoint controlPoint;
                    ReadControlPoint(item, out controlPoint);
                    progress_Message.ControlPoint.Add(controlPoint);
                }
                progress_Message.ScanPoint = new List<ControlPoint>();
                foreach (var item in jo["ScanPoint"])
                {
                    ControlPoint controlPoint;
                    ReadControlPoint(item, out controlPoint);
                    progress_Message.ScanPoint.Add(controlPoint);
                }
                ReadSevenParameter(jo["SevenParameter"], out sevenParameter);
                progress_Message.SevenParameter = sevenParameter;
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        //{"x":1.0,"y":1.0,"z":1.0,"name":"1"}
        public static void ReadControlPoint(JToken jo, out ControlPoint controlPoint)
        {
            // Keys are the lower-case x, y, z and name shown in the sample above; the coordinates
            // are parsed as doubles and name is kept as text.
            controlPoint = new ControlPoint();
            try
            {
                controlPoint.x = Convert.ToDouble(jo["x"].ToString());
                controlPoint.y = Convert.ToDouble(jo["y"].ToString());
                controlPoint.z = Convert.ToDouble(jo["z"].ToString());
                controlPoint.name = jo["name"].ToString();
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

        //{"dx":1.0,"dy":1.0,"dz":1.0,"k":1.0,"α":1.0,"β":1.0,"γ":1.0}
        /// <summary>
        /// 七参数
        /// </summary>
        public static void ReadSevenParameter(JToken jo, out SevenParameter sevenParameter)
        {
            // The rotation keys are Greek letters, and JObject lookup is exact, so each key must
            // match character for character.
            sevenParameter = new SevenParameter();
            try
            {
                sevenParameter.dx = Convert.ToDouble(jo["dx"].ToString());
                sevenParameter.dy = Convert.ToDouble(jo["dy"].ToString());
                sevenParameter.dz = Convert.ToDouble(jo["dz"].ToString());
                sevenParameter.k = Convert.ToDouble(jo["k"].ToString());
                sevenParameter.α = Convert.ToDouble(jo["α"].ToString());
                sevenParameter.β = Convert.ToDouble(jo["β"].ToString());
                sevenParameter.γ = Convert.ToDouble(jo["γ"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }



        //扫描仪连接信息——--------------------------------------------------------------------->
        public static void ReadScannerConnectParamSet(string path, out List<ScannerConnectParam> LSP)
        {
            // Never throws. An entry that fails is skipped by the inner continue, and a failure
            // reading or parsing the file leaves LSP with whatever had been added. An entry that
            // is JSON null is not skipped, because ReadScannerConnectParam returns a default
            // object for it without throwing, so that default is added.
            LSP = new List<ScannerConnectParam>();
            try
            {
                JToken jt;
                ReadPathToJToken(path, out jt);
                foreach (JToken singleScan in jt)
                {
                    ScannerConnectParam sp;
                    try { ReadScannerConnectParam(singleScan, out sp); } catch { continue; }
                    LSP.Add(sp);
                }
            }
            catch { }
        }

        /// <summary>
        /// Type is an Int32 code cast to ScannerType, and the cast does not check that the code is
        /// a defined member.
        /// </summary>
        public static void ReadScannerConnectParam(JToken jo, out ScannerConnectParam scannerConnectParam)
        {
            scannerConnectParam = new ScannerConnectParam();
            try
            {
                scannerConnectParam.ID = Convert.ToInt32(jo["ID"].ToString());
                scannerConnectParam.IP = jo["IP"].ToString();
                scannerConnectParam.Key = jo["Key"].ToString();
                scannerConnectParam.ScannerName = jo["ScannerName"].ToString();
                scannerConnectParam.Type = (ScannerType)Convert.ToInt32(jo["Type"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }

        }
        //扫描仪连接信息——--------------------------------------------------------------------->
        //软件参数设置——--------------------------------------------------------------------->

        public static void ReadSettingParameter(JToken jo, out Setting_Parameter setting_Parameter)
        {
            // Unlike the other readers, this never rethrows. It tells the caller of a failure only
            // by leaving OU_ColorMap null, and fields parsed before the failure keep their values.
            setting_Parameter = new Setting_Parameter();
            try
            {
                setting_Parameter.ThemeName = jo["ThemeName"].ToString();
                setting_Parameter.MeasureCompany = jo["MeasureCompany"].ToString();
                setting_Parameter.MeasurePerson = jo["MeasurePerson"].ToString();
                setting_Parameter.MeasureMessage= jo["MeasureMessage"].ToString();
                setting_Parameter.Max_Over = Convert.ToDouble(jo["Max_Over"].ToString());
                setting_Parameter.Max_Underbreak = Convert.ToDouble(jo["Max_Underbreak"].ToString());
                setting_Parameter.MileageUnit_Quantity = Convert.ToDouble(jo["MileageUnit_Quantity"].ToString());
                setting_Parameter.MileageUnit_Section = Convert.ToDouble(jo["MileageUnit_Section"].ToString());
                setting_Parameter.Mileage_User = Convert.ToDouble(jo["Mileage_User"].ToString());
                setting_Parameter.Width_CutSection = Convert.ToDouble(jo["Width_CutSection"].ToString());
                setting_Parameter.BallRidus = Convert.ToDouble(jo["BallRidus"].ToString());
                setting_Parameter.FilterOverPoint_Limit = Convert.ToDouble(jo["FilterOverPoint_Limit"].ToString());
                setting_Parameter.OU_ColorMap = new List<ColorPicker>();
                foreach (var item in jo["OU_ColorMap"])
                {
                    ColorPicker colorPicker;
                    ReadColorPicker(item, out colorPicker);
                    setting_Parameter.OU_ColorMap.Add(colorPicker);
                }
                // IsAutoSaveCloud defaults to true and turns false when the token text contains
                // "0" or "lse". A JSON false gives the text "False", which matches "lse"; 0
                // matches the first test; true and 1 stay true. If the key is missing, ToString
                // throws after the color map was read, so the catch still nulls OU_ColorMap.
                setting_Parameter.IsAutoSaveCloud = true;
                if (jo["IsAutoSaveCloud"].ToString().Contains("0")) setting_Parameter.IsAutoSaveCloud = false;
                else if (jo["IsAutoSaveCloud"].ToString().Contains("lse")) setting_Parameter.IsAutoSaveCloud = false;
            }
            catch { setting_Parameter.OU_ColorMap = null; }
        }

        //软件参数设置——--------------------------------------------------------------------->


        public static void ReadColorPicker(JToken jo, out ColorPicker colorPicker)
        {
            // R, G and B go through Convert.ToByte, so each must be integer text from 0 to 255; a
            // value such as 256 or -1 throws and is rethrown.
            colorPicker = new ColorPicker();
            try
            {
                colorPicker.name = jo["name"].ToString();
                colorPicker.R = Convert.ToByte(jo["R"].ToString());
                colorPicker.G = Convert.ToByte(jo["G"].ToString());
                colorPicker.B = Convert.ToByte(jo["B"].ToString());
                string left_limit = jo["left_limit"].ToString();
                if (left_limit == "-Infinity") colorPicker.left_limit = double.NegativeInfinity;
                else colorPicker.left_limit = Convert.ToDouble(jo["left_limit"].ToString());
                string right_limit = jo["right_limit"].ToString();
                if (right_limit == "Infinity") colorPicker.right_limit = double.PositiveInfinity;
                else colorPicker.right_limit = Convert.ToDouble(jo["right_limit"].ToString());
            }
            catch { if (jo?.Type != JTokenType.Null) throw; }
        }

    }
}
