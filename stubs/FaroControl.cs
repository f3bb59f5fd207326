// Stand-in for the FARO scanner SDK (Faro_Control): the device is not on these machines.
// Only the members ScanControlPageBLL calls. It keeps the scanner's state and answers from its input
// with the SDK's codes as ScanControlPageBLL.Connect reads them (0 ok, 1 Busy, 3 Not Connected, 22 Unknown Key).
using System.Net;
using System.Net.Sockets;

namespace Faro_Control
{
    public class ConnectParam
    {
        public string Key { get; set; }
        public string IP { get; set; }
    }

    public class InitializeParam
    {
        public string RemoteScanStoragePath { get; set; }
        public string ScanBaseName { get; set; }
    }

    public class FaroOperator
    {
        private enum State { Off, Connected, Initialized, Scanning, Paused, Stopped }

        // A scanner connected by hand (手动连接) is reachable though Connect_onekey never ran: it starts connected.
        private State state = State.Connected;

        public int Connect_onekey(ConnectParam cp)
        {
            if (state == State.Scanning || state == State.Paused)
                return 1;
            if (cp == null || string.IsNullOrEmpty(cp.Key))
                return 22;
            if (!IsIPv4(cp.IP))
                return 3;
            state = State.Connected;
            return 0;
        }

        public bool Initialize_onekey(InitializeParam p)
        {
            if (state == State.Off || state == State.Scanning || state == State.Paused)
                return false;
            if (p == null || string.IsNullOrEmpty(p.RemoteScanStoragePath) || string.IsNullOrEmpty(p.ScanBaseName))
                return false;
            state = State.Initialized;
            return true;
        }

        public bool Start_onekey()
        {
            if (state == State.Off || state == State.Connected)
                return false;
            state = State.Scanning;
            return true;
        }

        public void Pause()
        {
            if (state == State.Scanning)
                state = State.Paused;
        }

        public void Stop()
        {
            if (state == State.Scanning || state == State.Paused)
                state = State.Stopped;
        }

        public void ShutDown()
        {
            state = State.Off;
        }

        public void Dispose()
        {
            state = State.Off;
        }

        // A dotted IPv4 address such as 127.0.0.1 (IPAddress.TryParse alone also takes "1" or "1.2").
        private static bool IsIPv4(string ip)
        {
            return ip != null && ip.Split('.').Length == 4
                && IPAddress.TryParse(ip, out IPAddress address)
                && address.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
