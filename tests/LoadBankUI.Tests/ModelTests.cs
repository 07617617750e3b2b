using System;
using System.Linq;
using System.Text;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class ModelTests
    {
        // A two-tap unit's block: 8 switches per tap in kW, as the config dialog builds it.
        private static TapAndNameStorage Block()
        {
            return TapAndNameStorage.FromDefinedDoubleTapKWSwitches("LB-250", 480, 60, new double[] { 10, 20, 40, 80, 0, 0, 0, 0 },
                240, 60, new double[] { 5, 10, 20, 40, 0, 0, 0, 0 }, ValueStorageFormatEnum.NonRes_W_Fmt);
        }

        // The config of a unit as the program gets it: the block travels as bytes and the config is made from it.
        private static aHardwareConfig UnitWith(ArbitraryStorage stored)
        {
            return aHardwareConfig.GetAConfigFromModelIndex((int)SupportedHWConfigs.Model2_2tap_105_2, ArbitraryStorage.FromBytes(stored.ToBytes()));
        }

        // Switch i drives the SoftIOBitMask member at position i + 4 (Nodes.Groups.GroupObject.cs).
        private static uint SwitchBit(int i)
        {
            return (uint)Enum.GetValues(typeof(SoftIOBitMask)).GetValue(i + 4);
        }

        [Fact]
        public void TapCapacityIsTheSumOfTheEnabledSwitches()
        {
            aHardwareConfig cfg = UnitWith(Block());
            Assert.Equal("LB-250", cfg.Name);
            Assert.Equal(150000, cfg.GetTapPositionCapacity(0).W, 6);
            Assert.Equal(240, cfg.GetTapPositionCapacity(1).SystemVolts);
            Assert.Equal(60, cfg.GetTapPositionCapacity(1).Frequency);
            Assert.Equal(75000, cfg.GetTapPositionCapacity(1).W, 6);
            // Switch 1 disabled; switches past the enables count as enabled.
            bool[] enables = { true, false };
            Assert.Equal(130000, cfg.GetTapPositionCapacity(0, enables).W, 6);
            // A disabled switch keeps its place with no power, so index i still maps to switch i.
            Assert.Equal(new double[] { 10000, 0, 40000, 80000, 0, 0, 0, 0 }, cfg.GetTapPositionPowerValues(0, enables).Select(p => Math.Round(p.W)));
            // A tap the unit lacks has no switches and no capacity.
            Assert.Empty(cfg.GetTapPositionPowerValues(2));
            Assert.Equal(0, cfg.GetTapPositionCapacity(-1).W);
        }

        [Fact]
        public void AppliedPowerIsTheSwitchesWhoseBitIsOnDeratedToTheVolts()
        {
            aHardwareConfig cfg = UnitWith(Block());
            // Switches 0 and 2 on, and a bit below the switches that is not one.
            uint io = SwitchBit(0) | SwitchBit(2) | (uint)Enum.GetValues(typeof(SoftIOBitMask)).GetValue(1);
            Assert.Equal(50000, cfg.GetPowerValuesFromIO(0, io, 480, null).W, 6);
            Assert.Equal(12500, cfg.GetPowerValuesFromIO(0, io, 240, null).W, 6);
            Assert.Equal(2500, cfg.GetPowerValuesFromIO(0, io, 240, new[] { true, true, false }).W, 6);
            // The same switch bits on the 240 V tap.
            Assert.Equal(25000, cfg.GetPowerValuesFromIO(1, io, 240, null).W, 6);

            PowerTriangle[] derated = aHardwareConfig.DerateSwitchValues(cfg.GetTapPositionPowerValues(0), 240);
            Assert.Equal(new double[] { 2500, 5000, 10000, 20000, 0, 0, 0, 0 }, derated.Select(p => Math.Round(p.W)));
        }

        [Fact]
        public void BlockLayoutsKeepTheirValuesAndResolution()
        {
            // kVAR in 3-byte counts: more than 6553.5 kVAR, which 2 bytes of tenths cannot hold.
            TapAndNameStorage kvar = TapAndNameStorage.Create_SingleKVARTapAndNameStorage("R", SupportedHWConfigs.Model15_DPS_Single_Tap, 480, 60, new double[] { 7000, 0.5 });
            TapAndNameStorage kvarBack = TapAndNameStorage.FromArbitraryStorage(ArbitraryStorage.FromBytes(kvar.ToBytes()));
            Assert.True(kvarBack.storeKVAR);
            Assert.Equal(new[] { 7000.0, 0.5 }, kvarBack.TheTaps[0].Values.Select(v => v.VAR_Value / 1000));
            Assert.Equal(new[] { 0.0, 0.0 }, kvarBack.TheTaps[0].Values.Select(v => v.W_Value));

            // Tenths of a kW round 12.345 kW; the resolution format keeps whole watts.
            double[] steps = { 12.345, 1 };
            TapAndNameStorage tenths = TapAndNameStorage.FromDefinedDoubleTapKWSwitches("T", 480, 60, steps, 240, 60, steps, ValueStorageFormatEnum.NonRes_W_Fmt);
            TapAndNameStorage watts = TapAndNameStorage.FromDefinedDoubleTapKWSwitches("T", 480, 60, steps, 240, 60, steps, ValueStorageFormatEnum.Res_W_Fmt);
            Assert.Equal(12300, TapAndNameStorage.FromArbitraryStorage(tenths).TheTaps[1].Values[0].W_Value, 6);
            Assert.Equal(12345, TapAndNameStorage.FromArbitraryStorage(watts).TheTaps[1].Values[0].W_Value, 6);
        }

        [Fact]
        public void ABrokenWipedOrForeignBlockGivesNoSwitches()
        {
            byte[] bytes = Block().ToBytes();
            bytes[40] ^= 0x01;
            ArbitraryStorage broken = ArbitraryStorage.FromBytes(bytes);
            Assert.False(TapAndNameStorage.FromArbitraryStorage(broken).MarkerAndChecksumGood);
            aHardwareConfig cfg = UnitWith(broken);
            Assert.Equal(0, cfg.GetTapPositionCapacity(0).W);
            Assert.Equal("Model2_2tap_105_2", cfg.Name);
            // The three-phase test may still take the steps of a block it is told to trust.
            Assert.NotEmpty(cfg.GetSwitchResistances(true, uint.MaxValue, uint.MaxValue, false, false));
            Assert.Empty(cfg.GetSwitchResistances(false, uint.MaxValue, uint.MaxValue, false, false));

            ArbitraryStorage wiped = new ArbitraryStorage();
            wiped.WipeData(0xFF);
            Assert.False(TapAndNameStorage.FromArbitraryStorage(wiped).MarkerAndChecksumGood);
            Assert.Empty(UnitWith(wiped).GetTapPositionPowerValues(0));

            // A good block in another model's layout (single tap) is not this model's.
            TapAndNameStorage single = TapAndNameStorage.Create_SingleKWTapAndNameStorage("S", SupportedHWConfigs.Model15_DPS_Single_Tap, 480, 60, new double[] { 10 });
            Assert.Empty(UnitWith(single).GetTapPositionPowerValues(0));
        }

        [Fact]
        public void ThreePhaseStepsFollowTheMasksAndTaps()
        {
            // 480 V switches 0, 2 and 4 (4 has no watts), 240 V switch 3.
            LoadbankSwitchResistance[] steps = UnitWith(Block()).GetSwitchResistances(IgnoreBadParse: true, BitMaskInclusion480: 0x15, BitMaskInclusion240: 0x08, SwapCA_BC: false, SwapCA_BC_2W: false);
            Assert.Equal(new[] { true, false, true, false, true, false }, steps.Select(s => s.isNoLoadRelaxStep));
            Assert.Equal(new[] { false, false, false, false, true, true }, steps.Select(s => s.is240));
            LoadbankSwitchResistance[] loads = steps.Where(s => !s.isNoLoadRelaxStep).ToArray();
            Assert.Equal(new[] { SwitchBit(0), SwitchBit(2), SwitchBit(3) }, loads.Select(s => (uint)s.WhichSwitch));
            Assert.Equal(new double[] { 10000, 40000, 40000 }, loads.Select(s => Math.Round(s.ptExpected.W)));
            Assert.Equal(new double[] { 480, 480, 240 }, loads.Select(s => s.ptExpected.SystemVolts));
        }

        [Fact]
        public void StepGradesItsPhasesAndWattsAgainstTheAllowedError()
        {
            LoadbankSwitchResistance step = UnitWith(Block()).GetSwitchResistances(true, 0x01, 0, false, false)[1];
            PowerTriangle expected = step.ptExpected;
            step.MeasuredAB = new PowerTriangle(expected.R * 1.04, 0, 480, 60);
            step.MeasuredBC = new PowerTriangle(expected.R * 1.08, 0, 480, 60);
            step.ptMeasuredTotal = PowerTriangle.CreateFromWAndVAR(480, 60, expected.W * 0.97, 0);
            StringBuilder sb = new StringBuilder();
            step.ToResultsString(sb, 0.05, 0.05);
            Assert.True(step.PassedAB);
            Assert.False(step.PassedBC);
            Assert.False(step.PassedCA);    // not measured
            Assert.True(step.Passed_W);
            Assert.Contains("[FAIL]", sb.ToString());
            // The grade follows the errors it is given.
            step.ToResultsString(new StringBuilder(), 0.10, 0.01);
            Assert.True(step.PassedBC);
            Assert.False(step.Passed_W);
        }

        [Fact]
        public void ConfigTakesOnlyAPlainMacAndSurvivesBytes()
        {
            LoadbankConfig lc = new LoadbankConfig { Model = (int)SupportedHWConfigs.Model12_2tap_106_2, RxSerialNumber = "SN-17", UARTStopBits = 1 };
            Assert.True(lc.SetMAC("0123456789ab"));
            Assert.False(lc.SetMAC("01:23:45:67:89:AB"));
            Assert.False(lc.SetMAC("0123456789AG"));
            LoadbankConfig back = LoadbankConfig.FromBytes(lc.ToBytes());
            Assert.Equal(ValidParseEnum.Valid, back.ValidParse);
            Assert.Equal("0123456789AB", back.MAC);
            Assert.Equal(new object[] { 12, "SN-17", (ushort)1 }, new object[] { back.Model, back.RxSerialNumber, back.UARTStopBits });
            Assert.Equal(ValidParseEnum.NONE, LoadbankConfig.FromBytes(lc.ToBytes().Skip(1).ToArray()).ValidParse);
        }

        [Fact]
        public void VersionStringsOfProgramParse()
        {
            Assert.Equal(new Version(3, 0, 2, 13), aHardwareConfig.ToVersion(Program.strEmuLB));
            Assert.Equal(new Version(2, 0, 0), aHardwareConfig.ToVersion("2.0.0x Jul 26 2023 11:53:33"));
            Assert.Null(aHardwareConfig.ToVersion("--"));
            foreach (string[] past in new[] { Program._pastVersionsGateway, Program._pastVersionsRT1024, Program._pastVersionsK64, Program._pastEmulatorVersions, Program.DoNotWorkWithTheseVersions })
            {
                Version[] parsed = past.Select(aHardwareConfig.ToVersion).ToArray();
                Assert.All(parsed, Assert.NotNull);
                // Newest first.
                for (int i = 1; i < parsed.Length; i++)
                {
                    Assert.True(parsed[i - 1] >= parsed[i], past[i]);
                }
            }
            // A unit that reports the packaged version with its build text compares as the same; the one before is older.
            Assert.Equal(Program.VersionCompare.Same, Program.CompareVersionToPackagedVersion(Program._pastVersionsRT1024[0], BoardRevision.lbRevTwo_1024));
            Assert.Equal(Program.VersionCompare.Older, Program.CompareVersionToPackagedVersion(Program._pastVersionsRT1024[1], BoardRevision.lbRevTwo_1024));
            Assert.Equal(Program.VersionCompare.Same, Program.CompareVersionToPackagedVersion(Program._pastVersionsK64[0], BoardRevision.lbModel32));
            Assert.Equal(Program.VersionCompare.Same, Program.CompareVersionToPackagedVersion(Program._pastVersionsGateway[0], BoardRevision.lbRevThree_1024));
            Assert.Contains(Program.vEmulator, Program._pastEmulatorVersions.Select(aHardwareConfig.ToVersion));
        }
    }
}
