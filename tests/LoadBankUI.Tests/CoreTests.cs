using System;
using System.IO;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class CoreTests
    {
        [Fact]
        public void PowerTriangleMatchesHandComputedThreePhaseValues()
        {
            // 480 V, 60 Hz, 50 kW: R = 480^2 / 50000 = 4.608 ohm per phase in wye.
            PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 50000, 0);
            Assert.Equal(4.608, pt.R, 9);
            Assert.Equal(13.824, pt.R_In_Delta, 9);
            Assert.Equal(9.216, pt.RForPP, 9);
            Assert.Equal(50000 / (Math.Sqrt(3) * 480), pt.SystemAmps, 9);
            Assert.Equal(1.0, pt.PF, 9);
            Assert.False(pt.hasVAR);

            // Derating keeps R: at 240 V the same bank draws a quarter, 12.5 kW.
            PowerTriangle derated = pt.DerateValues(240);
            Assert.Equal(240, derated.SystemVolts);
            Assert.Equal(12.5, derated.KW, 9);
            Assert.Equal(pt.R, derated.R, 9);

            // The delta of 3R draws what the wye does.
            Assert.Equal(50000, PowerTriangle.CreateFromDeltaR(480, 60, pt.R_In_Delta).W, 6);

            // Single phase across two lines meets 2R: half the power, 240^2 / 9.216 = 6250 W at 240 V.
            Assert.Equal(25, pt.SinglePhaseForKW, 9);
            Assert.Equal(6250, pt.WhatIfIWereSinglePhase(240), 6);
            Assert.Equal(6250, derated.WhatIfIWereSinglePhase(240), 6);
        }

        [Fact]
        public void PowerTriangleKeepsInductanceAndAddsLoads()
        {
            // 40 kW + 30 kVAR at 480 V, 60 Hz: 50 kVA, PF 0.8, L = 480^2 / (2 pi 60 30000) H.
            PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(480, 60, 40000, 30000);
            Assert.Equal(50, pt.KVA, 9);
            Assert.Equal(0.8, pt.PF, 9);
            Assert.Equal(480.0 * 480 / (2 * Math.PI * 60 * 30000), pt.L, 12);
            Assert.Equal(480.0 * 480 / 50000, pt.ImpedanceZ, 9);

            PowerTriangle rebuilt = new PowerTriangle(pt.R, pt.L, 480, 60);
            Assert.Equal(40000, rebuilt.W, 6);
            Assert.Equal(30000, rebuilt.VAR, 6);
            Assert.Equal(7500, pt.DerateValues(240).VAR, 6);

            // No element (R or L of 0) draws nothing, and a sum keeps the first load's voltage.
            PowerTriangle sum = new PowerTriangle(0, 0, 480, 60);
            sum += pt;
            sum += PowerTriangle.CreateFromWAndVAR(480, 60, 10000, -5000);
            Assert.Equal(480, sum.SystemVolts);
            Assert.Equal(50000, sum.W, 6);
            Assert.Equal(25000, sum.VAR, 6);
            Assert.Equal(40000, PowerTriangle.Subtract(sum, PowerTriangle.CreateFromWAndVAR(480, 60, 10000, 0)).W, 6);

            // A request without volts keeps its power; what needs volts is NaN.
            PowerTriangle request = PowerTriangle.CreateFakeTriangleFromNaNVolts(30000, 40000);
            Assert.Equal(50000, request.VA, 9);
            Assert.True(double.IsNaN(request.SystemAmps));
        }

        [Fact]
        public void ColdTestCalculateSplitsLineReadingsIntoLegs()
        {
            // Each line-to-line reading crosses two legs: R1 + R2 = AB, R2 + R3 = BC, R1 + R3 = CA.
            ColdTest.Thruple r = ColdTest.Calculate(3, 5, 4);
            Assert.Equal(1, r.R1, 9);
            Assert.Equal(2, r.R2, 9);
            Assert.Equal(3, r.R3, 9);

            // A missing reading gives back the readings as they are.
            ColdTest.Thruple raw = ColdTest.Calculate(double.NaN, double.NaN, 7.06);
            Assert.True(double.IsNaN(raw.R1));
            Assert.Equal(7.06, raw.R3);
        }

        [Fact]
        public void LoadStepIsTheBitAndEnumPositionFourAboveItsIndex()
        {
            // Nodes.Groups.GroupObject.cs takes step i at position i + 4 of the values, UITheme.cs at bit 2^(i + 4).
            Array values = Enum.GetValues(typeof(SoftIOBitMask));
            for (int i = 0; i < 16; i++)
            {
                Assert.Equal((SoftIOBitMask)(1u << (i + 4)), (SoftIOBitMask)values.GetValue(i + 4));
            }

            // The three-phase jig's 240 V output is the volt mode bit the unit reports.
            uint io = 0u.SetBitState(SoftIOBitMask.OUT2, true).SetBitState(SoftIOBitMask.Switch3, true);
            Assert.True(io.IsSet(SoftIOBitMask.VoltMode));
            io = io.SetBitState(SoftIOBitMask.CallFor3PhaseTest | SoftIOBitMask.Switch3, false);
            Assert.False(io.IsSet(SoftIOBitMask.Switch3));
            Assert.True(io.IsSet(SoftIOBitMask.allValues));
        }

        [Fact]
        public void UnitsTakeThePrefixThatFitsTheValue()
        {
            Assert.Equal("12.5 kW", UNITS.DoubleToSIUnit(12500, 0, "W", 2, true));
            Assert.Equal("1.5MW", UNITS.DoubleToSIUnit(1500, 1, "W"));
            Assert.Equal("250mA", UNITS.DoubleToSIUnit(0.25, 0, "A"));
            Assert.Equal("480V@60Hz", UNITS.TapToString(480, 60));
        }

        [Fact]
        public void FirmwareInfoReadsTheVersionStampOfAnImage()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Loadbank_K64.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] stamp = System.Text.Encoding.ASCII.GetBytes("1.1.15 Oct 24 2023 10:49:01");
            byte[] image = new byte[128];
            for (int i = 0; i < image.Length; i++) { image[i] = (byte)(0x80 + i); }
            Array.Copy(stamp, 0, image, 40, stamp.Length);
            File.WriteAllBytes(path, image);

            FirmwareInfo fi = Firmware.GetInfoForFirmware(path);
            Assert.Equal("1.1.15 Oct 24 2023 10:49:01", fi.BuildDate);
            Assert.Equal("Loadbank_K64.bin 1.1.15 Oct 24 2023 10:49:01", fi.ToString());
            Assert.Equal("Loadbank_K64.bin", Firmware.DefaultFirmwareName(BoardRevision.lbModel32));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
