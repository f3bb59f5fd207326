/*
 * Collects project, personnel, date and mileage fields for a report. INI fills them from the
 * current task, the clock, its own arguments and the stored settings, after which each field can
 * still be edited. Every setter notifies on each assignment, without an equality check. TaskRoad,
 * Road and ProPlus are not filled by INI and keep their previous values. StrShow forwards a
 * message to RisMessageBoxBroadCastEvent.
 */
using System;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class InputReportMessageBLL : NotityHelper
    {
        /// <summary>
        /// The arguments go straight into FirstM, EndM and Height_Start without any check, so an
        /// mmin greater than mmax is kept as given.
        /// </summary>
        public void INI(double mmin, double mmax, double hmin)
        {
            // Any exception ends INI silently, keeping whatever was assigned before it. Example:
            // with task_now null, the first line throws and no field changes. With Setting null,
            // Project, Date, FirstM, EndM and Height_Start are set, but the rest keep their old
            // values.
            try
            {
                Project = PublicResource.task_now.Project_Name;
                // Formatted with the current culture's default date and time pattern.
                Date = DateTime.Now.ToString();

                FirstM = mmin;
                EndM = mmax;
                Height_Start = hmin;

                WorkPlus = PublicResource.Setting.MeasureMessage;
                Company = PublicResource.Setting.MeasureCompany;
                Person = PublicResource.Setting.MeasurePerson;

                // The mileage steps come from the settings that SettingPageBLL.UpdateSetting
                // stores in PublicResource.Setting.
                Deta_Q = PublicResource.Setting.MileageUnit_Quantity;
                Deta_S = PublicResource.Setting.MileageUnit_Section;
            }
            catch
            {
                return;
            }
        }

        private string taskroad = "";

        public string TaskRoad
        {
            get
            {
                return taskroad;
            }
            set
            {
                taskroad = value;
                RisPropertyChanged("TaskRoad");
            }
        }

        private string project = "";

        public string Project
        {
            get
            {
                return project;
            }
            set
            {
                project = value;
                RisPropertyChanged("Project");
            }
        }

        private string road = "";

        public string Road
        {
            get
            {
                return road;
            }
            set
            {
                road = value;
                RisPropertyChanged("Road");
            }
        }

        private string proPlus = "";

        public string ProPlus
        {
            get
            {
                return proPlus;
            }
            set
            {
                proPlus = value;
                RisPropertyChanged("ProPlus");
            }
        }

        private string person = "";

        public string Person
        {
            get
            {
                return person;
            }
            set
            {
                person = value;
                RisPropertyChanged("Person");
            }
        }

        private string company = "";

        public string Company
        {
            get
            {
                return company;
            }
            set
            {
                company = value;
                RisPropertyChanged("Company");
            }
        }

        private string date = "";

        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
                RisPropertyChanged("Date");
            }
        }

        private string workPlus = "";

        public string WorkPlus
        {
            get
            {
                return workPlus;
            }
            set
            {
                workPlus = value;
                RisPropertyChanged("WorkPlus");
            }
        }

        private double firstM = 0.0;

        public double FirstM
        {
            get
            {
                return firstM;
            }
            set
            {
                firstM = value;
                RisPropertyChanged("FirstM");
            }
        }

        private double endM = 0.0;

        public double EndM
        {
            get
            {
                return endM;
            }
            set
            {
                endM = value;
                RisPropertyChanged("EndM");
            }
        }

        /// <summary>
        /// These defaults, 0.3 here and 1.0 for Deta_S, match SettingPageBLL's defaults for
        /// MileageUnit_Quantity and MileageUnit_Section, and they apply only until INI succeeds.
        /// </summary>
        private double deta_quantity = 0.3;

        public double Deta_Q
        {
            get
            {
                return deta_quantity;
            }
            set
            {
                deta_quantity = value;
                RisPropertyChanged("Deta_Q");
            }
        }

        private double deta_section = 1.0;

        public double Deta_S
        {
            get
            {
                return deta_section;
            }
            set
            {
                deta_section = value;
                RisPropertyChanged("Deta_S");
            }
        }

        private double high_start = 0.0;

        public double Height_Start
        {
            get
            {
                return high_start;
            }
            set
            {
                high_start = value;
                RisPropertyChanged("Height_Start");
            }
        }

        public void StrShow(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }
    }
}
