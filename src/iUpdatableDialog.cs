namespace LoadBankUI
{
    /// <summary>
    /// A window that a full device scan (FindDevices.LaunchFullScan) is run for.
    /// </summary>
    public interface iUpdatableDialog
    {
    }
}
