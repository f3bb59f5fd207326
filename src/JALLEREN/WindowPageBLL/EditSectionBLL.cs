/*
 * Keeps an editable copy of the shared section list PublicResource.WorldClass.section_set in OSU,
 * with SectionName_Ds mirroring the section names in the same order. Ini sorts the shared list by
 * ID and loads it. AddSec and DeleteSec change both OSU and the shared list immediately. Save
 * checks the names for duplicates, then rebuilds the shared list from OSU and persists it with
 * SaveSectionSet. OSU and the shared list hold the same Section_Unit objects, so field edits show
 * in both at once.
 */
using Math_House;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.WindowPageBLL
{
    public class EditSectionBLL : NotityHelper
    {
        public void Ini()
        {
            OSU = new ObservableCollection<Section_Unit>();
            SectionName_Ds = new List<string>();
            // The sorted order is written back into the shared list, so the list stays in ID order
            // after loading.
            PublicResource.WorldClass.section_set = 
                PublicResource.WorldClass.section_set.OrderBy(l => l.ID).ToList();
            for(int i=0;i< PublicResource.WorldClass.section_set.Count; i++)
            {
                OSU.Add(PublicResource.WorldClass.section_set[i]);
                SectionName_Ds.Add(PublicResource.WorldClass.section_set[i].Section_Name);
            }
        }

        /// <summary>
        /// 刷新断面
        /// </summary>
        public void IniSec()
        {
            // The list is replaced rather than cleared, so a reference to SectionName_Ds taken
            // earlier keeps the old names.
            SectionName_Ds = new List<string>();
            for (int i = 0; i < OSU.Count; i++)
            {
                SectionName_Ds.Add(OSU[i].Section_Name);
            }
        }

        /// <summary>
        /// 增加断面
        /// </summary>
        /// <param name="inputname">名称</param>
        public void AddSec(string inputname)
        {
            // Picks the lowest ID not yet in use. After sorting, the first position whose ID
            // differs from its index is free; if no position differs, the ID after the last one is
            // used. Examples: IDs 0, 1, 3 give 2; IDs 0, 1, 2 give 3; an empty list gives 0.
            var byId = OSU.OrderBy(l => l.ID).ToList();
            var added = new Section_Unit
            {
                Section_Name = inputname,
                ID = byId.Count,
                Sec_elementes = new List<Section_element>(),
                Ds = new DesignSection(),
            };
            for(int i = 0;i < byId.Count; i++)
            {
                if (byId[i].ID != i)
                {
                    added.ID = i;
                    break;
                }
            }
            // The new name is not checked against existing names here; only Save rejects
            // duplicates.
            OSU.Add(added);
            PublicResource.WorldClass.section_set.Add(added);
            IniSec();
        }

        private ObservableCollection<Section_Unit> osu = new ObservableCollection<Section_Unit>();

        public ObservableCollection<Section_Unit> OSU
        {
            get
            {
                return osu;
            }
            set
            {
                if (osu == value)
                    return;
                osu = value;
                RisPropertyChanged("OSU");
            }
        }

        private Section_Unit selection_su = new Section_Unit();

        public Section_Unit Selection_su
        {
            get
            {
                return selection_su;
            }
            set
            {
                // Null is ignored, so the last selected section stays selected.
                if (selection_su == value || value == null)
                    return;
                selection_su = value;
                RisPropertyChanged("Selection_su");
            }
        }

        public void DeleteSec()
        {
            if(Selection_su == null)
            {
                RisMessageBoxBroadCastEvent("请选择断面");
                return;
            }

            // The section with ID 0 is the preset first section: it can be edited but not deleted.
            if(Selection_su.ID == 0)
            {
                RisMessageBoxBroadCastEvent("首断面为预设断面只能修改，无法删除");
                return;
            }

            DetermineBox db = new DetermineBox
                ("删除操作将会删除项目中所有使用的该断面！是否继续？");
            if (db.ShowDialog() == false)
                return;

            // The shared entry is found by name, not by reference, so with duplicate names the
            // first match is removed. If nothing matches, only OSU changes.
            Section_Unit su =  PublicResource.WorldClass.section_set.Find(l => l.Section_Name == Selection_su.Section_Name);
            if(su!=null)
            {
                PublicResource.WorldClass.section_set.Remove(su);
            }

            OSU.Remove(Selection_su);
            IniSec();
        }

        private string sectionname = "";

        public string Section_Name
        {
            get
            {
                return sectionname;
            }
            set
            {
                // Null is ignored; any other value notifies, including the current one.
                if (value == null)
                    return;
                sectionname = value;
                RisPropertyChanged("Section_Name");
            }
        }

        public List<Section_element> Sec_elementes { get; set; }
        public string ID { get; set; }

        public List<string> SectionName_Ds = new List<string>();

        public void Save()
        {
            // Compares every pair once (i < j) using exact, case-sensitive string equality, and
            // stops at the first clash. Example: the names A, B, A fail at i = 0, j = 2 and report
            // A. Nothing is written in that case.
            for (int i = 0; i < OSU.Count; i++)
            {
                for(int j = 0; j < OSU.Count; j++)
                {
                    if(i < j)
                    {
                        if (OSU[i].Section_Name == OSU[j].Section_Name)
                        {
                            RisMessageBoxBroadCastEvent("保存失败，原因：命名冲突：" + OSU[i].Section_Name);
                            return;
                        }
                    }
                }
            }
            // A new list in OSU order replaces the shared one, so the saved order is whatever OSU
            // holds, which is not necessarily sorted by ID.
            PublicResource.WorldClass.section_set = new List<Section_Unit>();
            foreach (Section_Unit temp in OSU)
            {
                PublicResource.WorldClass.section_set.Add(temp);
            }
            PublicResource.SaveSectionSet();
        }
    }
}
