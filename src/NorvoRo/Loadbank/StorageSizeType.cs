namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// A recorder's log storage, in bytes.
    /// </summary>
    public class StorageSizeType
    {
        public ulong SpaceFree = 0;
        public ulong TotalSpace = 0;

        /// <summary>
        /// The free share of the storage in percent (0 while the total is unknown).
        /// </summary>
        public double Available
        {
            get { return TotalSpace == 0 ? 0.0 : 100.0 * SpaceFree / TotalSpace; }
        }
    }
}
