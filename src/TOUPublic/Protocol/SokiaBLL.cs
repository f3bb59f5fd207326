using System;
using System.Collections.Generic;
using System.Threading;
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

    /// <summary>
    /// 全站仪协议：每个命令发出后等应答，收到应答则以解析结果回调（成功），
    /// 收到 ERR 应答、超时或命令发不出去则回调失败（sender 为通讯管理器；null 只留给页面自己发起的第一次调用）。
    /// number 原样带回，由调用者决定是否重试。
    /// </summary>
    public abstract class BaseProtocolBLL
    {
        public abstract void Test(int number, string str, TestCallBack callBack);
        public abstract void GetSD(int number, GetSDCallBack callBack);
        public abstract void StopMeasureAndMotor(int number, StopCallBack callBack);
        public abstract void GoTo(int number, string har, string var, GoToCallBack callBack);
        public abstract void SetRefresh(int number, string type, string value, SetRefreshCallBack callBack);
        public abstract void SetMeasure(int number, string mode, SetMeasureCallBack callBack);
        public abstract void LightOn(LightCallBack callBack);
        public abstract void LightOff(LightCallBack callBack);
    }

    /// <summary>
    /// 索佳式行协议（ASCII，逗号分隔，CR LF 结尾）。应答以命令名开头，拒绝时为 "ERR,命令名"。
    /// <para>TEST,文本 → TEST,文本</para>
    /// <para>MEAS → MEAS,搜索状态,电量%,水平角,竖直角,斜距（角度 ddd.mmss，斜距 m）</para>
    /// <para>STOP → STOP</para>
    /// <para>GOTO,水平角,竖直角（dddmmss 或 ddd.mmss）→ GOTO,水平角,竖直角（ddd.mmss）</para>
    /// <para>PRISM,类型(0 棱镜 1 反射片 2 无棱镜 3 360棱镜),常数(mm) → PRISM,类型,常数</para>
    /// <para>MODE,测量模式(0 单次精测 1 重复精测 2 单次速测 3 多次速测) → MODE,模式</para>
    /// <para>LASER,1|0 → LASER,1|0</para>
    /// <para>NEZ → NEZ,N,E,Z（测站坐标）</para>
    /// <para>ANG → ANG,水平角,竖直角（ddd.mmss，望远镜当前指向）</para>
    /// </summary>
    public class SokiaBLL : BaseProtocolBLL
    {
        /// <summary>应答超时（毫秒）</summary>
        public static int TimeOut { get; set; } = 5000;

        private static readonly string[] measureModes = { "单次精测", "重复精测", "单次速测", "多次速测" };

        private readonly ICommunication comm;
        /// <summary>
        /// Commands waiting for their reply. A reply goes to the oldest waiting command of that
        /// name, so two commands of one name in flight are answered in the order they were sent.
        /// </summary>
        private readonly List<Request> pending = new List<Request>();

        private class Request
        {
            public string Name;
            public Func<string[], bool> OnReply;
            public Action<BaseManager> OnFail;
            public Timer Timer;
        }

        public SokiaBLL(ICommunication comm, TOUPublic.Public.Public.ProtocolType type)
        {
            this.comm = comm;
            comm.BeginProtocolReceive(Receive);
        }

        /// <summary>一行命令：字段以逗号相连，CR LF 结尾</summary>
        public static string Line(params string[] fields)
        {
            return string.Join(",", fields) + "\r\n";
        }

        private BaseManager Sender
        {
            get { return comm as BaseManager; }
        }

        public override void Test(int number, string str, TestCallBack callBack)
        {
            // A text holding a comma splits the echo, so f[1] differs and the test fails.
            Send(new[] { "TEST", str },
                f => { if (f.Length < 2 || f[1] != str) return false; callBack(number, str, Sender, true); return true; },
                s => callBack(number, str, s, false));
        }

        public override void GetSD(int number, GetSDCallBack callBack)
        {
            Send(new[] { "MEAS" },
                f => { if (f.Length < 6) return false; callBack(number, Sender, true, f[1], f[2], f[3], f[4], f[5]); return true; },
                s => callBack(number, s, false, "", "", "", "", ""));
        }

        public override void StopMeasureAndMotor(int number, StopCallBack callBack)
        {
            Send(new[] { "STOP" },
                f => { callBack(number, Sender, true); return true; },
                s => callBack(number, s, false));
        }

        public override void GoTo(int number, string har, string var, GoToCallBack callBack)
        {
            // On success the angles echoed by the instrument (ddd.mmss) are passed on; on failure
            // the requested ones are.
            Send(new[] { "GOTO", har, var },
                f => { if (f.Length < 3) return false; callBack(number, f[1], f[2], Sender, true); return true; },
                s => callBack(number, har, var, s, false));
        }

        public override void SetRefresh(int number, string type, string value, SetRefreshCallBack callBack)
        {
            Send(new[] { "PRISM", type, value },
                f => { if (f.Length < 3) return false; callBack(number, f[1], f[2], Sender, true); return true; },
                s => callBack(number, type, value, s, false));
        }

        public override void SetMeasure(int number, string mode, SetMeasureCallBack callBack)
        {
            // 页面上的模式名换成模式代码
            int index = Array.IndexOf(measureModes, mode);
            // A name in measureModes becomes its index, e.g. "单次速测" gives "2". Anything else, such
            // as a code, is sent as is.
            string code = index >= 0 ? index.ToString() : mode;
            Send(new[] { "MODE", code },
                f => { callBack(number, mode, Sender, true); return true; },
                s => callBack(number, mode, s, false));
        }

        public override void LightOn(LightCallBack callBack)
        {
            Send(new[] { "LASER", "1" },
                f => { callBack(Sender, true); return true; },
                s => callBack(s, false));
        }

        public override void LightOff(LightCallBack callBack)
        {
            Send(new[] { "LASER", "0" },
                f => { callBack(Sender, true); return true; },
                s => callBack(s, false));
        }

        private void Send(string[] fields, Func<string[], bool> onReply, Action<BaseManager> onFail)
        {
            Request r = new Request() { Name = fields[0], OnReply = onReply, OnFail = onFail };
            // Created stopped: the callback reaches r.Timer through Claim, so it must not fire
            // before r.Timer is set and r is in pending.
            r.Timer = new Timer(o => { if (Claim(r)) r.OnFail(Sender); }, null, Timeout.Infinite, Timeout.Infinite);
            lock (pending)
                pending.Add(r);
            // Started before the write, so a write that blocks still counts toward the timeout.
            // TimeOut is read anew for each command.
            r.Timer.Change(TimeOut, Timeout.Infinite);
            try
            {
                comm.WriteString(Line(fields));
            }
            catch (Exception)
            {
                // The timer or a reply may already have claimed r, so Claim decides whether this
                // path reports the failure.
                if (Claim(r))
                    r.OnFail(Sender);
            }
        }

        /// <summary>取走一个等待中的命令；已被应答或超时取走时返回 false</summary>
        private bool Claim(Request r)
        {
            lock (pending)
            {
                if (!pending.Remove(r))
                    return false;
            }
            // Disposed outside the lock. Whichever path claims r first is the only one to call
            // back, so each command gets exactly one callback.
            r.Timer.Dispose();
            return true;
        }

        private bool Receive(ICommunication sender, string line)
        {
            string[] f = line.Split(',');
            // A refusal is "ERR,name". A bare "ERR" gets an empty name, which no waiting command
            // has, so the line is not handled.
            bool refused = f[0] == "ERR";
            string name = refused ? (f.Length > 1 ? f[1] : "") : f[0];
            Request r;
            lock (pending)
            {
                r = pending.Find(p => p.Name == name);
            }
            // False when no command waits for this name, or when its timeout claimed it meanwhile.
            if (r == null || !Claim(r))
                return false;
            // OnReply returns false for a reply with too few fields, or for a TEST whose echo
            // differs. Such replies fail like ERR.
            if (refused || !r.OnReply(f))
                r.OnFail(Sender);
            return true;
        }
    }
}
