/*
 * Describes the saved workspace as an object tree. WorldClass holds the project list plus shared
 * libraries of period templates, design sections and centre lines. Each Project picks one period
 * template and one centre line, maps mileage ranges to sections, and owns its tasks. Each task
 * records its mileage range, data paths, result extents and registration progress. Collection and
 * sub-object properties start non-null, and [JsonIgnore] marks runtime data that stays out of the
 * saved JSON.
 */
using System.Collections.Generic;
using Math_House;
using Newtonsoft.Json;

namespace TOUModel
{
    /// <summary>工作空间：全部项目、分期模板、断面库、中线库</summary>
    public class WorldClass
    {
        /// <summary>
        /// The lists start empty, so a fresh workspace can be added to at once. Under Newtonsoft's
        /// default settings, objects referenced from a project are written as full copies. After
        /// loading, a project's PeriodModel or centerLine_Now is therefore a separate instance from
        /// the matching library entry.
        /// </summary>
        public List<Project> project_set { get; set; } = new List<Project>();
        public List<Period_Model> Period_Models { get; set; } = new List<Period_Model>();
        public List<Section_Unit> section_set { get; set; } = new List<Section_Unit>();
        public List<CenterLine_Unit> centerLine_set { get; set; } = new List<CenterLine_Unit>();
    }

    public class Project
    {
        public int ID { get; set; }
        public string Project_Name { get; set; }
        public string CreatTime { get; set; }
        public Period_Model PeriodModel { get; set; }
        public CenterLine_Unit centerLine_Now { get; set; }
        public List<SectionSet_Unit> SectionSet_units { get; set; } = new List<SectionSet_Unit>();
        public List<PTask> Task_Set { get; set; } = new List<PTask>();
    }

    public class PTask
    {
        public int Task_ID { get; set; }
        public string Task_Name { get; set; }
        public string Project_Name { get; set; }
        public Period period { get; set; }
        public double StartM { get; set; }
        public double EndM { get; set; }
        public string CreatTime { get; set; }
        public string CloudData_Road { get; set; }
        public string ResultData_Road { get; set; }
        /// <summary>
        /// Created together with the task, so callers can write extents and progress without a null
        /// check.
        /// </summary>
        public Data_Message DataMessage { get; set; } = new Data_Message();
        public Progress_Message Task_progress { get; set; } = new Progress_Message();
    }

    /// <summary>成果数据范围，lp_* 为展开图的点（不存入项目文件）</summary>
    public class Data_Message
    {
        public double xmin { get; set; }
        public double xmin_all { get; set; }
        public double xmax { get; set; }
        public double xmax_all { get; set; }
        public double ymin { get; set; }
        public double ymin_all { get; set; }
        public double ymax { get; set; }
        public double ymax_all { get; set; }
        public double hmin_all { get; set; }
        public double hmax_all { get; set; }
        /// <summary>
        /// Like NTunnel_point.Num, lp_num is kept apart from the array lengths. All six lp_ values
        /// keep their defaults after loading from JSON.
        /// </summary>
        [JsonIgnore] public int lp_num { get; set; }
        [JsonIgnore] public double[] lp_M { get; set; }
        [JsonIgnore] public float[] lp_Xs { get; set; }
        [JsonIgnore] public float[] lp_Ys { get; set; }
        [JsonIgnore] public float[] lp_Xe { get; set; }
        [JsonIgnore] public float[] lp_Ds { get; set; }
    }

    public class Progress_Message
    {
        public string FlsSaveRoad { get; set; }
        public string AnalysisData1Road { get; set; }
        public List<ControlPoint> ControlPoint { get; set; } = new List<ControlPoint>();
        public List<ControlPoint> ScanPoint { get; set; } = new List<ControlPoint>();
        public SevenParameter SevenParameter { get; set; } = new SevenParameter();
    }

    public class Period
    {
        public int ID { get; set; }
        public string Period_Name { get; set; }
        public string Period_Mean { get; set; }
    }

    public class Period_Model
    {
        public string Model_Name { get; set; }
        public long Time { get; set; }
        public List<Period> Periods { get; set; } = new List<Period>();
    }

    /// <summary>分期与断面的对应：里程段内使用的设计断面</summary>
    public class SectionSet_Unit
    {
        public int ID { get; set; }
        public double StartM { get; set; }
        public double EndM { get; set; }
        public Period period { get; set; }
        /// <summary>
        /// This holds a whole Section_Unit, so its element list is written again inside every entry
        /// that uses it.
        /// </summary>
        public Section_Unit section_set_unit { get; set; }
    }

    public class Section_Unit
    {
        public int ID { get; set; }
        public string Section_Name { get; set; }
        public List<Section_element> Sec_elementes { get; set; } = new List<Section_element>();
        /// <summary>
        /// Ds is not saved; Sec_elementes is the stored form. After loading, Ds keeps its default
        /// value until other code assigns it.
        /// </summary>
        [JsonIgnore] public DesignSection Ds { get; set; }
    }

    public class CenterLine_Unit
    {
        public int ID { get; set; }
        public string CenterLine_Name { get; set; }
        public double StartM { get; set; }
        public double EndM { get; set; }
        public List<Plane_jd> P_jdf { get; set; } = new List<Plane_jd>();
        public List<Plane_ce> P_cef { get; set; } = new List<Plane_ce>();
        public List<Vertical_ce> V_cef { get; set; } = new List<Vertical_ce>();
    }
}
