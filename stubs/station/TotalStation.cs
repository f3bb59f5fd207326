// Stands in for the Sokia total station, a device these machines don't have. It sits on the far end of a serial line
// (SerialCable) and answers the line protocol that TOUPublic.Protocol.SokiaBLL speaks (ASCII, comma separated, CR LF):
// the telescope points where it was last turned, the slope distance is the one it was started with, the prism, the
// measuring mode and the laser are as they were set, the battery and the station coordinates are its state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Station
{
    public class TotalStation : IDisposable
    {
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        private readonly SerialPort port;
        private readonly Thread thread;
        private volatile bool running = true;
        private readonly object sync = new object();
        private readonly List<string> received = new List<string>();
        private double har, var;

        /// <param name="portName">this end of the cable</param>
        /// <param name="slopeDistance">slope distance to the target in m (0: no target found)</param>
        /// <param name="har">horizontal angle the telescope points at, degrees</param>
        /// <param name="var">zenith angle the telescope points at, degrees</param>
        public TotalStation(string portName, double slopeDistance, double har = 0, double var = 90)
        {
            SlopeDistance = slopeDistance;
            this.har = har;
            this.var = var;
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 100, Encoding = Encoding.ASCII };
            try
            {
                port.Open();
            }
            catch (IOException e)
            {
                throw new IOException("cannot open " + portName + " (" + e.Message + "); Mono's SerialPort needs the pty shim: run the tests through stubs/station/with-shim.sh", e);
            }
            thread = new Thread(Run) { IsBackground = true, Name = "TotalStation" };
            thread.Start();
        }

        public double SlopeDistance { get; set; }
        public int Battery { get; set; } = 100;
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }
        /// <summary>prism type 0 prism, 1 sheet, 2 reflectorless, 3 360° prism</summary>
        public int PrismType { get; private set; } = 2;
        /// <summary>prism constant, mm</summary>
        public double PrismConstant { get; private set; }
        /// <summary>0 fine single, 1 fine repeat, 2 rapid single, 3 rapid repeat</summary>
        public int Mode { get; private set; }
        public bool Laser { get; private set; }
        /// <summary>a silent station hears the commands but never answers</summary>
        public bool Silent { get; set; }

        public double Har { get { lock (sync) return har; } }
        public double Var { get { lock (sync) return var; } }

        /// <summary>the command names heard so far</summary>
        public List<string> Received
        {
            get { lock (sync) return new List<string>(received); }
        }

        private void Run()
        {
            StringBuilder line = new StringBuilder();
            byte[] chunk = new byte[256];
            while (running)
            {
                int n;
                try
                {
                    n = port.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }
                for (int i = 0; i < n; i++)
                {
                    char c = (char)chunk[i];
                    if (c == '\n')
                    {
                        string answer = Answer(line.ToString().TrimEnd('\r'));
                        line.Clear();
                        if (answer != null)
                            port.Write(answer + "\r\n");
                    }
                    else
                        line.Append(c);
                }
            }
        }

        private string Answer(string command)
        {
            string[] f = command.Split(',');
            lock (sync)
            {
                received.Add(f[0]);
                if (Silent)
                    return null;
                switch (f[0])
                {
                    case "TEST":
                        return command;
                    case "MEAS":
                        bool found = SlopeDistance > 0;
                        return string.Join(",", "MEAS", found ? "1" : "0", Battery.ToString(inv), ToDfm(har), ToDfm(var),
                            found ? SlopeDistance.ToString("F4", inv) : "\f\f\f\f");
                    case "STOP":
                        return "STOP";
                    case "GOTO":
                        double h, v;
                        if (f.Length == 3 && TryParseAngle(f[1], out h) && TryParseAngle(f[2], out v))
                        {
                            har = h;
                            var = v;
                            return string.Join(",", "GOTO", ToDfm(har), ToDfm(var));
                        }
                        break;
                    case "PRISM":
                        int type;
                        double constant;
                        if (f.Length == 3 && int.TryParse(f[1], NumberStyles.Integer, inv, out type) && type >= 0 && type <= 3
                            && double.TryParse(f[2], NumberStyles.Float, inv, out constant))
                        {
                            PrismType = type;
                            PrismConstant = constant;
                            return string.Join(",", "PRISM", PrismType.ToString(inv), PrismConstant.ToString(inv));
                        }
                        break;
                    case "MODE":
                        int mode;
                        if (f.Length == 2 && int.TryParse(f[1], NumberStyles.Integer, inv, out mode) && mode >= 0 && mode <= 3)
                        {
                            Mode = mode;
                            return "MODE," + Mode.ToString(inv);
                        }
                        break;
                    case "LASER":
                        if (f.Length == 2 && (f[1] == "1" || f[1] == "0"))
                        {
                            Laser = f[1] == "1";
                            return "LASER," + f[1];
                        }
                        break;
                    case "ANG":
                        return string.Join(",", "ANG", ToDfm(har), ToDfm(var));
                    case "NEZ":
                        return string.Join(",", "NEZ", N.ToString("F4", inv), E.ToString("F4", inv), Z.ToString("F4", inv));
                }
                return "ERR," + f[0];
            }
        }

        /// <summary>degrees → ddd.mmss (whole seconds)</summary>
        private static string ToDfm(double deg)
        {
            long s = (long)Math.Round(deg * 3600) % (360 * 3600);
            return (s / 3600).ToString(inv) + "." + (s / 60 % 60).ToString("00", inv) + (s % 60).ToString("00", inv);
        }

        /// <summary>dddmmss or ddd.mmss[s..] (optionally signed) → degrees in [0, 360)</summary>
        private static bool TryParseAngle(string text, out double deg)
        {
            deg = 0;
            string t = text.Trim();
            bool negative = t.StartsWith("-");
            if (negative)
                t = t.Substring(1);
            string d, mmss;
            int dot = t.IndexOf('.');
            if (dot >= 0)
            {
                d = t.Substring(0, dot);
                mmss = (t.Substring(dot + 1) + "0000");
            }
            else
            {
                if (t.Length < 5)
                    return false;
                d = t.Substring(0, t.Length - 4);
                mmss = t.Substring(t.Length - 4);
            }
            int dd, mm;
            double ss;
            string sec = mmss.Substring(2, 2) + (mmss.Length > 4 ? "." + mmss.Substring(4) : "");
            if (!int.TryParse(d, NumberStyles.None, inv, out dd) || !int.TryParse(mmss.Substring(0, 2), NumberStyles.None, inv, out mm)
                || !double.TryParse(sec, NumberStyles.AllowDecimalPoint, inv, out ss) || mm >= 60 || ss >= 60)
                return false;
            deg = dd + mm / 60.0 + ss / 3600;
            if (negative)
                deg = -deg;
            deg = ((deg % 360) + 360) % 360;
            return true;
        }

        public void Dispose()
        {
            running = false;
            thread.Join(1000);
            port.Close();
        }
    }
}
