/*
 * Tests the live chart's settings, saved to and loaded from their auto-save file, including a
 * truncated file that loads without changing anything. It also tests the chart JSON built from
 * samples, some added by hand within a time window and some taken by the worker thread from a
 * StandIn unit, its group and a running script. XValues pulls one channel's values out of that
 * JSON as text, so the assertions compare formatted strings such as "50.0" and a quoted "NaN".
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LoadBankUI.LiveCharts;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class LiveChartTests
    {
        /// <summary>The XValues the chart JSON holds for one channel.</summary>
        private static string XValues(string json, string channelName)
        {
            // The match starts at the channel's name; since [^}]* cannot cross a closing brace,
            // XValues is found only within that channel's object. Group 1 is the text between the
            // brackets.
            Match m = Regex.Match(json, "\"ChannelName\": \"" + Regex.Escape(channelName) + "\"[^}]*\"XValues\": \\[([^\\]]*)\\]");
            Assert.True(m.Success, json);
            return m.Groups[1].Value.Trim();
        }

        [Fact]
        public void SettingsSurviveTheirFileAndABadFileChangesNothing()
        {
            _SettingsLiveChart saved = new _SettingsLiveChart { SelectedChart = LiveChartType.GroupStack, SelectedGroupName = "North", Last_MinutesIntoThePast = 10, Last_TotalMinutesToShow = 5 };
            saved.SetChannelsForType(LiveChartType.Power, new[] { new ChannelDesc("LB", "MeasuredKW", "0123456789AB", "Unit 1") });
            saved.SetChannelsForType(LiveChartType.GroupStack, new[] { ChannelDesc.G("AppliedKW", "North"), ChannelDesc.G("MeasuredKW", "South") });
            // Only the second GroupStack channel names South, so one channel is renamed.
            Assert.Equal(1, saved.RenameGroupInChannels("South", "West"));
            Assert.True(saved.DoAnRxSave());

            _SettingsLiveChart loaded = new _SettingsLiveChart();
            Assert.True(loaded.DoAnRxLoad());
            Assert.Equal(LiveChartType.GroupStack, loaded.SelectedChart);
            Assert.Equal("North", loaded.SelectedGroupName);
            Assert.Equal(10, loaded.Last_MinutesIntoThePast);
            Assert.Equal(5, loaded.Last_TotalMinutesToShow);
            Assert.Equal("[LB] '0123456789AB'.MeasuredKW", loaded.GetChannelsForType(LiveChartType.Power)[0].ToString());
            Assert.Equal(new[] { "North_AppliedKW", "South_MeasuredKW" }, Array.ConvertAll(loaded.GetChannelsForType(LiveChartType.GroupStack), c => c.ChannelName));
            // The rename changes the channel's UniqueID to West, but its ChannelName stays
            // South_MeasuredKW.
            Assert.Equal("West", loaded.GetChannelsForType(LiveChartType.GroupStack)[1].UniqueID);

            // A file cut short is read (true) but leaves the settings as they were.
            string xml = File.ReadAllText(Nodes.GetAutoSaveLiveChartSettingsFilename());
            // Keeping half the text leaves the XML unclosed.
            File.WriteAllText(Nodes.GetAutoSaveLiveChartSettingsFilename(), xml.Substring(0, xml.Length / 2));
            _SettingsLiveChart untouched = new _SettingsLiveChart { SelectedGroupName = "Kept" };
            Assert.True(untouched.DoAnRxLoad());
            Assert.Equal("Kept", untouched.SelectedGroupName);
            // The partial file brings in no channels either, so Power stays empty.
            Assert.Empty(untouched.GetChannelsForType(LiveChartType.Power));
        }

        [Fact]
        public void ChartJsonHoldsTheSettingsWindowAndWritesMissingValuesAsNaN()
        {
            // Shown: from 2 hours ago for 1 hour, so only the sample of 90 minutes ago falls in it.
            _SettingsLiveChart settings = Program.LiveChartSettings;
            // With 120 minutes into the past and 60 shown, the window runs from 120 to 60 minutes
            // ago. The samples at 150 and 30 minutes fall outside it and the one at 90 falls in.
            settings.Last_MinutesIntoThePast = 120;
            settings.Last_TotalMinutesToShow = 60;
            settings.SetChannelsForType(LiveChartType.Power, new[] {
                new ChannelDesc("LB", "MeasuredKW", "WINDOWED", "kW"),
                new ChannelDesc("LB", "MeasuredPF", "WINDOWED", "pf"),
                new ChannelDesc("LB", "NoSuchColumn", "WINDOWED", "bad"),
                new ChannelDesc("SCRIPT", "AppliedKW", "", "script") });
            LoadbankPayloadData lpd = new LoadbankPayloadData { VoltsAB = 480, VoltsBC = 480, VoltsCA = 480, CurrentA = 60, CurrentB = 60, CurrentC = 60, TotalWatts = 50000, Frequency = 60 };
            PowerTriangle applied = PowerTriangle.CreateFromWAndVAR(480, 60, 50000, 0);
            DateTime now = DateTime.Now;
            foreach (int minutesAgo in new[] { 150, 90, 30 })
            {
                LiveChartHandler.AddLoadbank("WINDOWED", now.AddMinutes(-minutesAgo), lpd, applied, false);
                LiveChartHandler.AddScript("Script", now.AddMinutes(-minutesAgo), null);
            }

            string json = LiveChartHandler.ChartDataToJSON(LiveChartType.Power);
            Assert.Contains("\"ChartType\": \"Power\"", json);
            // TotalWatts of 50000 is shown in kW as 50.0.
            Assert.Equal("50.0", XValues(json, "kW"));
            Assert.Equal("1.0", XValues(json, "pf"));
            // NoSuchColumn has no data, so its value is written as the string "NaN" in quotes.
            Assert.Equal("\"NaN\"", XValues(json, "bad"));
            // No script ran: its point is there, without a value.
            Assert.Equal("\"NaN\"", XValues(json, "script"));
        }

        [Fact]
        public void WorkerSamplesALoadedUnitItsGroupAndTheScriptStepIntoTheChartJson()
        {
            using (new StandIn("--loadbank", "127.0.14.41"))
            using (Form main = new Form())
            {
                LoadbankTCPThreadConnection unit = ScriptTests.Connect("127.0.14.41");
                GroupsTests.SetGroups(("Charted", 0, false, new[] { unit.LastModel.MAC }));
                Assert.True(Nodes.Poller.AddTCPPoller(unit));
                // SystemInControl with Switch5 loads the unit's 50 kW step; the test waits for the
                // payload to report it before showing the window.
                unit.SetIOState((uint)(SoftIOBitMask.SystemInControl | SoftIOBitMask.Switch5));
                Assert.True(StandIn.WaitFor(() => unit.LastPayload.KW == 50));
                // The main window's timer brings the group's totals up to date (while it is open).
                main.Show();
                Nodes.ThingsThatHappenWithoutUI("test");
                // A script is running; its last step asked for 120 kW.
                Program.ptLastScriptStep = PowerTriangle.CreateFakeTriangleFromNaNVolts(120000, 0);
                Program.ScriptRunningState = true;

                _SettingsLiveChart settings = Program.LiveChartSettings;
                // Both are set to 1: the window covers only the last minute, where the worker's
                // samples fall.
                settings.Last_MinutesIntoThePast = settings.Last_TotalMinutesToShow = 1;
                settings.SetChannelsForType(LiveChartType.GroupStack, new[] { new ChannelDesc("LB", "MeasuredKW", unit.LastModel.MAC, "unit"), ChannelDesc.G("MeasuredKW", "Charted"), new ChannelDesc("SCRIPT", "AppliedKW", "", "script") });
                LiveChartHandler.StartThread(null, null);
                // At least two samples for the unit show the worker ran more than once. The thread
                // is stopped before the JSON is built, so the data no longer changes.
                Assert.True(StandIn.WaitFor(() => LiveChartHandler.GetDataForLB(unit.LastModel.MAC).Length >= 2));
                LiveChartHandler.StopThread();
                Program.ScriptRunningState = false;

                string json = LiveChartHandler.ChartDataToJSON(LiveChartType.GroupStack);
                // Each sample must read 50.0 for the unit and its group, and 120.0 for the
                // script's last step of 120000 W.
                Assert.All(XValues(json, "unit").Split(','), v => Assert.Equal("50.0", v.Trim()));
                Assert.All(XValues(json, "Charted_MeasuredKW").Split(','), v => Assert.Equal("50.0", v.Trim()));
                Assert.All(XValues(json, "script").Split(','), v => Assert.Equal("120.0", v.Trim()));
                ScriptTests.Disconnect(unit);
            }
        }
    }
}
