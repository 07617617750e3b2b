using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LoadBankUI.Tests
{
    /// <summary>
    /// Runs the device stand-in (stubs/DeviceStandIn, copied beside the tests) with the given
    /// arguments, e.g. new StandIn("--loadbank", "127.0.0.2", "--cx", "127.0.0.5"): returns once
    /// every port it serves answers, and kills it on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process process;
        /// <summary>What the stand-in printed after "ready", a line each (e.g. "127.0.0.2 blinks for 5 s").</summary>
        private readonly List<string> lines = new List<string>();

        public StandIn(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceStandIn.exe");
            bool onMono = Type.GetType("Mono.Runtime") != null;
            string arguments = string.Join(" ", args);
            ProcessStartInfo psi = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(psi);

            List<IPEndPoint> endpoints = new List<IPEndPoint>();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "ready")
            {
                if (line.StartsWith("listening "))
                {
                    string[] ipPort = line.Substring("listening ".Length).Split(':');
                    endpoints.Add(new IPEndPoint(IPAddress.Parse(ipPort[0]), int.Parse(ipPort[1])));
                }
            }
            if (line == null)
            {
                throw new InvalidOperationException("DeviceStandIn " + arguments + " stopped before it was ready");
            }
            new System.Threading.Thread(() =>
            {
                string printed;
                while ((printed = process.StandardOutput.ReadLine()) != null) { lock (lines) { lines.Add(printed); } }
            }) { IsBackground = true }.Start();

            foreach (IPEndPoint ep in endpoints)
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(ep);
                }
            }
        }

        /// <summary>
        /// Waits until condition holds (the program polls its devices about once a second);
        /// false when it still does not after timeoutMS.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMS = 8000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > timeoutMS)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }

        public bool Printed(string line)
        {
            lock (lines) { return lines.Contains(line); }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            process.Dispose();
        }
    }
}
