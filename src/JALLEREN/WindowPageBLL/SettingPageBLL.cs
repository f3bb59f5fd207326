/*
 * Edits the application settings through a working copy. Ini copies each value from
 * PublicResource.Setting into the bindable properties, and callers then change them. UpdateSetting
 * builds a new Setting_Parameter from the properties, stores it in PublicResource.Setting and
 * calls PublicResource.UpdateSetting. Ini must run first; otherwise UpdateSetting stores the field
 * defaults, such as a FilterOverPoint_Limit of 30 and a null OU_ColorMap, in place of the user's
 * settings. The setters notify on every assignment.
 */
using System.Collections.Generic;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class SettingPageBLL : NotityHelper
    {
        private Setting_Parameter setting_Parameter = new Setting_Parameter();
        /// <summary>
        /// Ini points this at the live PublicResource.Setting object. UpdateSetting later replaces
        /// that object with a new one but leaves SP on the old instance.
        /// </summary>
        public Setting_Parameter SP = new Setting_Parameter();

        private bool isAutoSaveCloud = true;

        public bool IsAutoSaveCloud
        {
            get
            {
                return isAutoSaveCloud;
            }
            set
            {
                isAutoSaveCloud = value;
                RisPropertyChanged("IsAutoSaveCloud");
            }
        }

        private string themename = "White";

        public string ThemeName
        {
            get
            {
                return themename;
            }
            set
            {
                themename = value;
                RisPropertyChanged("ThemeName");
            }
        }

        private string measurecompany = "";

        public string MeasureCompany
        {
            get
            {
                return measurecompany;
            }
            set
            {
                measurecompany = value;
                RisPropertyChanged("MeasureCompany");
            }
        }

        private string measurePerson = "";

        public string MeasurePerson
        {
            get
            {
                return measurePerson;
            }
            set
            {
                measurePerson = value;
                RisPropertyChanged("MeasurePerson");
            }
        }

        private string measureMessage = "";

        public string MeasureMessage
        {
            get
            {
                return measureMessage;
            }
            set
            {
                measureMessage = value;
                RisPropertyChanged("MeasureMessage");
            }
        }

        private double filterOver = 30.0;

        public double FilterOverPoint_Limit
        {
            get
            {
                return filterOver;
            }
            set
            {
                filterOver = value;
                RisPropertyChanged("FilterOverPoint_Limit");
            }
        }

        private double ballridus = 0.0499;

        public double BallRidus
        {
            get
            {
                return ballridus;
            }
            set
            {
                ballridus = value;
                RisPropertyChanged("BallRidus");
            }
        }

        /// <summary>
        /// A plain auto-property with no notification. The list is shared by reference with the
        /// settings it was read from and with the ones UpdateSetting builds, so edits to its items
        /// are seen through all of them at once.
        /// </summary>
        public List<ColorPicker> OU_ColorMap { get; set; }

        private double maxover = 1.0;

        public double Max_Over
        {
            get
            {
                return maxover;
            }
            set
            {
                maxover = value;
                RisPropertyChanged("Max_Over");
            }
        }

        private double maxunderbreak = 1.0;

        public double Max_Underbreak
        {
            get
            {
                return maxunderbreak;
            }
            set
            {
                maxunderbreak = value;
                RisPropertyChanged("Max_Underbreak");
            }
        }

        private double mileageuser = 20.0;

        public double Mileage_User
        {
            get
            {
                return mileageuser;
            }
            set
            {
                mileageuser = value;
                RisPropertyChanged("Mileage_User");
            }
        }

        private double mileageunit = 0.3;

        public double MileageUnit_Quantity
        {
            get
            {
                return mileageunit;
            }
            set
            {
                mileageunit = value;
                RisPropertyChanged("MileageUnit_Quantity");
            }
        }

        private double mileagesec = 1.0;

        public double MileageUnit_Section
        {
            get
            {
                return mileagesec;
            }
            set
            {
                mileagesec = value;
                RisPropertyChanged("MileageUnit_Section");
            }
        }

        private double widthsec = 0.01;

        public double Width_CutSection
        {
            get
            {
                return widthsec;
            }
            set
            {
                widthsec = value;
                RisPropertyChanged("Width_CutSection");
            }
        }

        public void Ini()
        {
            // SP is assigned before any value is read, so SP and the properties start from the
            // same settings object.
            SP = PublicResource.Setting;
            IsAutoSaveCloud = PublicResource.Setting.IsAutoSaveCloud;
            BallRidus = PublicResource.Setting.BallRidus;
            FilterOverPoint_Limit = PublicResource.Setting.FilterOverPoint_Limit;
            Max_Over = PublicResource.Setting.Max_Over;
            Max_Underbreak = PublicResource.Setting.Max_Underbreak;
            MeasureCompany = PublicResource.Setting.MeasureCompany;
            MeasureMessage = PublicResource.Setting.MeasureMessage;
            MeasurePerson = PublicResource.Setting.MeasurePerson;

            MileageUnit_Quantity = PublicResource.Setting.MileageUnit_Quantity;
            MileageUnit_Section = PublicResource.Setting.MileageUnit_Section;
            Width_CutSection = PublicResource.Setting.Width_CutSection;
            Mileage_User = PublicResource.Setting.Mileage_User;
            // Only the list reference is copied; the colour entries themselves are not duplicated.
            OU_ColorMap = PublicResource.Setting.OU_ColorMap;
            ThemeName = PublicResource.Setting.ThemeName;
        }

        public void UpdateSetting()
        {
            // A new object is built rather than updating the current one in place, so code still
            // holding the old PublicResource.Setting, SP included, keeps the old values. Any
            // Setting_Parameter member not listed here takes the new instance's initial value.
            PublicResource.Setting = new Setting_Parameter
            {
                IsAutoSaveCloud = IsAutoSaveCloud,
                BallRidus = BallRidus,
                FilterOverPoint_Limit = FilterOverPoint_Limit,
                Max_Over = Max_Over,
                Max_Underbreak = Max_Underbreak,
                MeasureCompany = MeasureCompany,
                MeasureMessage = MeasureMessage,
                MeasurePerson = MeasurePerson,
                MileageUnit_Quantity = MileageUnit_Quantity,
                MileageUnit_Section = MileageUnit_Section,
                Width_CutSection = Width_CutSection,
                Mileage_User = Mileage_User,
                ThemeName = ThemeName,
                OU_ColorMap = OU_ColorMap
            };
            // Runs only after PublicResource.Setting already refers to the new object.
            PublicResource.UpdateSetting();
        }
    }
}
