/*
 * Manages per-period section units within a mileage range. Ini lists the Period_Model templates
 * held by PublicResource.WorldClass, and IniPeriod picks one by name, sorts its periods by ID and,
 * unless editing, creates one SectionSet_Unit per period spanning StartMileage to EndMileage with
 * PublicResource.Sec_Default. Selecting a PeriodName runs IniSectionSet, which shows that period's
 * units in OSecSet ordered by start mileage. IniSection and IniSecDs supply section names from
 * WorldClass.section_set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.UserPageBLL
{
    public class PeriodPageBLL : NotityHelper
    {
        /// <summary>
        /// Must hold the wanted range before IniPeriod runs, since each new unit copies both values
        /// at creation.
        /// </summary>
        public double StartMileage = 0, EndMileage = 0;
        /// <summary>
        /// 初始化
        /// </summary>
        public void Ini()
        {
            // PeriodModel then refers to the Period_Models list itself, so changes IniPeriod makes
            // to a model's Periods land on the shared template.
            isChosePeriodModel = false;
            PeriodModel = new List<Period_Model>();
            Model_Ds = new List<string>();
            SecSet_All = new List<SectionSet_Unit>();
            if (PublicResource.WorldClass.Period_Models.Count > 0)
            {
                PeriodModel = PublicResource.WorldClass.Period_Models;
                for (int i = 0; i < PublicResource.WorldClass.Period_Models.Count; i++)
                {
                    Model_Ds.Add(PeriodModel[i].Model_Name);
                }
            }
        }
        /// <summary>
        /// isEdit true keeps the existing SecSet_All and only refreshes the period names; false
        /// discards SecSet_All and builds one unit per period.
        /// </summary>
        public void IniPeriod(string modelname, bool isEdit = false)
        {
            isChosePeriodModel = true;
            // Find returns the first template with that name, or null, which shows 当前模板不存在！请刷新 and
            // leaves the lists as they were.
            Period_Model pm = PeriodModel.Find(l => l.Model_Name == modelname);
            if (pm != null)
            {
                PeriodName_Ds.Clear();
                // The ID-sorted list is written back to the template, so the new order also
                // applies to the shared model.
                pm.Periods = pm.Periods.OrderBy(l => l.ID).ToList();
                int Num = 0;
                if(!isEdit)
                SecSet_All = new List<SectionSet_Unit>();
                for (int i = 0; i < pm.Periods.Count; i++)
                {
                    PeriodName_Ds.Add(pm.Periods[i].Period_Name);
                    // Num gives new units IDs 1 to n in sorted period order, e.g. three periods
                    // give IDs 1, 2 and 3.
                    Num++;
                    if (!isEdit)
                    {
                        SectionSet_Unit s_u = new SectionSet_Unit()
                        {
                            StartM = StartMileage,
                            EndM = EndMileage,
                            ID = Num,
                            section_set_unit = PublicResource.Sec_Default,
                            period = pm.Periods[i],
                        };
                        SecSet_All.Add(s_u);
                    }
                }
                // Clearing the field without the setter makes the next assignment count as a
                // change, so IniSectionSet runs even when the first period has the same name as
                // the previous selection.
                periodname = null;
                if (PeriodName_Ds.Count > 0)
                    PeriodName = PeriodName_Ds[0];
            }
            else
            {
                RisMessageBoxBroadCastEvent("当前模板不存在！请刷新");
            }

        }
        /// <summary>
        /// 初始化分段的属性内容
        /// </summary>
        /// <param name="periodname">分段名称</param>
        public void IniSectionSet(string periodname)
        {
            isShiftSec = false;
            // Units are matched by their period's name and listed by ascending StartM, e.g. starts
            // 500, 0 and 200 show as 0, 200, 500.
            SecSet_now = SecSet_All.FindAll(l => l.period.Period_Name == periodname).ToList();
            SecSet_now = SecSet_now.OrderBy(l => l.StartM).ToList();
            // A new collection is assigned so the setter notifies the page of the new rows.
            OSecSet = new ObservableCollection<SectionSet_Unit>();
            for (int i = 0; i < SecSet_now.Count; i++)
            {
                OSecSet.Add(SecSet_now[i]);
            }
        }
        /// <summary>
        /// Returns the names of WorldClass.section_set in list order through the out parameter;
        /// IniSecDs below places the same names into the bindable Sec_Ds.
        /// </summary>
        public void IniSection(out List<string> LSec)
        {
            LSec = new List<string>();
            for (int i = 0; i < PublicResource.WorldClass.section_set.Count; i++)
            {
                LSec.Add(PublicResource.WorldClass.section_set[i].Section_Name);
            }
        }
        private ObservableCollection<string> sec_ds  = new ObservableCollection<string>();

        public ObservableCollection<string> Sec_Ds
        {
            get { return sec_ds; }
            set { sec_ds = value; RisPropertyChanged("Sec_Ds"); }
        }
        public void IniSecDs()
        {
            Sec_Ds = new ObservableCollection<string>();
            for (int i = 0; i < PublicResource.WorldClass.section_set.Count; i++)
            {
                Sec_Ds.Add(PublicResource.WorldClass.section_set[i].Section_Name);
            }
        }
        #region 属性&&变量
        public bool isChosePeriodModel = false;
        public bool isChange = true;
        private string periodname = null;

        public string PeriodName
        {
            get { return periodname; }
            set
            {
                // IniSectionSet runs only for a changed, non-null name; null leaves OSecSet as it
                // was, and notification fires on every set.
                if (value != periodname)
                {
                    if (value != null)
                    {
                        IniSectionSet(value);
                    }
                }
                periodname = value;
                RisPropertyChanged("PeriodName");
            }
        }
        private ObservableCollection<string> periodName_Ds = new ObservableCollection<string>();

        public ObservableCollection<string> PeriodName_Ds
        {
            get { return periodName_Ds; }
            set { periodName_Ds = value; RisPropertyChanged("PeriodName_Ds"); }
        }
        private ObservableCollection<Period> operiod = new ObservableCollection<TOUModel.Period>();

        public ObservableCollection<Period> Operiod
        {
            get { return operiod; }
            set
            {
                if (operiod != value)
                {
                    operiod = value;
                    RisPropertyChanged("Operiod");
                }
            }
        }
        private List<Period_Model> periodModel = new List<TOUModel.Period_Model>();

        public List<Period_Model> PeriodModel
        {
            get { return periodModel; }
            set
            {
                if (periodModel != value)
                {
                    periodModel = value;
                    RisPropertyChanged("PeriodModel");
                }
            }
        }
        public List<SectionSet_Unit> SecSet_All = new List<SectionSet_Unit>();
        public List<SectionSet_Unit> SecSet_now = new List<SectionSet_Unit>();
        public bool isShiftSec = false;
        private ObservableCollection<SectionSet_Unit> oSecSet = new System.Collections.ObjectModel.ObservableCollection<SectionSet_Unit>();

        public ObservableCollection<SectionSet_Unit> OSecSet
        {
            get { return oSecSet; }
            set { oSecSet = value; RisPropertyChanged("OSecSet"); }
        }
        private SectionSet_Unit secset = new SectionSet_Unit();

        public SectionSet_Unit Secset_selection
        {
            get { return secset; }
            set { secset = value; RisPropertyChanged("Secset_selection"); }
        }
        private double startm = 0;

        public double StartM
        {
            get { return startm; }
            set { startm = value; RisPropertyChanged("StartM"); }
        }
        private double endm = 0;

        public double EndM
        {
            get { return endm; }
            set { endm = value; RisPropertyChanged("EndM"); }
        }
        private string secname = null;

        public string Section_Name
        {
            get { return secname; }
            set { secname = value; RisPropertyChanged("Section_Name"); }
        }
        private Section_Unit secunit = new TOUModel.Section_Unit();

        public Section_Unit section_set_unit
        {
            get { return secunit; }
            set { secunit = value; RisPropertyChanged("section_set_unit"); }
        }
        private List<string> model_ds = new List<string>();

        public List<string> Model_Ds
        {
            get { return model_ds; }
            // Null assignments are ignored here and in ModelName, so neither can be set back to
            // null through its setter.
            set { if (value != null) { model_ds = value; RisPropertyChanged("Model_Ds"); } }
        }
        private string model = null;

        public string ModelName
        {
            get { return model; }
            set { if (value != null) { model = value; RisPropertyChanged("ModelName"); }
            }
        }
        private bool isLookSec = false;

        public bool IsLookSec
        {
            get { return isLookSec; }
            set { isLookSec = value; RisPropertyChanged("IsLookSec"); }
        }
        #endregion
    }
}
