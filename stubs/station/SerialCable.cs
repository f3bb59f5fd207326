// Stands in for the serial cable to the Sokia total station (a device these machines don't have): a socat pair of
// pseudo-terminals, PortA for the program, PortB for the TotalStation stand-in. Mono's SerialPort opens them only with
// the pty shim preloaded (with-shim.sh).
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Station
{
    public class SerialCable : IDisposable
    {
        private readonly Process socat;
        private readonly string folder;

        public SerialCable()
        {
            folder = Path.Combine(Path.GetTempPath(), "station-cable-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            PortA = Path.Combine(folder, "A");
            PortB = Path.Combine(folder, "B");
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + PortA + " pty,raw,echo=0,link=" + PortB) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(PortA) && File.Exists(PortB)); i++)
                Thread.Sleep(50);
            if (!File.Exists(PortA) || !File.Exists(PortB))
            {
                Dispose();
                throw new IOException("socat did not make the pseudo-terminals " + PortA + ", " + PortB);
            }
        }

        public string PortA { get; private set; }
        public string PortB { get; private set; }

        public void Dispose()
        {
            if (!socat.HasExited)
            {
                socat.Kill();
                socat.WaitForExit(2000);
            }
            socat.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
