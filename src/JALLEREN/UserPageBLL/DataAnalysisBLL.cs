/*
 * Bindable state for a data analysis page that also passes some changes on to subscribers. Setting
 * Len raises its property notification and then DAUpdatePro_even with the new value. Setting
 * PhotoPath to anything other than an empty string raises UpdatePhoto_even, and setting STR
 * broadcasts the text through RisMsgBroadCastWithoutSenderEvent. The events are invoked with ?.,
 * so nothing happens when there are no subscribers. The remaining properties only notify.
 */
using Math_House;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using TOUModel;
using TOUPublic.Public.Tool;
using TOUPublic.UI.Form;

namespace JALLEREN.UserPageBLL
{
    public delegate void DAUpdatePro(long value);
    public delegate void Updatephoto(string path);
    public class DataAnalysisBLL : NotityHelper
    {
        #region text

        public void MessageShow(string str)
        {
            RisMessageBoxBroadCastEvent(str);
        }

        private long len = 0;

        public long Len
        {
            get
            {
                return len;
            }
            set
            {
                if (len == value)
                    return;
                len = value;
                RisPropertyChanged("Len");
                // Runs only on a real change, so setting the same length twice fires the event
                // once.
                Updatapro(value);
            }
        }

        public event DAUpdatePro DAUpdatePro_even;
        public void Updatapro(long l)
        {
            DAUpdatePro_even?.Invoke(l);
        }

        private string path = "";

        public string PhotoPath
        {
            get
            {
                return path;
            }
            set
            {
                if (path == value)
                    return;
                path = value;
                RisPropertyChanged("PhotoPath");
                // An empty path still updates and notifies PhotoPath but does not reach
                // UpdatePhoto_even. A null path does reach it, because only "" is excluded.
                if (value != "")
                    UpdatePhoto(value);
            }
        }

        public event Updatephoto UpdatePhoto_even;

        public void UpdatePhoto(string path)
        {
            UpdatePhoto_even?.Invoke(path);
        }

        private Thickness thickness = new Thickness(0, 0, 0, 0);

        public Thickness MARGIN
        {
            get
            {
                return thickness;
            }
            // There is no equality check here, nor in Name or Value1, so every assignment
            // notifies, even one with the same value.
            set
            {
                thickness = value;
                RisPropertyChanged("MARGIN");
            }
        }

        private string name = "";

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RisPropertyChanged("Name");
            }
        }

        private double value1 = 0;

        public double Value1
        {
            get
            {
                return value1;
            }
            set
            {
                value1 = value;
                RisPropertyChanged("Value1");
            }
        }

        /// <summary>
        /// This initial text is never broadcast; only a later change made through STR is.
        /// </summary>
        private string str = "消息";

        public string STR
        {
            get
            {
                return str;
            }
            set
            {
                // Repeating the current text returns early, so the same message is not broadcast
                // twice in a row.
                if (str == value)
                    return;
                str = value;
                RisPropertyChanged("STR");
                RisMsgBroadCastWithoutSenderEvent(str);
            }
        }

        private double textvalue = 0;

        public double TextValue
        {
            get
            {
                return textvalue;
            }
            set
            {
                if (value == textvalue)
                    return;
                textvalue = value;
                RisPropertyChanged("TextValue");
            }
        }

        private string textstr = "";

        public string TextStr
        {
            get
            {
                return textstr;
            }
            set
            {
                if (textstr == value)
                    return;
                textstr = value;
                RisPropertyChanged("TextStr");
            }
        }

        #endregion
    }
}
