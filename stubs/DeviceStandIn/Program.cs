// DeviceStandIn: a stand-in for the devices LoadBankUI talks to, for tries and tests on this machine.
// It is not the devices' firmware: it serves simulated devices on the loopback addresses given on its
// command line, each answering from its own state (what it was last sent), and runs until it is killed.
//
//   mono DeviceStandIn.exe --loadbank 127.0.0.2 --loadbank 127.0.0.3 --cx 127.0.0.5
//
// Each option is a static method marked [Option("name")] in any file of this folder: `--name VALUE`
// calls it with VALUE (an option method without a parameter is a flag). It prints one line
// "listening IP:PORT" per TCP endpoint it serves, then "ready".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using NorvoRo.Loadbank;

namespace DeviceStandIn
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class OptionAttribute : Attribute
    {
        public readonly string Name;
        public OptionAttribute(string name) { Name = name; }
    }

    internal static partial class Program
    {
        /// <summary>
        /// Line-to-line volts of the bus that the simulated devices share.
        /// </summary>
        internal const double BusVolts = 480.0;

        /// <summary>
        /// The load banks on the bus, in the order the command line gave them.
        /// </summary>
        internal static readonly List<LoadBankUnit> Units = new List<LoadBankUnit>();

        /// <summary>
        /// The phase currents (A, B, C) the load banks draw from the bus.
        /// </summary>
        internal static double[] BusCurrents()
        {
            lock (Units)
            {
                LoadbankPayloadData[] readings = Units.Select(u => u.Readings()).ToArray();
                return new double[] { readings.Sum(r => r.CurrentA), readings.Sum(r => r.CurrentB), readings.Sum(r => r.CurrentC) };
            }
        }

        static int Main(string[] args)
        {
            Dictionary<string, MethodInfo> options = typeof(Program).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<OptionAttribute>() != null)
                .ToDictionary(m => "--" + m.GetCustomAttribute<OptionAttribute>().Name);

            for (int i = 0; i < args.Length; i++)
            {
                MethodInfo option;
                bool takesValue = options.TryGetValue(args[i], out option) && option.GetParameters().Length == 1;
                if (option == null || (takesValue && i + 1 >= args.Length))
                {
                    Console.Error.WriteLine("usage: DeviceStandIn " + string.Join(" ", options.Keys.Select(k => "[" + k + (options[k].GetParameters().Length == 1 ? " VALUE" : "") + "]...")));
                    return 2;
                }
                option.Invoke(null, takesValue ? new object[] { args[++i] } : new object[0]);
            }
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
