/*
 * Holds the editable state of a section editor: the element rows bound to a grid, the selected
 * row, the list of section names with the current one, and fields for a single element. Ini, Ini2,
 * Update and both Updata overloads fill the grid with field-by-field copies of elements, so edits
 * leave the source lists untouched. Choosing a different section name reloads that section through
 * Update, which then invokes the _even callback to request a redraw. isChange records that the
 * element list was replaced, and Ini and Ini2 clear it after their load.
 */
using Math_House;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.UserPageBLL
{
    /// <summary>
    /// Signature of the redraw callback; it takes no arguments and returns nothing.
    /// </summary>
    public delegate void UpdateSecPhoto();
    public class SectionPageBLL : NotityHelper
    {
        public UpdateSecPhoto _even;

        /// <summary>
        /// Invokes the subscribed redraw callback; with no subscriber, nothing happens.
        /// </summary>
        public void UpdateDrawing()
        {
            _even?.Invoke();
        }

        /// <summary>
        /// Set to true whenever OSecEle is replaced. Ini and Ini2 set it back to false after
        /// loading, so a true value marks a later replacement.
        /// </summary>
        public bool isChange = false;
        /// <summary>
        /// Element count of the collection last assigned to OSecEle, used to detect that a
        /// replacement collection has grown.
        /// </summary>
        int OS_num = 0;
        /// <summary>
        /// 断面编辑的DataGrid绑定的内容
        /// </summary>
        public ObservableCollection<Section_element> OSecEle
        {
            get { return section_Elementes; }
            set
            {
                // Only a different collection reference is processed. Reassigning the same
                // instance changes nothing and raises no notification.
                if (section_Elementes != value)
                {
                    // The new collection may be longer than the last one, and the last one must
                    // not have been empty. In that case the first new element is joined to the
                    // element before it, by copying that element's end point into its start point.
                    // Example: previous count 3 and new count 5, so value[3] takes value[2]'s
                    // End_x and End_y as its start, and OS_num becomes 5. Only that one element is
                    // joined.
                    if (value.Count > OS_num && OS_num > 0)
                    {
                        value[OS_num].Start_x = value[OS_num - 1].End_x;
                        value[OS_num].Start_y = value[OS_num - 1].End_y;
                        OS_num = value.Count;
                    }
                    else
                    {
                        // Shorter, equal or first collections are taken as they are, and only
                        // their count is recorded. The loaders assign an empty collection first,
                        // so OS_num drops to 0. Elements added afterwards with Add are not joined,
                        // because Add does not pass through this setter.
                        OS_num = value.Count;
                    }
                    section_Elementes = value;
                    isChange = true;
                    RisPropertyChanged("OSecEle");
                }
            }
        }
        /// <summary>
        /// 用户选择的数据行
        /// </summary>
        public Section_element Selection_sec { get { return selection_sec; } set { if (selection_sec != value) { if (value != null) { selection_sec = value; RisPropertyChanged("Selection_sec"); } } } }
        /// <summary>
        /// 窗体使能
        /// </summary>
        public bool IsEnable { get { return isenable; } set { isenable = value; RisPropertyChanged("IsEnable"); } }
        /// <summary>
        /// 当前断面名
        /// </summary>
        public string NowSecName {
            get { return nowsecname; }
            set
            {
                if (nowsecname != value)
                {
                    if (nowsecname != "")
                    {
                        Update(value);
                    }
                    nowsecname = value;
                    RisPropertyChanged("NowSecName");
                }
            }
        }
        /// <summary>
        /// 曲线名集
        /// </summary>
        public ObservableCollection<string> Osec { get { return osec; } set { osec = value; RisPropertyChanged("Osec"); } }
        /// <summary>
        /// 断面编辑项-断面名
        /// </summary>
        public string Section_Name { get { return section_Name; } set { section_Name = value; RisPropertyChanged("Section_Name"); } }
        /// <summary>
        /// 断面编辑-起点X坐标
        /// </summary>
        public double Start_x { get { return startx; } set { if (!double.IsNaN(value)) { startx = value; RisPropertyChanged("Start_x"); } } }
        /// <summary>
        /// 断面编辑-起点Y坐标
        /// </summary>
        public double Start_y { get { return starty; } set { if (!double.IsNaN(value)) { starty = value; RisPropertyChanged("Start_y"); } } }
        /// <summary>
        /// 断面编辑-终点X坐标
        /// </summary>
        public double End_x { get { return endx; } set { endx = value; RisPropertyChanged("End_x"); } }
        /// <summary>
        /// 断面编辑-终点Y坐标
        /// </summary>
        public double End_y { get { return endy; } set { endy = value; RisPropertyChanged("End_y"); } }
        /// <summary>
        /// 断面编辑-R
        /// </summary>
        public double R { get { return r; } set { r = value; RisPropertyChanged("R"); } }
        /// <summary>
        /// 断面编辑-长度
        /// </summary>
        public double Length { get { return length; } set { length = value; RisPropertyChanged("Length"); } }
        /// <summary>
        /// 断面编辑-窗体类型集合
        /// </summary>
        public List<Kind_se> Type_Ds { get { return type_ds; } set { type_ds = value; RisPropertyChanged("Type_Ds"); } }
        /// <summary>
        /// 断面编辑-当前窗体类型
        /// </summary>
        public Kind_se kind { get { return type; } set { if (this.type != value) { this.type = value; RisPropertyChanged("kind"); } } }

        /// <summary>
        /// 初始化断面编辑的DataGrid绑定的内容
        /// </summary>
        /// <param name="LSEU">断面单元</param>
        public void Ini(Section_Unit LSEU)
        {
            // The empty catch swallows any exception during loading, keeping whatever was loaded
            // up to that point.
            try
            {
                // Each call appends these three kinds to Type_Ds, the list of kind options offered
                // for an element.
                Type_Ds.Add(Kind_se.结束点);
                Type_Ds.Add(Kind_se.中间点);
                Type_Ds.Add(Kind_se.开始点);
                if (LSEU != null)
                {
                    List<Section_element> elements = LSEU.Sec_elementes;//将检偏线导入编辑列表
                    if (elements != null)
                    {
                        // The new collection goes through the OSecEle setter, which sets isChange.
                        // Each source element is copied field by field, so editing rows leaves
                        // LSEU.Sec_elementes unchanged.
                        OSecEle = new ObservableCollection<Section_element>();
                        for (int i = 0; i < elements.Count; i++)
                        {
                            Section_element l = elements[i];
                            Section_element sec = new Section_element()
                            {
                                R = l.R,
                                kind = l.kind,
                                End_x = l.End_x,
                                End_y = l.End_y,
                                Start_x = l.Start_x,
                                Start_y = l.Start_y,
                                Length = l.Length
                            };
                            OSecEle.Add(sec);
                        }
                    }
                }
            }
            catch
            { }
            // Reset after loading so that the load itself does not count as a change.
            isChange = false;
        }

        /// <summary>
        /// Loads like Ini, then fills the name list from Lstr and selects the entry equal to
        /// LSEU.Section_Name.
        /// </summary>
        public void Ini2(Section_Unit LSEU, List<string> Lstr)
        {
            try
            {
                Type_Ds.Add(Kind_se.结束点);
                Type_Ds.Add(Kind_se.中间点);
                Type_Ds.Add(Kind_se.开始点);
                if (LSEU != null)
                {
                    List<Section_element> elements = LSEU.Sec_elementes;//将检偏线导入编辑列表
                    if (elements != null)
                    {
                        OSecEle = new ObservableCollection<Section_element>();
                        for (int i = 0; i < elements.Count; i++)
                        {
                            Section_element l = elements[i];
                            Section_element sec = new Section_element()
                            {
                                R = l.R,
                                kind = l.kind,
                                End_x = l.End_x,
                                End_y = l.End_y,
                                Start_x = l.Start_x,
                                Start_y = l.Start_y,
                                Length = l.Length
                            };
                            OSecEle.Add(sec);
                        }
                    }
                    if (Lstr != null)
                    {
                        Osec = new ObservableCollection<string>();
                        int currentIndex = 0;
                        for (int i = 0; i < Lstr.Count; i++)
                        {
                            Osec.Add(Lstr[i]);
                            if (Lstr[i] == LSEU.Section_Name)
                            {
                                // The last matching entry wins; if no entry matches, index 0 is
                                // kept.
                                currentIndex = i;
                            }
                        }
                        // If Lstr is empty, Osec[0] throws and the catch below swallows the
                        // exception. Setting NowSecName reloads the grid through Update only if a
                        // name was already selected and the new name differs from it.
                        NowSecName = Osec[currentIndex];
                    }
                }
            }
            catch
            { }
            isChange = false;
        }

        public void Delete()
        {
            if (this.Selection_sec == null)
            {
                DetermineBox db = new DetermineBox("是否删除所有信息");
                // Only a false result keeps the list and shows the prompt to select a row; any
                // other result clears all elements.
                if (db.ShowDialog() == false)
                {
                    RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
                }
                else
                {
                    RisMessageBoxBroadCastEvent("全部删除成功!");
                    OSecEle.Clear();
                }
            }
            else
            {
                RisMessageBoxBroadCastEvent("删除成功!");
                this.OSecEle.Remove(this.Selection_sec);
                // The backing field is cleared directly because the Selection_sec setter ignores
                // null.
                selection_sec = null;
            }
        }

        /// <summary>
        /// Looks the section up by name in the global section set. If no section has that name, the
        /// grid is not changed and no redraw is requested.
        /// </summary>
        public void Update(string secName)
        {
            Section_Unit unit = PublicResource.WorldClass.section_set.Find(l => l.Section_Name == secName);
            if (unit != null)
            {
                List<Section_element> L = unit.Sec_elementes;
                OSecEle = new ObservableCollection<Section_element>();
                for (int j = 0; j < L.Count; j++)
                {
                    Section_element sec = new Section_element()
                    {
                        End_x = L[j].End_x,
                        End_y = L[j].End_y,
                        Start_x = L[j].Start_x,
                        Start_y = L[j].Start_y,
                        R = L[j].R,
                        kind = L[j].kind,
                        Length = L[j].Length
                    };
                    OSecEle.Add(sec);
                }
                // The redraw is requested only after the new elements are in the grid.
                UpdateDrawing();
            }
        }

        /// <summary>
        /// Replaces the grid with copies of the given elements. It requests no redraw and leaves
        /// the name list as it is.
        /// </summary>
        public void Updata(List<Section_element> l)
        {
            OSecEle = new ObservableCollection<Section_element>();
            for (int j = 0; j < l.Count; j++)
            {
                Section_element sec = new Section_element()
                {
                    End_x = l[j].End_x,
                    End_y = l[j].End_y,
                    Start_x = l[j].Start_x,
                    Start_y = l[j].Start_y,
                    R = l[j].R,
                    kind = l[j].kind,
                    Length = l[j].Length
                };
                OSecEle.Add(sec);
            }
        }

        /// <summary>
        /// Loads copies of LSEU's elements, then rebuilds the name list from units and selects
        /// LSEU's name, or the first name if none matches.
        /// </summary>
        public void Updata(Section_Unit LSEU, List<Section_Unit> units)
        {
            List<Section_element> l = LSEU.Sec_elementes;
            OSecEle = new ObservableCollection<Section_element>();
            for (int j = 0; j < l.Count; j++)
            {
                Section_element sec = new Section_element()
                {
                    End_x = l[j].End_x,
                    End_y = l[j].End_y,
                    Start_x = l[j].Start_x,
                    Start_y = l[j].Start_y,
                    R = l[j].R,
                    kind = l[j].kind,
                    Length = l[j].Length
                };
                OSecEle.Add(sec);
            }
            if (units != null)
            {
                Osec = new ObservableCollection<string>();
                int currentIndex = 0;
                for (int i = 0; i < units.Count; i++)
                {
                    Osec.Add(units[i].Section_Name);
                    if (units[i].Section_Name == LSEU.Section_Name)
                    {
                        currentIndex = i;
                    }
                }
                // Assigning NowSecName may call Update, which replaces the elements just loaded
                // with the global set's copy of that section.
                NowSecName = Osec[currentIndex];
            }
            else
            {
                // Without units, LSEU's name is appended to the existing list, and that last entry
                // becomes the current name.
                Osec.Add(LSEU.Section_Name);
                NowSecName = Osec[Osec.Count - 1];
            }

        }

        /// <summary>
        /// Passes the text to the inherited message-box broadcast event.
        /// </summary>
        public void MessageShow(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }
        //--------------------------------------------
        #region 私有变量
        private ObservableCollection<Section_element> section_Elementes = new ObservableCollection<Section_element>();
        /// <summary>
        /// Selection_sec ignores null assignments, so this field is cleared only by Delete writing
        /// to it directly.
        /// </summary>
        private Section_element selection_sec = null;
        private bool isenable = true;
        /// <summary>
        /// Starts empty, so the first name assigned to NowSecName is stored without calling Update;
        /// each later change of name reloads the elements.
        /// </summary>
        private string nowsecname = "";
        private ObservableCollection<string> osec = new ObservableCollection<string>();
        private string section_Name = "";
        /// <summary>
        /// Start_x and Start_y ignore NaN assignments and keep their previous value; End_x and
        /// End_y have no such check.
        /// </summary>
        private double startx = 0;
        private double starty = 0;
        private double endx = 0;
        private double endy = 0;
        private double r = 0;
        private double length = 0;
        private List<Kind_se> type_ds = new List<Kind_se>();
        /// <summary>
        /// kind notifies only when the value differs, and it starts at the start-point kind.
        /// </summary>
        private Kind_se type = Kind_se.开始点;
        #endregion
    }
}
