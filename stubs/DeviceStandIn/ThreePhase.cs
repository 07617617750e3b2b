using System;
using System.Linq;
using System.Net;
using NorvoRo.Loadbank;

namespace DeviceStandIn
{
    /// <summary>
    /// The three-phase test rig of the stand-in. Each load bank's switched elements stand per
    /// phase in wye with a floating neutral (as PowerTriangle counts them); --phase-off A|B|C
    /// starts every load bank with that phase's elements open, so it runs across the other two
    /// lines alone. --ohmmeter IP adds the cold test's ohm-meter switcher: a unit of the load-bank
    /// protocol whose switch outputs 1-3 (ThreePhaseTestPosition) put its meter across lines A-B,
    /// B-C or C-A of the bus, and whose reading, in ohms, is its VoltsAB.
    /// </summary>
    internal static class ThreePhase
    {
        /// <summary>
        /// The open phase (0 = A, 1 = B, 2 = C), or -1 when all three are in.
        /// </summary>
        internal static int PhaseOff = -1;

        [Option("phase-off")]
        static void SetPhaseOff(string phase)
        {
            PhaseOff = "ABC".IndexOf(phase.ToUpperInvariant());
        }

        /// <summary>
        /// A reading of a unit applying pt with the open phase: its other two elements in series
        /// across their line carry the single-phase amps and draw half the power; the open one
        /// carries nothing.
        /// </summary>
        internal static LoadbankPayloadData Wired(LoadbankPayloadData lpd, PowerTriangle pt)
        {
            if (PhaseOff >= 0)
            {
                float[] amps = Enumerable.Range(0, 3).Select(p => p == PhaseOff || pt.VA == 0 ? 0f : (float)pt.SinglePhaseForAmps).ToArray();
                lpd.CurrentA = amps[0];
                lpd.CurrentB = amps[1];
                lpd.CurrentC = amps[2];
                lpd.TotalWatts = (float)(pt.SinglePhaseForKW * 1000);
                lpd.TotalVAR = (float)(pt.SinglePhaseForKVAR * 1000);
            }
            return lpd;
        }

        /// <summary>
        /// Ohms between two lines of the bus: each load bank's two elements on those lines in
        /// series, the load banks in parallel; infinite where nothing joins them.
        /// </summary>
        internal static double LineOhms(int line1, int line2)
        {
            double siemens = 0;
            lock (Program.Units)
            {
                foreach (LoadBankUnit unit in Program.Units.Where(u => !u.Model.isOhmsMeter))
                {
                    PowerTriangle pt = unit.Applied();
                    if (pt.hasW && line1 != PhaseOff && line2 != PhaseOff)
                    {
                        siemens += 1 / (2 * pt.R);
                    }
                }
            }
            return 1 / siemens;
        }

        internal sealed class OhmMeterUnit : LoadBankUnit
        {
            /// <summary>
            /// The switch output of each line pair, with the pair's lines.
            /// </summary>
            static readonly Tuple<ThreePhaseTestPosition, int, int>[] Positions =
            {
                Tuple.Create(ThreePhaseTestPosition.PositionAB, 0, 1),
                Tuple.Create(ThreePhaseTestPosition.PositionBC, 1, 2),
                Tuple.Create(ThreePhaseTestPosition.PositionCA, 2, 0),
            };

            [Option("ohmmeter")]
            static void AddOhmMeter(string ip)
            {
                new OhmMeterUnit(IPAddress.Parse(ip));
            }

            OhmMeterUnit(IPAddress ip) : base(ip)
            {
                Model.isOhmsMeter = true;
            }

            /// <summary>
            /// The meter draws nothing; with no position picked it reads open (infinite).
            /// </summary>
            internal override LoadbankPayloadData Readings()
            {
                LoadbankPayloadData lpd = base.Readings();
                Tuple<ThreePhaseTestPosition, int, int> at = Positions.FirstOrDefault(p => IO.IsSet((SoftIOBitMask)p.Item1));
                lpd.VoltsAB = at == null ? float.PositiveInfinity : (float)LineOhms(at.Item2, at.Item3);
                lpd.VoltsBC = lpd.VoltsCA = 0;
                lpd.CurrentA = lpd.CurrentB = lpd.CurrentC = 0;
                lpd.TotalWatts = lpd.TotalVAR = 0;
                return lpd;
            }
        }
    }
}
