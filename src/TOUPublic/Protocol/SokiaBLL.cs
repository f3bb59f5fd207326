using System;
using TOUPublic.Communication;

namespace TOUPublic.Protocol
{
    public delegate void TestCallBack(int number, string str, BaseManager sender, bool isSuccess);
    public delegate void GetSDCallBack(int number, BaseManager sender, bool isSuccess, string SearchState, string QEC, string Har, string Var, string SD);
    public delegate void StopCallBack(int number, BaseManager sender, bool isSuccess);
    public delegate void GoToCallBack(int number, string Har, string Var, BaseManager sender, bool isSuccess);
    public delegate void SetRefreshCallBack(int number, string Type, string Value, BaseManager sender, bool isSuccess);
    public delegate void SetMeasureCallBack(int number, string mode, BaseManager sender, bool isSuccess);
    public delegate void LightCallBack(BaseManager sender, bool isSuccess);

    public class BaseProtocolBLL
    {
        public virtual void Test(int number, string str, TestCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void GetSD(int number, GetSDCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void StopMeasureAndMotor(int number, StopCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void GoTo(int number, string har, string var, GoToCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void SetRefresh(int number, string type, string value, SetRefreshCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void SetMeasure(int number, string mode, SetMeasureCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void LightOn(LightCallBack callBack) { throw new NotImplementedException("[station]"); }
        public virtual void LightOff(LightCallBack callBack) { throw new NotImplementedException("[station]"); }
    }

    public class SokiaBLL : BaseProtocolBLL
    {
        public SokiaBLL(ICommunication comm, TOUPublic.Public.Public.ProtocolType type)
        {
            throw new NotImplementedException("[station]");
        }
    }
}
