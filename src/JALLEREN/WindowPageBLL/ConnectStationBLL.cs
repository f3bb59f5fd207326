/*
 * Serial-port settings view-model. Initialize fills the option lists from the system's port names
 * and from static tables, then selects the default baud rate, data bits, parity and stop bits.
 * Each selection is a bindable property that notifies only on change. IsUseDefaultParam drives
 * IsCanInputParam, and IsCanStart/IsCanStop are plain flags that notify on every set.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using TOUPublic.Public.Tool;
using TOUPublic.Communication;



namespace JALLEREN.WindowPageBLL
{
	public class ConnectStationBLL:NotityHelper
	{
		/// <summary>
		/// The property below wraps this field, which starts as null and raises no notification.
		/// The separate public spParam field is created at construction.
		/// </summary>
		private SerialPortParmeter serialPortParmeter;
		public SerialPortParmeter SerialPortParmeter
		{
			get { return serialPortParmeter; }
			set { serialPortParmeter = value; }
		}
		public SerialPortParmeter spParam = new SerialPortParmeter();

		private List<string> portNameDS = new List<string>();
		public  List<string> PortNameDS
		{
			get { return portNameDS; }
			set
			{
				// Null lists are ignored, and assigning the same list reference again raises
				// nothing.
				if (value != null&&portNameDS!=value)
				{
					portNameDS = value;
					RisPropertyChanged("PortNameDS");
				}
			}
		}
		private string portName;
		public string PortName
		{
			get { return portName; }
			set
			{
				if (portName != value)
				{
					portName = value;
					RisPropertyChanged("PortName");
				}
			}
		}

		private List<int> baudRateDS = new List<int>();
		public List<int> BaudRateDS
		{
			get { return baudRateDS; }
			set
			{
				if (value != null && baudRateDS != value)
				{
					baudRateDS = value;
					RisPropertyChanged("BaudRateDS");
				}
			}
		}

		/// <summary>
		/// The defaults here and in the fields below match the values Initialize selects, so
		/// Initialize only raises notifications if the values were changed before.
		/// </summary>
		private int baudRate = 9600;
		public int BaudRate
		{
			get { return baudRate; }
			set
			{
				if (baudRate != value)
				{
					baudRate = value;
					RisPropertyChanged("BaudRate");
				}
			}
		}
		private List<int> dataBitsDS = new List<int>();
		public List<int> DataBitsDS
		{
			get { return dataBitsDS; }
			set
			{
				if (value != null && dataBitsDS != value)
				{
					dataBitsDS = value;
					RisPropertyChanged("DataBitsDS");
				}
			}
		}

		private int dataBits = 8;
		public int DataBits
		{
			get { return dataBits; }
			set
			{
				if (dataBits != value)
				{
					dataBits = value;
					RisPropertyChanged("DataBits");
				}
			}
		}
		private List<string> parityDS = new List<string>();
		public List<string> ParityDS
		{
			get { return parityDS; }
			set
			{
				if (value != null && parityDS != value)
				{
					parityDS = value;
					RisPropertyChanged("ParityDS");
				}
			}
		}
		private string parity = "无";
		public string Parity
		{
			get { return parity; }
			set
			{
                if (parity != value)
                {
                    parity = value;
                    RisPropertyChanged("Parity");
                }
            }
		}

		private List<string> stopBitsDS = new List<string>();
		public List<string> StopBitsDS
		{
			get { return stopBitsDS; }
			set
			{
				if (value != null && stopBitsDS != value)
				{
					stopBitsDS = value;
					RisPropertyChanged("StopBitsDS");
				}
			}
		}

		private string stopBits = "1";
		public string StopBits
		{
			get { return stopBits; }
			set
			{
                if (stopBits != value)
                {
                    stopBits = value;
                    RisPropertyChanged("StopBits");
                }
            }
		}

		private bool isUseDefaultParam = false;
		public bool IsUseDefaultParam
		{
			get { return isUseDefaultParam; }
			set
			{
				if(isUseDefaultParam != value)
				{
					isUseDefaultParam = value;
					RisPropertyChanged("IsUseDefaultParam");
					// Keeps the input area enabled exactly when defaults are not in use; both
					// start consistent, with false and true.
					IsCanInputParam = !value;
				}
			}
		}


		//参数使用区-用于控制参数选择或者取消
		private bool isCanInputParam = true;
		public bool IsCanInputParam
		{
			get { return isCanInputParam; }
			set
			{
				if (isCanInputParam != value)
				{
					isCanInputParam = value;
					RisPropertyChanged("IsCanInputParam");
				}
			}
		}
		private bool isCanStart = true;
		public bool IsCanStart
		{
			get { return isCanStart; }
			set
			{
				// This setter has no equality check, so every assignment raises a notification.
				isCanStart = value; 
				RisPropertyChanged("IsCanStart");
			}
		}

		private bool isCanStop = false;
		public bool IsCanStop
		{
			get { return isCanStop; }
			set
			{
				isCanStop = value;
				RisPropertyChanged("IsCanStop");
			}
		}





				 
		/// <summary>
		/// The static tables are shared by all instances. Initialize hands out these same list
		/// references, so editing a bound DS list changes it for every instance.
		/// </summary>
		private static List<int> baud_rate = new List<int>() { 300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
		private static List<int> data_bits = new List<int>() { 6, 7, 8 };
		private static List<string> stop_bits = new List<string>() { "0", "1", "1.5", "2" };
		private static List<string> parity_set = new List<string>() { "无", "奇", "偶" };
		public void Initialize()
		{
			// Ports are ordered by string comparison, so "COM10" sorts before "COM2". With no
			// ports the list is empty and PortName is not set.
			PortNameDS= System.IO.Ports.SerialPort.GetPortNames().OrderBy(j=>j).ToList();
			BaudRateDS = baud_rate;
			DataBitsDS = data_bits;
			ParityDS = parity_set;
			StopBitsDS = stop_bits;
			BaudRate = 9600;
			DataBits = 8;
			// The first parity entry is "无" and stop-bits index 1 is "1"; both indexes rely on the
			// order of the static tables.
			Parity = ParityDS[0];
			StopBits = StopBitsDS[1];
		}
		
	}
}
