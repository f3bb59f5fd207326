using System;

namespace TOUPublic.Public
{
    public static class Public
    {
        public enum ProtocolType
        {
            Comm,
        }
    }
}

namespace TOUPublic.Communication
{
    public delegate void PassiveReceiveHandler(ICommunication sender, byte[] bytes);
    public delegate void OpenCallBackHandler(ICommunication sender, bool isOpen, string commName);
    public delegate void GUIDChangedCallBackHandler(ICommunication sender, string name, string newGuid, string oldGuid);

    /// <summary>串口参数</summary>
    public class SerialPortParmeter
    {
    }

    public interface ICommunication
    {
        bool Open();
        void Close();
        void WriteString(string s);
        void BeginPassiveReceive(PassiveReceiveHandler handler);
        void BegainReceive(object state);
    }

    public class BaseManager
    {
    }

    public class SerialPortManager : BaseManager, ICommunication
    {
        public SerialPortManager(bool b, TOUPublic.Public.Public.ProtocolType type, SerialPortParmeter param, OpenCallBackHandler openCallBack, GUIDChangedCallBackHandler guidChangedCallBack)
        {
            throw new NotImplementedException("[station]");
        }

        public bool Open() { throw new NotImplementedException("[station]"); }
        public void Close() { throw new NotImplementedException("[station]"); }
        public void WriteString(string s) { throw new NotImplementedException("[station]"); }
        public void BeginPassiveReceive(PassiveReceiveHandler handler) { throw new NotImplementedException("[station]"); }
        public void BegainReceive(object state) { throw new NotImplementedException("[station]"); }
    }
}
