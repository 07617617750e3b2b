using System.Text;
using System.Threading;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class ThreePhaseTests
    {
        /// <summary>
        /// Runs a test over the first 480 V switch, with the waits and allowed errors a caller
        /// gives it, from a thread with a synchronization context as the UI's; true when every
        /// step passed.
        /// </summary>
        private static bool Run(ThreePhaseTest test, StringBuilder text)
        {
            // Long enough for a load step to show in a poll (one a second).
            test.RelaxStepWaitMS = ThreePhaseTest.Default_MinWaitMS;
            test.RegularStepWaitMS = 2 * ThreePhaseTest.Default_MinWaitMS;
            test.Allowed_Resistance_ErrorPerDec = SettingsHandler.ThreePhaseTests.Allowed_Resistance_Error;
            test.Allowed_Watt_ErrorPercentDecimal = SettingsHandler.ThreePhaseTests.Allowed_Watts_Error;
            ManualResetEvent done = new ManualResetEvent(false);
            test.ProgressNotification += (s, e) => text.Append(e.Message);
            test.TestTaskComplete += (s, e) => done.Set();
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Assert.True(test.PerformTest(new ThreePhaseTestArgument(0x01, 0, false, false, false, 0), CancellationToken.None));
            Assert.True(done.WaitOne(30000));
            return test.AllPassed();
        }

        [Fact]
        public void ColdAndHotTestsPassOnABalancedBank()
        {
            using (new StandIn("--loadbank", "127.0.14.31", "--ohmmeter", "127.0.14.32"))
            {
                LoadbankTCPThreadConnection bank = ScriptTests.Connect("127.0.14.31");
                LoadbankTCPThreadConnection meter = ScriptTests.Connect("127.0.14.32");
                Assert.True(meter.LastModel.isOhmsMeter);

                StringBuilder cold = new StringBuilder();
                Assert.True(Run(new ColdTest(bank, meter), cold), cold.ToString());
                Assert.Contains("[A-B] => [46.08 Ohm]", cold.ToString());
                StringBuilder hot = new StringBuilder();
                Assert.True(Run(new HotTest(bank), hot), hot.ToString());
                // The meter is left at no position.
                Assert.False(meter.LastPayload.IO.IsSet(SoftIOBitMask.Switch1));
                ScriptTests.Disconnect(bank, meter);
            }
        }

        [Fact]
        public void ColdAndHotTestsFailWithAPhaseOff()
        {
            using (new StandIn("--loadbank", "127.0.14.33", "--ohmmeter", "127.0.14.34", "--phase-off", "C"))
            {
                LoadbankTCPThreadConnection bank = ScriptTests.Connect("127.0.14.33");
                LoadbankTCPThreadConnection meter = ScriptTests.Connect("127.0.14.34");

                StringBuilder cold = new StringBuilder();
                Assert.False(Run(new ColdTest(bank, meter), cold), cold.ToString());
                // Only the path through C is open.
                Assert.Contains("[A-B] => [46.08 Ohm]  ~= [46.08 Ohm] => [PASS]", cold.ToString());
                Assert.Contains("[B-C] => [0 Ohm]  ~= [46.08 Ohm] => [FAIL]", cold.ToString());
                StringBuilder hot = new StringBuilder();
                Assert.False(Run(new HotTest(bank), hot), hot.ToString());
                // Across A-B alone the bank draws half its power.
                Assert.Contains("[Total] => [2.5 kW]  ~= [5 kW] => [FAIL]", hot.ToString());
                ScriptTests.Disconnect(bank, meter);
            }
        }
    }
}
