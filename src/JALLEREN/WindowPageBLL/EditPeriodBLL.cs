/*
 * Bindable state for editing period models. OPM lists the models, and choosing one through
 * Selection_pm rebuilds OP from that model's Periods, so a second list can show them and select
 * one through Selection_p. OP is a new collection holding the same Period objects: changes to a
 * period's fields reach the model, but adding or removing items in OP leaves the model's Periods
 * untouched. Model_Name, Period_Name, Period_Mean and ID are standalone values that are not linked
 * to the selections here.
 */
using Math_House;
using System.Collections.ObjectModel;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.WindowPageBLL
{
    public class EditPeriodBLL : NotityHelper
    {
        private ObservableCollection<Period_Model> opm = new ObservableCollection<Period_Model>();

        public ObservableCollection<Period_Model> OPM
        {
            get { return opm; }
            set
            {
                if (opm == value)
                    return;
                opm = value;
                RisPropertyChanged("OPM");
            }
        }

        private Period_Model selection_pm = new Period_Model();

        public Period_Model Selection_pm
        {
            get { return selection_pm; }
            set
            {
                // Assigning null is ignored, so the previous model and its periods stay in OP.
                if (selection_pm == value || value == null)
                    return;
                // OP is replaced before selection_pm changes, so the OP notification goes out
                // before the one for Selection_pm. A model whose Periods is null throws in the
                // loop after OP has already been replaced with an empty collection.
                OP = new ObservableCollection<Period>();
                selection_pm = value;
                foreach(var tp in selection_pm.Periods)
                {
                    OP.Add(tp);
                }
                RisPropertyChanged("Selection_pm");
            }
        }

        private ObservableCollection<Period> op = new ObservableCollection<Period>();

        public ObservableCollection<Period> OP
        {
            get { return op; }
            set
            {
                if (op == value)
                    return;
                op = value;
                RisPropertyChanged("OP");
            }
        }

        private Period selection_p = new Period();

        public Period Selection_p
        {
            get { return selection_p; }
            set
            {
                // Accepts null and notifies on every assignment, unlike Selection_pm.
                selection_p = value;
                RisPropertyChanged("Selection_p");
            }
        }

        private string modelname = "";

        public string Model_Name
        {
            get { return modelname; }
            set
            {
                if (modelname == value)
                    return;
                modelname = value;
                RisPropertyChanged("Model_Name");
            }
        }

        private string periodname = "";

        public string Period_Name
        {
            get { return periodname; }
            set
            {
                if (value == periodname)
                    return;
                periodname = value;
                RisPropertyChanged("Period_Name");
            }
        }

        /// <summary>
        /// A plain auto-property, so changes raise no notification.
        /// </summary>
        public string Period_Mean { get; set; }

        private int id = 0;

        public int ID
        {
            get { return id; }
            set
            {
                id = value;
                RisPropertyChanged("ID");
            }
        }
    }
}
