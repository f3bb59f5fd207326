/*
 * View-model state for the add-scanner dialog: Ini rebuilds the type list with a single Linux
 * entry and selects it, and every property setter raises a change notification through the base
 * class so bound controls refresh.
 */
using System;
using System.Collections.Generic;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
	public class AddScannerBLL: NotityHelper
	{

		private List<ScannerType> typeds = new List<ScannerType>();
		private ScannerType type;
		private string scannername;
		public void Ini()
		{
			TypeDs = new List<ScannerType>();
            TypeDs.Add(ScannerType.Linux);
			Type = TypeDs[0];
		}
		public List<ScannerType> TypeDs
		{
			get { return typeds; }
			set
			{
				typeds = value;
				RisPropertyChanged("TypeDs");
			}
		}
		public ScannerType Type
		{
			get { return type; }
			set
			{
				type = value;
				RisPropertyChanged("Type");
			}
		}

		public string ScannerName
		{
			get { return scannername; }
			set
			{
				// A null value is ignored and raises no notification, so the name keeps its last
				// value; an empty string is still accepted.
				if (value != null)
				{
					scannername = value;
					RisPropertyChanged("ScannerName");
				}
			}
		}

		private string key;
		public string Key
		{
			get { return key; }
			set
			{
				// Notification is raised only when the value actually changes.
				if (key != value)
				{
					key = value;
					RisPropertyChanged("Key");
				}
			}
		}
        private string ip;
        public string IP
        {
            get { return ip; }
            set
            {
                if (ip != value)
                {
                    ip = value;
                    RisPropertyChanged("IP");
                }
            }
        }

    }
}
