/*
 * Holds the editable list of vertical curve records for a center line and loads it from the shared
 * PublicResource.centerline_unit. Ini sorts the shared V_cef list by Mileage, copies each record
 * into Vertical_Cefs and clears isChangeVce, while Updata fills Vertical_Cefs with the caller's
 * own objects. Both set Kind_vce from K, so any kind a record already carried is replaced.
 * Delete_vce works on Vertical_Cefs through Selection_ve: it removes the selected record or, when
 * nothing is selected, clears the whole list after a confirmation. Most of the scalar properties
 * notify only when their value actually changes.
 */
using Math_House;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.UserPageBLL
{
    public class CenterLineHPageBLL : NotityHelper
    {

        private CenterLine_Unit centerLine_Unit = new CenterLine_Unit();

        public CenterLine_Unit CenterLine_Unit
        {
            get { return centerLine_Unit; }
            set
            {
                if (centerLine_Unit == value)
                    return;
                centerLine_Unit = value;
                RisPropertyChanged("CenterLine_Unit");
            }
        }

        private string centerLine_Name = null;

        public string CenterLine_Name
        {
            get { return centerLine_Name; }
            // Unlike CenterLine_Unit, this setter has no equality check, so every assignment
            // raises a change notification, even one with the same text.
            set
            {
                centerLine_Name = value;
                RisPropertyChanged("CenterLine_Name");
            }
        }

        /// <summary>
        /// Dirty flag for the vertical curve list. Only the Vertical_Cefs setter sets it, and only
        /// when a different collection is assigned. Adding to, removing from or clearing the
        /// existing collection leaves it unchanged, and Ini resets it to false.
        /// </summary>
        public bool isChangeVce = false;

        #region vce_XML

        /// <summary>
        /// Loads the shared vertical curve records into a fresh Vertical_Cefs. When centerline_unit
        /// or its V_cef list is null, Vertical_Cefs keeps its current contents, but isChangeVce is
        /// still reset.
        /// </summary>
        public void Ini()
        {
            if (PublicResource.centerline_unit != null)
            {
                if (PublicResource.centerline_unit.V_cef != null)
                {
                    Vertical_Cefs = new ObservableCollection<Vertical_ce>();
                    // The sorted list is written back into the shared unit, so other readers of
                    // V_cef also see it in mileage order from here on. Example: mileages 500, 120,
                    // 300 become 120, 300, 500.
                    PublicResource.centerline_unit.V_cef =
                        PublicResource.centerline_unit.V_cef.OrderBy(l => l.Mileage).ToList();
                    for (int i = 0; i < PublicResource.centerline_unit.V_cef.Count; i++)
                    {
                        var saved = PublicResource.centerline_unit.V_cef[i];
                        // Each record is copied field by field, so edits made through
                        // Vertical_Cefs change the copies and not the objects held in V_cef.
                        Vertical_ce copy = new Vertical_ce
                        {
                            Mileage = saved.Mileage,
                            h = saved.h,
                            K = saved.K,
                            R = saved.R,
                            T2 = saved.T2,
                            T1 = saved.T1,
                            E = saved.E,
                            Kind_vce = saved.Kind_vce,
                            Line_Length = saved.Line_Length,
                            Slope = saved.Slope
                        };
                        // Kind_vce is recomputed from K rather than taken from the saved record: a
                        // K of exactly 1 gives Ridge, and any other value gives Depression.
                        if (copy.K == 1)
                            copy.Kind_vce = Kind_vce.Ridge;
                        else
                            copy.Kind_vce = Kind_vce.Depression;
                        Vertical_Cefs.Add(copy);
                    }
                }
            }
            // This must come after the Vertical_Cefs assignment above, because that setter marks
            // the list as changed. As a result, a freshly loaded list counts as unchanged.
            isChangeVce = false;
        }

        /// <summary>
        /// With no selection, the user is asked whether to delete every vertical curve; declining
        /// shows a prompt to select an item instead. With a selection, that one item is removed by
        /// reference, and if the item is not in the list the same select prompt appears.
        /// </summary>
        public void Delete_vce()
        {
            if (Selection_ve == null)
            {
                DetermineBox box = new DetermineBox("是否删除所有竖曲线信息");
                if (box.ShowDialog() == false)
                {
                    RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
                    return;
                }

                // Clear empties the existing collection in place. The Vertical_Cefs setter
                // therefore does not run, and isChangeVce keeps its value.
                Vertical_Cefs.Clear();

            }
            // After a confirmed clear, Selection_ve is still null, so the first operand reports
            // success without Remove being called.
            if (Selection_ve == null || Vertical_Cefs.Remove(Selection_ve))
                RisMessageBoxBroadCastEvent("删除成功!");
            else
                RisMessageBoxBroadCastEvent("请选择需要删除的信息!");
        }

        private ObservableCollection<Vertical_ce> vertical_Cefs = new ObservableCollection<Vertical_ce>();

        public ObservableCollection<Vertical_ce> Vertical_Cefs
        {
            get
            {
                return vertical_Cefs;
            }
            set
            {
                if (vertical_Cefs == value)
                    return;
                isChangeVce = true;
                vertical_Cefs = value;
                RisPropertyChanged("Vertical_Cefs");
            }
        }

        /// <summary>
        /// Starts as a new, empty record rather than null, so Delete_vce takes the single-item path
        /// until null is assigned.
        /// </summary>
        private Vertical_ce selection_ve = new Vertical_ce();

        public Vertical_ce Selection_ve
        {
            get
            {
                return selection_ve;
            }
            set
            {
                if (selection_ve == value)
                    return;
                selection_ve = value;
                RisPropertyChanged("Selection_ve");
            }
        }

        private bool iscancontrol = true;

        public bool IsCanControl
        {
            get
            {
                return iscancontrol;
            }
            set
            {
                iscancontrol = value;
                RisPropertyChanged("IsCanControl");
            }
        }

        /// <summary>
        /// Mileage through Kind_vce below hold one record's values. Each setter skips the
        /// notification when the new value equals the current one.
        /// </summary>
        private double mileage = 0.0;

        public double Mileage
        {
            get
            {
                return mileage;
            }
            set
            {
                if (mileage == value)
                    return;
                mileage = value;
                RisPropertyChanged("Mileage");
            }
        }

        private double h1 = 0.0;

        public double h
        {
            get
            {
                return h1;
            }
            set
            {
                if (h1 == value)
                    return;
                h1 = value;
                RisPropertyChanged("h");
            }
        }

        private double r = 0.0;

        public double R
        {
            get
            {
                return r;
            }
            set
            {
                if (r == value)
                    return;
                r = value;
                RisPropertyChanged("R");
            }
        }

        private double e = 0.0;

        public double E
        {
            get
            {
                return e;
            }
            set
            {
                if (e == value)
                    return;
                e = value;
                RisPropertyChanged("E");
            }
        }

        private double t1 = 0.0;

        public double T1
        {
            get
            {
                return t1;
            }
            set
            {
                if (t1 == value)
                    return;
                t1 = value;
                RisPropertyChanged("T1");
            }
        }

        private double t2 = 0.0;

        public double T2
        {
            get
            {
                return t2;
            }
            set
            {
                if (t2 == value)
                    return;
                t2 = value;
                RisPropertyChanged("T2");
            }
        }

        private double line_Length = 0.0;

        public double Line_Length
        {
            get
            {
                return line_Length;
            }
            set
            {
                if (line_Length == value)
                    return;
                line_Length = value;
                RisPropertyChanged("Line_Length");
            }
        }

        private double slope = 0.0;

        public double Slope
        {
            get
            {
                return slope;
            }
            set
            {
                if (slope == value)
                    return;
                slope = value;
                RisPropertyChanged("Slope");
            }
        }

        /// <summary>
        /// Defaults to Depression, the same kind that Ini and Updata assign to any record whose K
        /// is not 1.
        /// </summary>
        private Kind_vce kind_vce = Kind_vce.Depression;

        public Kind_vce Kind_vce
        {
            get
            {
                return kind_vce;
            }
            set
            {
                if (kind_vce == value)
                    return;
                kind_vce = value;
                RisPropertyChanged("Kind_vce");
            }
        }

        public void MessageShow(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }

        #endregion

        #region theFunction

        /// <summary>
        /// Replaces Vertical_Cefs with a new collection, which sets isChangeVce through the setter.
        /// The items are not copied: Kind_vce is overwritten on the caller's own objects, and later
        /// edits made through Vertical_Cefs change them too. A null list throws in the loop after
        /// Vertical_Cefs has already been replaced with an empty collection.
        /// </summary>
        public void Updata(List<Vertical_ce> l)
        {
            Vertical_Cefs = new ObservableCollection<Vertical_ce>();
            foreach (var t in l)
            {
                if (t.K == 1)
                    t.Kind_vce = Kind_vce.Ridge;
                else
                    t.Kind_vce = Kind_vce.Depression;
                Vertical_Cefs.Add(t);
            }
        }

        #endregion

    }
}
