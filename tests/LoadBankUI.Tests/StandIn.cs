using System;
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
        /// <summary>What the stand-in prints goes to this file, not a pipe: under Mono a pipe's
        /// descriptor closed under a reader can be handed to the next stand-in's output.</summary>
        private readonly string output = Path.GetTempFileName();

        public StandIn(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceStandIn.exe");
            string arguments = string.Join(" ", args);
            process = Process.Start(new ProcessStartInfo("sh", "-c 'exec mono \"" + exe + "\" " + arguments + " > \"" + output + "\"'") { UseShellExecute = false });
            try
            {
                if (!WaitFor(() => Printed("ready") || process.HasExited, 30000) || process.HasExited)
                {
                    throw new InvalidOperationException("DeviceStandIn " + arguments + " stopped before it was ready");
                }
                foreach (string line in Lines())
                {
                    if (line.StartsWith("listening "))
                    {
                        string[] ipPort = line.Substring("listening ".Length).Split(':');
                        using (TcpClient client = new TcpClient())
                        {
                            client.Connect(new IPEndPoint(IPAddress.Parse(ipPort[0]), int.Parse(ipPort[1])));
                        }
                    }
                }
            }
            catch
            {
                // A stand-in left running would answer the next test with this one's state.
                Dispose();
                throw;
            }
        }

        private string[] Lines()
        {
            using (FileStream fs = new FileStream(output, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs))
            {
                return sr.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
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

        /// <summary>Whether the stand-in has printed this line (e.g. "127.0.0.2 blinks for 5 s").</summary>
        public bool Printed(string line)
        {
            return Array.IndexOf(Lines(), line) >= 0;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            process.Dispose();
            File.Delete(output);
        }
    }
}
