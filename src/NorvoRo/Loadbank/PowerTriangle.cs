using System;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Real, reactive and apparent power of a three-phase load at a system (line-to-line) voltage
    /// and frequency. Its elements stand per phase in wye, a resistance R beside an inductance L:
    /// W = V^2 / R and VAR = V^2 / (2 pi f L), so a delta of 3R draws the same. An R or L of 0,
    /// like a W or VAR of 0, is an element that is not there; a negative VAR (capacitive) gives a
    /// negative L. Derating keeps R and L and changes the voltage, so power goes with its square.
    /// Used single-phase, a source across two lines meets 2R (RForPP) and 2L: half the power.
    /// </summary>
    public class PowerTriangle
    {
        public double SystemVolts { get; private set; }
        public double Frequency { get; private set; }
        public double W { get; private set; }
        public double VAR { get; private set; }

        private PowerTriangle() { }

        /// <summary>
        /// The power that per-phase R (ohms) and L (henries) draw at systemVolts and frequency.
        /// </summary>
        public PowerTriangle(double r, double l, double systemVolts, double frequency)
        {
            SystemVolts = systemVolts;
            Frequency = frequency;
            W = (r == 0) ? 0 : systemVolts * systemVolts / r;
            VAR = (l == 0 || frequency == 0) ? 0 : systemVolts * systemVolts / (2 * Math.PI * frequency * l);
        }

        #region Elements
        public double R { get { return (W == 0) ? 0 : SystemVolts * SystemVolts / W; } }
        public double L { get { return (VAR == 0 || Frequency == 0) ? 0 : SystemVolts * SystemVolts / (2 * Math.PI * Frequency * VAR); } }
        /// <summary>Each resistance of the delta that draws the same watts: 3R.</summary>
        public double R_In_Delta { get { return 3 * R; } }
        /// <summary>The resistance between two lines, as an ohm meter reads it: 2R.</summary>
        public double RForPP { get { return 2 * R; } }
        /// <summary>Per-phase impedance magnitude, V^2 / VA; 0 when nothing draws.</summary>
        public double ImpedanceZ { get { return (VA == 0) ? 0 : SystemVolts * SystemVolts / VA; } }
        #endregion

        #region Three phase
        public double VA { get { return Math.Sqrt(W * W + VAR * VAR); } }
        public double KW { get { return W / 1000.0; } }
        public double KVAR { get { return VAR / 1000.0; } }
        public double KVA { get { return VA / 1000.0; } }
        /// <summary>W / VA: NaN when nothing draws.</summary>
        public double PF { get { return W / VA; } }
        /// <summary>Line current: VA / (sqrt(3) * V).</summary>
        public double SystemAmps { get { return VA / (Math.Sqrt(3) * SystemVolts); } }
        public bool hasW { get { return Math.Abs(W) > 0; } }
        public bool hasVAR { get { return Math.Abs(VAR) > 0; } }
        #endregion

        #region Single phase
        public double SinglePhaseForKW { get { return KW / 2; } }
        public double SinglePhaseForKVAR { get { return KVAR / 2; } }
        public double SinglePhaseForKVA { get { return KVA / 2; } }
        public double SinglePhaseForAmps { get { return VA / 2 / SystemVolts; } }

        /// <summary>
        /// Watts these resistances draw from a single-phase source of volts across two lines.
        /// </summary>
        public double WhatIfIWereSinglePhase(double volts)
        {
            return (R == 0) ? 0 : volts * volts / RForPP;
        }
        #endregion

        /// <summary>
        /// The same R and L at another system voltage.
        /// </summary>
        public PowerTriangle DerateValues(double volts)
        {
            // At its own voltage the power stays as it is: through R and L it picks up rounding
            // (10 kW gives 10.000000000000002), which a pick of steps against a request would see.
            if (volts == SystemVolts) return CreateFromWAndVAR(volts, Frequency, W, VAR);
            return new PowerTriangle(R, L, volts, Frequency);
        }

        #region Create / combine
        public static PowerTriangle CreateFromWAndVAR(double systemVolts, double frequency, double watts, double vars)
        {
            return new PowerTriangle { SystemVolts = systemVolts, Frequency = frequency, W = watts, VAR = vars };
        }

        /// <summary>
        /// The power of a delta whose resistances are rInDelta each.
        /// </summary>
        public static PowerTriangle CreateFromDeltaR(double systemVolts, double frequency, double rInDelta)
        {
            return new PowerTriangle(rInDelta / 3, 0, systemVolts, frequency);
        }

        /// <summary>
        /// Power with no voltage or frequency (a request or a limit): W, VAR, VA and PF hold, the
        /// figures that need volts are NaN.
        /// </summary>
        public static PowerTriangle CreateFakeTriangleFromNaNVolts(double watts, double vars)
        {
            return CreateFromWAndVAR(double.NaN, double.NaN, watts, vars);
        }

        /// <summary>
        /// Loads side by side: W and VAR add, at a's voltage and frequency (derate b first when
        /// its voltage differs).
        /// </summary>
        public static PowerTriangle Add(PowerTriangle a, PowerTriangle b)
        {
            return CreateFromWAndVAR(a.SystemVolts, a.Frequency, a.W + b.W, a.VAR + b.VAR);
        }

        public static PowerTriangle Subtract(PowerTriangle a, PowerTriangle b)
        {
            return CreateFromWAndVAR(a.SystemVolts, a.Frequency, a.W - b.W, a.VAR - b.VAR);
        }

        public static PowerTriangle operator +(PowerTriangle a, PowerTriangle b)
        {
            return Add(a, b);
        }
        #endregion
    }
}
