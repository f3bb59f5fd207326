/*
 * Sends and receives CR LF terminated text lines over a serial port behind ICommunication. Open
 * builds the port from SerialPortParmeter, translating the Chinese parity and stop-bit labels, and
 * reports the outcome through openCallBack. BegainReceive then starts a background thread that
 * reads in chunks and cuts the stream at each LF. Each line goes first to the protocol handler as
 * trimmed text and, if unclaimed, to the passive handler as raw bytes. Close clears the loop flag,
 * waits briefly for the thread and closes the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace TOUPublic.Public
{
    public static class Public
    {
        /// <summary>通讯方式</summary>
        public enum ProtocolType
        {
            Comm,
        }
    }
}

namespace TOUPublic.Communication
{
    /// <summary>被动接收：收到的一行（含行尾 CR LF）</summary>
    public delegate void PassiveReceiveHandler(ICommunication sender, byte[] bytes);
    /// <summary>协议层接收：收到的一行（不含行尾），返回 true 表示是协议层在等的应答</summary>
    public delegate bool ProtocolReceiveHandler(ICommunication sender, string line);
    public delegate void OpenCallBackHandler(ICommunication sender, bool isOpen, string commName);
    public delegate void GUIDChangedCallBackHandler(ICommunication sender, string name, string newGuid, string oldGuid);

    /// <summary>串口参数（名称与 ConnectStationBLL 提供的选项相同）</summary>
    public class SerialPortParmeter
    {
        public string PortName { get; set; } = "COM1";
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        /// <summary>无 / 奇 / 偶</summary>
        public string Parity { get; set; } = "无";
        /// <summary>0 / 1 / 1.5 / 2</summary>
        public string StopBits { get; set; } = "1";
    }

    public interface ICommunication
    {
        bool Open();
        void Close();
        void WriteString(string s);
        /// <summary>登记被动接收：不是协议应答的行交给它</summary>
        void BeginPassiveReceive(PassiveReceiveHandler handler);
        /// <summary>开始（继续）接收；已在接收时不做什么</summary>
        void BegainReceive(object state);
        /// <summary>登记协议层接收：每一行先交给它</summary>
        void BeginProtocolReceive(ProtocolReceiveHandler handler);
    }

    /// <summary>通讯管理基类（协议回调中的 sender）</summary>
    public class BaseManager
    {
    }

    /// <summary>串口通讯：按行（CR LF 结尾）收发。串口没有 GUID，guidChangedCallBack 不会被调用</summary>
    public class SerialPortManager : BaseManager, ICommunication
    {
        private readonly SerialPortParmeter param;
        private readonly OpenCallBackHandler openCallBack;
        private SerialPort port;
        private Thread receiveThread;
        /// <summary>
        /// Open, Close and BegainReceive write this on the caller's thread, and the receive loop
        /// reads it. volatile makes the loop see Close's false on its next pass.
        /// </summary>
        private volatile bool receiving;
        private PassiveReceiveHandler passiveHandler;
        private ProtocolReceiveHandler protocolHandler;

        /// <summary>
        /// Fields are set before Open runs, so when isAutoOpen is true the open callback fires
        /// inside the constructor with this already usable.
        /// </summary>
        public SerialPortManager(bool isAutoOpen, TOUPublic.Public.Public.ProtocolType type, SerialPortParmeter param, OpenCallBackHandler openCallBack, GUIDChangedCallBackHandler guidChangedCallBack)
        {
            this.param = param ?? new SerialPortParmeter();
            this.openCallBack = openCallBack;
            if (isAutoOpen)
                Open();
        }

        public bool Open()
        {
            Close(false);
            try
            {
                SerialPort sp = new SerialPort(param.PortName, param.BaudRate, ToParity(param.Parity), param.DataBits, ToStopBits(param.StopBits));
                // With no incoming data, Read throws TimeoutException every 100 ms, which lets the
                // loop recheck receiving well within Close's one-second Join.
                sp.ReadTimeout = 100;
                sp.WriteTimeout = 1000;
                sp.Open();
                // port is set only after a successful open. After a failure, WriteString throws
                // and BegainReceive does nothing.
                port = sp;
            }
            catch (Exception)
            {
                openCallBack?.Invoke(this, false, param.PortName);
                return false;
            }
            openCallBack?.Invoke(this, true, param.PortName);
            return true;
        }

        public void Close()
        {
            Close(true);
        }

        private void Close(bool report)
        {
            receiving = false;
            Thread t = receiveThread;
            // Skipping the join on the receive thread itself lets a handler call Close without
            // waiting on its own thread. Either way, Join gives up after one second.
            if (t != null && t != Thread.CurrentThread)
                t.Join(1000);
            receiveThread = null;
            SerialPort sp = port;
            port = null;
            if (sp != null)
                sp.Close();
            if (report)
                openCallBack?.Invoke(this, false, param.PortName);
        }

        public void WriteString(string s)
        {
            SerialPort sp = port;
            if (sp == null || !sp.IsOpen)
                throw new InvalidOperationException("串口未打开");
            // No line ending is added, so callers append CR LF themselves. The port's default
            // ASCII encoding applies, and a write blocked past 1000 ms throws TimeoutException.
            sp.Write(s);
        }

        public void BeginPassiveReceive(PassiveReceiveHandler handler)
        {
            passiveHandler = handler;
        }

        public void BeginProtocolReceive(ProtocolReceiveHandler handler)
        {
            protocolHandler = handler;
        }

        public void BegainReceive(object state)
        {
            SerialPort sp = port;
            if (sp == null || receiving)
                return;
            receiving = true;
            // The thread captures the port object at this moment, not the field, so it keeps
            // reading that object until it stops. As a background thread, it does not keep the
            // process alive.
            receiveThread = new Thread(() => ReceiveLoop(sp)) { IsBackground = true, Name = "SerialPortManager " + param.PortName };
            receiveThread.Start();
        }

        private void ReceiveLoop(SerialPort sp)
        {
            // line carries a partial line across reads. Only LF ends a line, so chunks "AB\r" then
            // "\nCD" dispatch "AB\r\n" on the second read and leave "CD" buffered.
            List<byte> line = new List<byte>();
            byte[] chunk = new byte[256];
            while (receiving)
            {
                int n;
                try
                {
                    n = sp.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;// 端口已关闭
                }
                for (int i = 0; i < n; i++)
                {
                    line.Add(chunk[i]);
                    if (chunk[i] == (byte)'\n')
                    {
                        Dispatch(line.ToArray());
                        line.Clear();
                    }
                }
            }
            receiving = false;
        }

        private void Dispatch(byte[] bytes)
        {
            try
            {
                // ASCII decoding turns bytes above 127 into '?', and TrimEnd strips every trailing
                // CR and LF. Bytes "OK\r\n" give "OK" to the protocol handler; if it returns
                // false, the passive handler receives all four raw bytes.
                string text = Encoding.ASCII.GetString(bytes).TrimEnd('\r', '\n');
                // The handler is read once into a local, so a concurrent
                // BeginProtocolReceive(null) cannot clear it between the check and the call.
                ProtocolReceiveHandler protocol = protocolHandler;
                if (protocol != null && protocol(this, text))
                    return;
                passiveHandler?.Invoke(this, bytes);
            }
            catch (Exception)
            {
                // 回调中的异常不能让接收线程停下
            }
        }

        private static Parity ToParity(string parity)
        {
            switch (parity)
            {
                case "无": return Parity.None;
                case "奇": return Parity.Odd;
                case "偶": return Parity.Even;
                // Other names go to a case-insensitive Enum.Parse, so "Mark" or "space" work.
                // Unknown text throws inside Open's try, and Open reports that as a failed open.
                default: return (Parity)Enum.Parse(typeof(Parity), parity, true);
            }
        }

        private static StopBits ToStopBits(string stopBits)
        {
            switch (stopBits)
            {
                case "0": return StopBits.None;
                case "1": return StopBits.One;
                case "1.5": return StopBits.OnePointFive;
                case "2": return StopBits.Two;
                default: return (StopBits)Enum.Parse(typeof(StopBits), stopBits, true);
            }
        }
    }
}
