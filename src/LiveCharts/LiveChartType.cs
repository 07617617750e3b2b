namespace LoadBankUI.LiveCharts
{
    /// <summary>
    /// The charts the live-chart window and /livechart.json draw; each keeps its own channel list
    /// in _SettingsLiveChart.ChartChannels.
    /// </summary>
    public enum LiveChartType
    {
        Power,
        GroupStack,
    }
}
