/*
 * Holds the state behind a scanner control page and sends commands to one shared FaroOperator. Ini
 * loads saved connection entries from ScannerKey.tou into LSP, builds the list of distinct scanner
 * types, and selects BIM360, which in turn fills the scanner names for that type. ConnectScaner
 * looks up the selected name in LSP and runs Connect on a thread-pool thread. Every status text is
 * written through STR, whose setter raises a property change and a broadcast only when the text
 * differs. The scan methods (initialize, start, pause, stop) forward to FaroOperator and report
 * through STR.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JALLEREN.Tool;
using TOUModel;
using TOUPublic.Public.Tool;
using Faro_Control;

namespace JALLEREN.UserPageBLL
{
    public class ScanControlPageBLL : NotityHelper
    {
        /// <summary>
        /// Set to true by a successful Connect or by ConnectScaner_must, and back to false by a
        /// failed Connect.
        /// </summary>
        public bool isConnect = false;
        /// <summary>
        /// Replaced as a whole by ReadScanner, since the reader returns the list through an out
        /// argument.
        /// </summary>
        public List<ScannerConnectParam> LSP = new List<ScannerConnectParam>();
        private ScannerType scannertype = ScannerType.BIM360;
        private List<ScannerType> scannertypeds = new List<ScannerType>();
        private string scannername = "";
        private List<string> scannernameds = new List<string>();
        private string str = "消息";
        private double textvalue = 0;
        private string textstr = "";



        /// <summary>
        /// The single driver object that Connect, the scan commands, Dispose and ShutDown all
        /// share.
        /// </summary>
        private FaroOperator faroOperator = new FaroOperator();


        /// <summary>
        /// ReadScanner must run first, because the type list is built from LSP. The list starts
        /// with BIM360 and then adds each type from LSP not already present, in order of first
        /// appearance. For example, LSP types [BIM360, X, X, Y] give [BIM360, X, Y].
        /// </summary>
        public void Ini()
        {
            ReadScanner();

            Scanner_TypeDs = new List<ScannerType>();

            Scanner_TypeDs.Add(ScannerType.BIM360);

            ScannerNameDs = new List<string>();

            for (int i = 0; i < LSP.Count; i++)
            {
                bool isNewType = true;
                for (int j = 0; j < Scanner_TypeDs.Count; j++)
                {
                    if (Scanner_TypeDs[j] == LSP[i].Type)
                    {
                        isNewType = false;
                        break;
                    }
                }
                if(isNewType)
                    Scanner_TypeDs.Add(LSP[i].Type);
            }

            // Assigning through the property setter also calls UpdateScannerName, so ScannerNameDs
            // is filled for BIM360.
            Scanner_Type = ScannerType.BIM360;
        }


        /// <summary>
        /// Collects, in LSP order, the names of entries whose Type matches, then selects the first
        /// one. When nothing matches, the list is left empty and ScannerName keeps its previous
        /// value.
        /// </summary>
        public void UpdateScannerName(ScannerType type)
        {
            ScannerNameDs = new List<string>();
            for (int i = 0; i < LSP.Count; i++)
            {
                if (LSP[i].Type == type)
                {
                    ScannerNameDs.Add(LSP[i].ScannerName);
                }
            }
            if (ScannerNameDs.Count == 0)
                return;
            ScannerName = ScannerNameDs[0];
        }

        public void ReadScanner()
        {
            string path = PublicResource.DataPath + "ScannerKey.tou";
            ReadJsonFile.ReadScannerConnectParamSet(path, out LSP);
        }

        /// <summary>
        /// Serializes the whole of LSP to JSON and writes it to the same file that ReadScanner
        /// reads.
        /// </summary>
        public void UpdateScanner()
        {
            string path = PublicResource.DataPath + "ScannerKey.tou";
            string json = null;
            WriteToFile.WriteToJson(LSP, out json);
            WriteToFile.WriteLine(json, path, true);
        }

        public ScannerType Scanner_Type
        {
            get
            {
                return scannertype;
            }
            // Every assignment, even of the current value, rebuilds ScannerNameDs and resets
            // ScannerName.
            set
            {
                scannertype = value;
                UpdateScannerName(value);
                RisPropertyChanged("Scanner_Type");
            }
        }

        public List<ScannerType> Scanner_TypeDs
        {
            get
            {
                return scannertypeds;
            }
            set
            {
                if (value != null)
                {
                    scannertypeds = value;
                    RisPropertyChanged("Scanner_TypeDs");
                }
            }
        }

        public string ScannerName
        {
            get
            {
                return scannername;
            }
            set
            {
                if (value != null)
                {
                    scannername = value;
                    RisPropertyChanged("ScannerName");
                }
            }
        }

        public List<string> ScannerNameDs
        {
            get { return scannernameds; }
            set
            {
                if (value != null)
                {
                    scannernameds = value;
                    RisPropertyChanged("ScannerNameDs");
                }
            }
        }


        public string STR
        {
            get
            {
                return str;
            }
            set
            {
                // Assigning the same text twice in a row raises nothing the second time.
                if (str != value)
                {
                    str = value;
                    RisPropertyChanged("STR");
                    RisMsgBroadCastWithoutSenderEvent(str);
                }
            }
        }

        public double TextValue
        {
            get { return textvalue; }
            set
            {
                if (value != textvalue)
                {
                    textvalue = value;
                    RisPropertyChanged("TextValue");
                }

            }
        }

        public string TextStr
        {
            get { return textstr; }
            set
            {
                if (textstr != value)
                {
                    textstr = value;
                    RisPropertyChanged("TextStr");
                }

            }
        }

        #region 连接控制
        /// <summary>
        /// Returns immediately, and the connection result arrives later through STR and the message
        /// box event. SCP is captured by the lambda, so the entry looked up here is the one used.
        /// </summary>
        public void ConnectScaner()
        {
            ScannerConnectParam SCP = LSP.Find(l => l.ScannerName == ScannerName);
            if (ScannerName == null)
            {
                RisMessageBoxBroadCastEvent("请选择扫描仪");
                return;
            }
            else if (SCP == null)
            {
                RisMessageBoxBroadCastEvent("扫描仪不存在，请重新选择");
                return;
            }
            ThreadPool.QueueUserWorkItem( (a) => { Connect(SCP.Key, SCP.IP); });
            STR = "正在连接，请等待...";
        }

        /// <summary>
        /// Marks the page as connected once the name exists in LSP, without calling FaroOperator at
        /// all.
        /// </summary>
        public void ConnectScaner_must()
        {
            ScannerConnectParam SCP = LSP.Find(l => l.ScannerName == ScannerName);
            if (ScannerName == null)
            {
                RisMessageBoxBroadCastEvent("请选择扫描仪");
                return;
            }
            else if (SCP == null)
            {
                RisMessageBoxBroadCastEvent("扫描仪不存在，请重新选择");
                return;
            }
            STR = "手动连接";
            isConnect = true;
            RisMessageBoxBroadCastEvent("手动连接成功");
            return;

        }

        //主扫描仪
        public FaroOperator FaroOperator
        {
            get => faroOperator;
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="key">连接密钥</param>
        /// <param name="ip">IP地址</param>
        public void Connect(string key, string ip)
        {
            ConnectParam cp = new ConnectParam()
            {
                Key = key,
                IP = ip
            };
            // A result of 0 means success, and any other value is treated as a failure code.
            int res = FaroOperator.Connect_onekey(cp);
            if (res == 0)
            {
                STR = "连接成功";
                isConnect = true;
                RisMessageBoxBroadCastEvent("连接成功");
            }
            else
            {
                // Because the STR setter broadcasts on every change, a mapped code's text is sent
                // first and then replaced by the generic failure text. For example, 2 sends "Time
                // Out" and then the failure message, while 999 or an unlisted code sends only the
                // failure message.
                switch (res)
                {
                    case 999:
                        break;
                    case 1:
                        STR = "Busy";
                        break;
                    case 2:
                        STR = "Time Out";
                        break;
                    case 3:
                        STR = "Not Connected";
                        break;
                    case 4:
                        STR = "Failed";
                        break;
                    case 11:
                        STR = "Not WorkSpace";
                        break;
                    case 13:
                        STR = "Not Scan";
                        break;
                    case 21:
                        STR = "Unknown scan version";
                        break;
                    case 22:
                        STR = "Unknown Key";
                        break;
                    case 27:
                        STR = "Data missing";
                        break;
                    case 116:
                        STR = "Scanner Busy";
                        break;
                    case 169:
                        STR = "File Not Found";
                        break;
                    default:
                        break;
                }
                STR = "连接失败";
                isConnect = false;
                RisMessageBoxBroadCastEvent("连接失败");
            }
        }



        #endregion

        /// <summary>
        /// 释放静态驱动资源
        /// </summary>
        public void Dispose()
        {
            FaroOperator.Dispose();
        }

        /// <summary>
        /// 关闭扫描仪
        /// </summary>
        public void ShutDown()
        {
            FaroOperator.ShutDown();
        }
        #region 扫描控制

        private InitializeParam initializeParam;

        public InitializeParam InitializeParam
        {
            get { return initializeParam; }
            set
            {
                initializeParam = value;
            }
        }

        /// <summary>
        /// Does nothing when InitializeParam has not been assigned.
        /// </summary>
        public void Faro_Initialize_onekey()
        {
            if (InitializeParam == null)
                return;
            if (FaroOperator.Initialize_onekey(InitializeParam))
            {
                STR = System.DateTime.Now + "初始化成功";
                // Both assignments are broadcast in turn. For example, RemoteScanStoragePath
                // "Root" and ScanBaseName "Scan" give the file name Root\Scan001.fls.
                STR = "    文件路径：" + InitializeParam.RemoteScanStoragePath + "\\" + InitializeParam.ScanBaseName + "001.fls";
            }
            else
                STR = System.DateTime.Now + "初始化失败";
        }

        /// <summary>
        /// 扫描状态切换至Open
        /// </summary>
        public void Open_onekey()
        {
            if (FaroOperator.Start_onekey())
                STR = System.DateTime.Now + "成功启动镜头";
        }

        /// <summary>
        /// 扫描状态切换至Open
        /// </summary>
        public void Start_onekey()
        {
            // Up to three attempts are made. If the first call fails, a retry message with count 1
            // is sent. If the second call then succeeds, the success message is followed by the
            // starting-scan message. If all three fail, only the failure message is sent and the
            // method returns before the final line.
            int maxTries = 3;
            for (int i = 0; i < maxTries; i++)
            {
                if (FaroOperator.Start_onekey())
                {
                    STR = System.DateTime.Now + "成功启动镜头";
                    break;
                }
                if (i == (maxTries - 1))
                {
                    STR = System.DateTime.Now + "启动镜头失败";
                    return;
                }
                STR = System.DateTime.Now + "无响应..." + "第" + (i + 1) + "次重新启动镜头";
            }
            STR = System.DateTime.Now + "正在启动扫描...";
        }

        public void Pause()
        {
            FaroOperator.Pause();
            STR = System.DateTime.Now + "暂停扫描";
        }

        public void Stop()
        {
            FaroOperator.Stop();
            STR = System.DateTime.Now + "停止扫描";
        }
        #endregion

    }
}
