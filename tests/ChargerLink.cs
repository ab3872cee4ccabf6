using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Charger_v2_Manager.Tests
{
    /// <summary>
    /// Joins two pseudo-terminals with socat and starts the charger stand-in on the device end, with
    /// its own copy of a state file in a temporary folder; ChargerInterface connects to Host.
    /// </summary>
    public sealed class ChargerLink : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("charger").FullName;
        private readonly Process _socat;
        private readonly Process _device;

        public string Host => Path.Combine(_folder, "HOST");

        public string StatePath => Path.Combine(_folder, "state.json");

        public ChargerLink(string stateJson)
        {
            File.WriteAllText(StatePath, stateJson);
            _socat = Process.Start("socat", $"pty,raw,echo=0,link={Host} pty,raw,echo=0,link={Path.Combine(_folder, "DEVICE")}");
            for (int i = 0; i < 100 && !File.Exists(Host); i++) Thread.Sleep(50);

            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ChargerDevice.dll"));
            start.ArgumentList.Add(Path.Combine(_folder, "DEVICE"));
            start.ArgumentList.Add(StatePath);
            _device = Process.Start(start);
            // The stand-in writes one line once its end of the link is open.
            _device.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Stops the stand-in, as a charger that no longer answers, or lets it go on.
        /// </summary>
        public void Pause(bool paused) => Process.Start("kill", $"-{(paused ? "STOP" : "CONT")} {_device.Id}").WaitForExit();

        public void Dispose()
        {
            _device.Kill();
            _socat.Kill();
            _device.WaitForExit();
            _socat.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
