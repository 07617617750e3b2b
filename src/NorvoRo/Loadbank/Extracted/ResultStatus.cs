namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Result of a command sent to a unit. The callers spell success four ways (CxCommands.cs
    /// returns SUCCESS where CxHandler.cs tests SUCCESSFUL, the config dialog tests OK, the
    /// three-phase tests RELEASE_STALE_CONNECTION__SUCCESS): all are the one value.
    /// </summary>
    public enum ResultStatus
    {
        SUCCESS = 0,
        SUCCESSFUL = SUCCESS,
        OK = SUCCESS,
        RELEASE_STALE_CONNECTION__SUCCESS = SUCCESS,

        ERROR_EXCEPTION,
        ERROR_INSUFFICIENT_BLOCKSIZE,
        ERROR_INVALID_RETURN,
        InvalidOperation,
        ClientDoesNotExist,
        UnitDeleted,
        Unknown_Error,
    }

    /// <summary>
    /// Sampling state of a Cx monitor, sent and read back as a 16-bit value. A monitor that
    /// samples reports Run, which Nodes.CxsAndPollerTable.cs tests as InvalidCompare.
    /// </summary>
    public enum MonitorSampleState : short
    {
        Invalid = -1,
        Stopped = 0,
        Run = 1,
        InvalidCompare = Run,
        SampleInMemory = 2,
        InProgress_PollingForFinish = 3,
    }

    /// <summary>
    /// What a Cx snapshot is taken for, sent as a 4-byte value.
    /// </summary>
    public enum SnapshotMode : uint
    {
        FieldNote = 0,
    }
}
