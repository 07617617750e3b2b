using System;
using System.Linq;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Groups
        {
            #region HandlingTheDataTableByOrderingLoadbanksSlowly

            // This is a record in a LoadbankTable as part of the GetActiveLoadbanksStepTable() function
            public class StepTableResultBits
            {
                /// <summary>
                /// Each count starts at zero and is only raised per unit, so an empty collection
                /// reports zeros, not NaN.
                /// </summary>
                public int CountConnected = 0;          // # of units connected and not in MasterLine Mode
                public int CountRemoteMode = 0;         // # of units in remote mode
                public int CountFansOn = 0;             // # of units with no override fans where fans are currently in override on
                public int CountNoAlarms = 0;           // # of units with no alarms
                public int Count_UnitsWithKW = 0;       // # of units with a possiblity of making a KW value
                public int Count_UnitsWithKVAR = 0;     // # of units with a possiblity of making a KVAR value
                /// <summary>
                /// NaN rather than zero until a total is summed, so a group with no eligible units
                /// can be told apart from one whose units add up to zero.
                /// </summary>
                public double GroupCapacityKW = Double.NaN;        // KW total from all eligible loadbanks
                public double GroupCapacityKVAR = Double.NaN;      // KVAR total from all eligbile loadbanks
            } // Result bits from GetActiveLoadbanksStepTable() call;

            /// <summary>
            /// These are the bits that GroupsToRunCap is going to use to know which of the otherwise
            /// qualified units it is OK to use to make KW or KVAR
            /// </summary>
            public class GroupCollectionOptions
            {
                /// <summary>
                /// Zero by default, so a default-built options object asks for no KW and no KVAR.
                /// </summary>
                public double TotalKWToMake = 0;                    // This is what the GroupsToRunCap function is trying to make for KW using the collection
                public double TotalKVARToMake = 0;                  // This is what the GroupsToRunCap function is trying to make for KVAR using the collection
                /// <summary>
                /// Balanced is also the default that the ordering comparer uses when it is given no
                /// algorithm.
                /// </summary>
                public LoadSharingAlgorithm lsa = LoadSharingAlgorithm.Balanced;    // Load sharing algorithm that drives ehich servant to pick first, even when other routines have to clip the applied KW and KVAR for individual units

                /// <summary>
                /// Defaults to false, so a consumer must opt in before failed units may be skipped.
                /// </summary>
                public bool OkToSkipUnitsThatLack_RM_FANS_NoAlarms = false; // True if the consumer routine knows that it's OK to skip over an failed conditions and keep looking for a decent unit.
                                                                           // Can't be true for Start and Stop, which are happening NOW, but could be true for the initial GroupsToRunCap, which is just trying to make what it can.

                public GroupCollectionOptions()
                {
                }

                /// <summary>
                /// A DTO for the StrategyKWKVAR() function.
                /// </summary>
                /// <param name="_lsa">Load sharing algorithm</param>
                /// <param name="_TotalKW">KW to make</param>
                /// <param name="_TotalKVAR">KVAR to make</param>
                public GroupCollectionOptions(LoadSharingAlgorithm _lsa, double _TotalKW, double _TotalKVAR)
                {
                    // The constructor sets only these three fields; the skip flag keeps its false
                    // default.
                    lsa = _lsa;
                    TotalKWToMake = _TotalKW;
                    TotalKVARToMake = _TotalKVAR;
                }
            }

            #endregion
        }
    }
}
