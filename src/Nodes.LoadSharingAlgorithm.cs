namespace LoadBankUI {
    public static partial class Nodes {
        /// <summary>
        /// How a group picks which of its loadbanks to use first.
        /// </summary>
        public enum LoadSharingAlgorithm : int {
            /// <summary>
            /// The integer values are fixed explicitly, so reordering the members does not change
            /// their numbers.
            /// </summary>
            Balanced = 0,
            PriorityCapacity = 1,
            PriorityNickname = 2,
        }
    }
}
