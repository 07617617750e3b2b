using static LoadBankUI.Nodes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace LoadBankUI
{
	/// <summary> Contains variables and constructs to handle program settings </summary>
	public static class SettingsHandler
	{
        /// <summary> A collection of the default state of this config, captured when SettingsHandler is initialized </summary>
        static DataTable[] dtDefaults = new DataTable[0];
        /// <summary> This is true after the first time RunOnLoad() is executed, which allows the table information to be captured here </summary>
        private static bool _HasDoneARun = false;
        /// <summary> The types of config classes that will be handled automatically (i.e. no need to populate SettingsHandler.GetSaveData() or SettingsHandler.SetDataFromSave() ) </summary>
        static Type[] Auto_storageClassTypes = new Type[0];
        /// <summary> The constructor for SettingsHandler derives all the information from itself - the types of config classes, then dtDefaults. </summary>
        static SettingsHandler()
        {
            // Find the types of classes that are automatically handled
            Auto_storageClassTypes = GetNestedSettingsClasses();
            // Update the table data
            dtDefaults = GetSaveData();
        }
        /// <summary> Get the nested classes of class SettingsHandler that match the storage class criteria (i.e. abstract & sealed, so static classes) </summary>
        private static Type[] GetNestedSettingsClasses()
        {
            // Get the class type information of SettingsHandler, the main data container
            Type T = typeof(SettingsHandler);
            // Temp list that can be modified, to determine the type objects that are made of classes we are interested in
            List<Type> T_List = new List<Type>();
            // Get all the public nested types from inside this class
            //  BindingFlags.DeclaredOnly - Doesn't include the betaclasses contributed by one deep level
            Type[] T_Nested = T.GetNestedTypes(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public);
            // For every found inside type
            foreach (Type t in T_Nested)
            {
                // If it is a class and abstract and sealed, then add them to our storage class type list
                if (t.IsClass && t.IsAbstract && t.IsSealed) { T_List.Add(t); }
            }
            // Only classes that are both abstract and sealed (the shape of a C# static class) are
            // kept, so any nested class added to SettingsHandler that is declared static is saved,
            // restored and reset without further registration.
            return T_List.ToArray();
        }
        /// <summary> Act like Form_Load was run </summary>
        public static void RunOnLoadForForce()
        {
            // Only flips the flag once; nothing else in this class runs for it, so calling it
            // again has no further effect.
            if (!_HasDoneARun)
            {
                _HasDoneARun = true;
            }
        }
        #region SettingsHandler Class Specific Table Manipulation Methods
        /// <summary> Checks that the table has the Name and Value columns, and that the Value column holds type T </summary>
        /// <param name="dt"> The table to check </param>
        private static bool DataTableIsMatchingSettingsTable<T>(DataTable dt)
        {
            // A null table or one with the wrong Value column type gives false instead of
            // throwing, so callers can use it as a guard.
            return dt != null && dt.Columns.Contains("Name") && dt.Columns.Contains("Value") && dt.Columns["Value"].DataType == typeof(T);
        }
        /// <summary> Adds a Name/Value row to a settings table </summary>
        /// <param name="dt"> The table to insert into </param>
        /// <param name="strName"> The name of the setting </param>
        /// <param name="Value"> The value of the setting </param>
        private static void AddRowToTable<T>(DataTable dt, string strName, T Value)
        {
            // A null table is skipped silently and the row is dropped.
            if (dt != null)
            {
                DataRow dr = dt.NewRow();
                // The table must already have Name and Value columns, otherwise the indexer
                // throws.
                dr["Name"] = strName;
                // The value must be assignable to the Value column type, otherwise the DataRow
                // rejects it.
                dr["Value"] = Value;
                dt.Rows.Add(dr);
            }
        }
        /// <summary> Creates an empty settings table with the Section, Name and Value columns </summary>
        /// <param name="strTableName"> The name of the table </param>
        /// <param name="strDefaultSection"> The default value of the Section column </param>
        /// <param name="DefaultValue"> The default value of the Value column </param>
        private static DataTable CreateSettingTable<T>(string strTableName, string strDefaultSection, T DefaultValue)
        {
            DataTable dt = new DataTable(strTableName);
            // Rows added without a Section get this default.
            dt.Columns.Add("Section", typeof(string)).DefaultValue = strDefaultSection;
            dt.Columns.Add("Name", typeof(string));
            // With DBNull as the default, a row whose Value is never set reads back as DBNull
            // rather than null.
            dt.Columns.Add("Value", typeof(T)).DefaultValue = DefaultValue;
            return dt;
        }
        #endregion
        #region Generic Class to DataTable Conversion classes
        /// <summary> An extra class that manages conversion of classes to tables and tables to classes </summary>
        static class MemberManagement
        {
            /// <summary> A bit of reflection, used to determine data access privleges on the class definition </summary>
            static BindingFlags bf = BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public;
            #region Practical Class Management - Determine serializable fields
            /// <summary> Returns whether the type can be ouput in a table. </summary>
            /// <param name="t"> The type to check </param>
            public static bool TypeIsSerializable(Type t)
            {
                // Starts false so a null type counts as not serializable.
                bool T = false;
                if(t!= null)
                {
                    Type imp = typeof(IXmlSerializable);
                    Type[] itfs = t.GetInterfaces();
                    // Either the [Serializable] flag or an IXmlSerializable implementation is
                    // enough; primitives, strings, Rectangle and TimeSpan pass the first check.
                    T = (t.IsSerializable || itfs.Contains(imp));
                }
                return T;
            }
            /// <summary> Converts a bunch of entries to a table </summary>
            /// <param name="T"> The class that presents the data in t </param>
            /// <param name="dt"> The table to insert into</param>
            /// <returns> The number of rows inserted </returns>
            public static int StaticClassToDataTable(Type T, DataTable dt)
            {
                // Stays 0 when the table or type is null, so 0 means either nothing to add or
                // nothing could be added.
                int D = 0;
                if(dt != null && T != null)
                {
                    // Get the types of definition fields (note: there is a const filter event here!)
                    FieldInfo[] fi = T.GetFields(bf);
                    // For all the fields of this data managing class
                    foreach (FieldInfo f in fi)
                    {
                        // Check if this contributor can be parsed to the table (determine support interfaces)
                        Type FieldType = f.FieldType;
                        // Only public static fields declared on this class are read; properties
                        // such as User_AssignedID or LastNetworkIP are never stored, only the
                        // fields behind them.
                        string Name = f.Name;
                        // Const fields also match these flags and are read here too; GetValue with
                        // null works because every field is static.
                        object Value = f.GetValue(null);
                        if (TypeIsSerializable(FieldType))
                        {
                            // Add it to the table
                            DataRow dr = dt.NewRow();
                            // The Section column holds the short class name, so two classes with
                            // the same Name (Connection.SortColumn and Individual.SortColumn) stay
                            // apart only by Section.
                            dr["Section"] = T.Name;
                            dr["Name"] = Name;
                            // The boxed field value goes in an object column, so each row keeps
                            // its original type inside the in-memory table.
                            dr["Value"] = Value;
                            dt.Rows.Add(dr);
                            // Update the field counter
                            D++;
                        }
                        else { Console.WriteLine(@"StaticClassToDataTable({0}) Cannot add {1} because {2} is not Serializable.", T, Name, FieldType); }
                    }
                }
                // Fields whose type fails TypeIsSerializable are logged and left out of the count.
                return D;
            }
            /// <summary> Does the opposite of StaticClassToDataTable </summary>
            /// <param name="T"> The class to populate </param>
            /// <param name="dt"> The table to read </param>
            /// <returns> The number of fields assigned </returns>
            public static int DataTableToStaticClass(Type T, DataTable dt)
            {
                // Counts only fields that were actually assigned; fields with no matching row keep
                // their current value.
                int D = 0;
                if(dt != null && T != null) {
                    // Get the types of definition fields (note: there is a const filter event here!)
                    FieldInfo[] fi = T.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public);

                    // For all the fields of this data managing class
                    foreach (FieldInfo f in fi)
                    {
                        // Check if this contributor can be parsed to the table (determine support interfaces)
                        // Get field type
                        Type FieldType = f.FieldType;
                        // Get field name
                        string Name = f.Name;
                        // Get value
                        object Value = f.GetValue(null);
                        // If the value isn't null, then what is the type:
                        Type ValueType = null;
                        // The value read here is not used in the assignment below.
                        if(Value != null) { ValueType = Value.GetType(); }
                        // Attempt to query the table with this type and name
                        DataRow[] drs = dt.Select("Section='" + T.Name +"' AND Name='"+ Name + "'");
                        // If there is an answer then that's the value we're trying to assign
                        if(drs.Length == 1)
                        {
                            // A setting missing from the table, or present more than once, is
                            // skipped and keeps its in-memory value.
                            object val = drs[0]["Value"];
                            try
                            {
                                // SetValue throws when the stored type does not match the field
                                // (for example Int64 into UInt32) or the field is const; that
                                // field is then left unchanged.
                                f.SetValue(null, val); D++;
                            }
                            catch (Exception) { }
                        }
                    }
                }
                return D;
            }
            #endregion
        }
        /// <summary> Pulls all the SettingsHandling classes, reads their members, and presents the data in a table </summary>
        public static DataTable[] GetSaveData()
		{
			/* Principles:
			 * This config Constructor should never read or write a config file,
			 * when SettingsHandler is initialized, it looks at all the other things that
			 * truly house and build configuations, and it extracts the data from them
			 * into DataTables that can be serialized. Once this done, and pecific start in the program lifecycle
			 * intialize the appropriate configuration tool members. Furthermore,
			 * when THIS program stops, the SettingsHandler gets values from those sources and saves them.
			*/
			// We're saving 1 thing, the SettingsHandler itself, which turns around and managed everything else.
            DataTable main_table = CreateSettingTable<object>("SettingsHandler", "",  DBNull.Value);

            // Go find all classes that match the pattern (i.e. static sealed class in SettingsHandler)
            // For each of the classes found:
            // 1) Get a list of its fields marked as public, anything else is ignored.
            // 2) Create a field row in the table
            // 3) Create the name row in the table
            // 4) Create the value row in the table
            foreach (Type T in Auto_storageClassTypes)
            {
                // Every automatic class writes into the same table, one row per field, so sections
                // are told apart only by the Section column.
                MemberManagement.StaticClassToDataTable(T, main_table);
            }

            // Always a one-element array; SetDataFromSave takes just the single table.
            return new DataTable[] { main_table };
        }
        /// <summary> Does the opposite of GetSaveData() </summary>
        /// <param name="dtSettingsHandler"> A table (object) derived from GetSaveData(). Is NOT getting check for compatability. </param>
        /// <param name="Clobber"> Not used </param>
        public static void SetDataFromSave(DataTable dtSettingsHandler, bool Clobber)
        {
            // A null table is passed through, and DataTableToStaticClass then assigns nothing.
            foreach (Type T in Auto_storageClassTypes)
            {
                // Clobber is ignored: every field with exactly one matching row is overwritten.
                MemberManagement.DataTableToStaticClass(T, dtSettingsHandler);
            }
        }

        /// <summary> Returns a clone of the values at startup </summary>
        public static DataTable[] GetDefaultData()
        {
            // dtDefaults was captured in the static constructor, so these are the field
            // initializer values before any load.
            DataTable[] r = new DataTable[dtDefaults.Length];
            for (int i = 0; i < r.Length; i++)
            {
                // Copies are returned so a caller that edits the result cannot change the stored
                // defaults used for later resets.
                r[i] = dtDefaults[i].Copy();
            }
            return r;
        }
        #endregion



        #region Automatic Configuration Nested Classes
        /// <summary> System Log</summary>
        public static class SysLog
        {
            /// <summary> Allows SysLog Server to fire events </summary>
            public static bool FireSysLogEvent = true;
        }
        /// <summary> Modbus TCP Server </summary>
        public static class ModbusServer
        {
            /// <summary> Get and set a padded or truncated copy of the SettingsHandler.ModbusServer.strUserAssignedID string </summary>
            public static string User_AssignedID
            {
                // 16 characters wide (adding characters if necessary)
                get { return strUserAssignedID.PadRight(16, ' ').Substring(0, 16); }
                // Padding, then cutting, always gives exactly 16 characters, for example "AB"
                // becomes "AB" followed by 14 spaces; a null value throws.
                set { strUserAssignedID = value.PadRight(16, ' ').Substring(0, 16); }
            }
            /// <summary> Get and set the load sharing algorith in use for the Group Loadbank, all loadbanks in this collection will use the same rule. </summary>
            public static LoadSharingAlgorithm LoadSharingAlgorithm
            {
                // Falls back to Balanced when the stored integer is not a defined enum value, so a
                // damaged saved value cannot give an undefined algorithm.
                get
                {
                    // Balanced is the fallback, not necessarily the value 0 that
                    // iLoadSharingAlgorithm starts with.
                    LoadSharingAlgorithm r = LoadSharingAlgorithm.Balanced;
                    int val = iLoadSharingAlgorithm;
                    Type t = typeof(LoadSharingAlgorithm);

                    if (Enum.IsDefined(t, val))
                    {
                        r = (LoadSharingAlgorithm)Enum.ToObject(t, val);
                    }
                    return r;
                }
                // The enum is stored through iLoadSharingAlgorithm because this property itself is
                // not saved to the table.
                set { iLoadSharingAlgorithm = (int)value; }
            }
            public static bool TCPServerOnStartup = true;
            public static UInt16 ServerPort = LoadBankUI.ModbusServer.ModbusTCPServer.Default_Port;
            public static bool RequireUnitsToHaveTheTapPosition = true;
            /// <summary>
            /// Only this backing string is saved; the 16-character form exists only through
            /// User_AssignedID.
            /// </summary>
            public static string strUserAssignedID = "";
            public static float User_RatedVoltage = 4160F;
            public static float User_Frequency = 60F;
            /// <summary>
            /// Infinity means no limit unless the user sets one.
            /// </summary>
            public static float User_MaxAllowedKW = float.PositiveInfinity;
            public static float User_MaxAllowedKVAR = float.PositiveInfinity;
            /// <summary>
            /// Backs LoadSharingAlgorithm above and is saved separately from
            /// Group.iLoadSharingAlgorithm.
            /// </summary>
            public static int iLoadSharingAlgorithm = 0;
        }
        /// <summary> HTTP REST Server </summary>
        public static class HttpServer
        {
            public static bool HTTPServerOnStartup = true;
            public static UInt16 ServerPort = Http.TheHTTPServer.Default_Port;
            public static bool UserHTMLIsDefault = false;
            public static bool SendTraceOn404 = false;
            public static string RESTUsername = "user";
            /// <summary>
            /// Saved as a plain string row along with every other public field of this class.
            /// </summary>
            public static string RESTPassword = "password";
        }
        /// <summary> Things about how the Application works with Nodes (Loadbanks) </summary>
        public static class Nodes
        {
            /// <summary> Gets and sets a number of milliseconds as a TimeSpan </summary>
            public static TimeSpan tsTrendingLogInterval
            {
                // The stored value is in milliseconds; 30000 becomes 30 seconds.
                get { return TimeSpan.FromMilliseconds(TrendingLogInterval); }
                // Fractions below one millisecond are cut off; 1.5 s stores 1500, and negative or
                // very large spans overflow the UInt32 cast.
                set { TrendingLogInterval = (UInt32)(value.TotalSeconds * 1000.00); }
            }
            public static bool AutoSaveConfigurationOnChange = true;
            public static bool AutoLoadConfigurationOnStartup = true;
            public static bool EnableTrendingLogs = false;
            /// <summary> Manage logs on disk for dates that included errors. </summary>
            public static bool EnableErrorReportIndividualTrendingLogs = false;
            /// <summary> Manage logs on disk for dates that included errors. </summary>
            public static bool EnableErrorReportTotalTrendingLogs = true;
            /// <summary> How often should data be sampled </summary>
            public static UInt32 TrendingLogInterval = 30000;
        }
        /// <summary> This object contains data about how to use the Scripts as applied in the LoadbankUI (presentation layer) </summary>
        public static class Scripts
        {
            /// <summary> Max Allowed nonstop operation duration, one second short of a day </summary>
            public static UInt32 MaxDurationAllowedSeconds = ((60 * 60 * 24) - 1);
            /// <summary> The default duration could be exercised when the total duration is set to 0 </summary>
            public static UInt32 DefaultDurationSeconds = 10;
            /// <summary>
            /// 0 - take no action
            /// 1 - autoname the field notes
            /// 2 - skip step name table setting and update the step name data on the loadbank (also updates, actions & scripts tables)
            /// </summary>
            public static UInt32 CopyStepNameChoice = (UInt32)2;
            /// <summary> (true) Fires events to LoadBankScripting to capture a FieldNotes.csv as the script runs </summary>
            public static bool Cx_IsDoingFieldNotes = true;
            /// <summary> (true) Fires events to LoadBankScripting to capture a .wavraw, possibly a small  one in MiliSeconds, and possibly a longer one </summary>
            public static bool Cx_IsDoingWaveformCapture = true;
            /// <summary> (true) Fires events to LoadBankScripting to capture a .steadyraw </summary>
            public static bool Cx_IsDoingSteadyStateSnapshot = true;
            /// <summary> If there's any doubt about what is being destroyed that requires a bit more confirmation. A more generous application should set this to true. </summary>
            public static bool UseNagPromptsBeforeDestructiveActions = false;
        }
        /// <summary> Settings for the trend charts and their window </summary>
        public static class LiveCharts
        {
            /// <summary>
            /// Saved like the others, so a value loaded from the settings table replaces this
            /// default.
            /// </summary>
            public static bool LiveChartsIsAvailable = false;
            /// <summary> Removing a device from the system, ALSO removes it from the trend charting </summary>
            public static bool RemovingLoadbankAlsoRemovesCachedData = false;
            /// <summary> Removing a device from the Group also removes it from the trend charting </summary>
            public static bool RemovingGroupAlsoRemovesCachedData = false;
            /// <summary> Where the chart window was last open </summary>
            public static Rectangle LastWindowBounds
            {
                get
                {
                    // Empty means no position was saved, or a saved one had zero width or height.
                    Rectangle r = Rectangle.Empty;
                    Rectangle tmp = new Rectangle(LastWindowX, LastWindowY, LastWindowW, LastWindowH);
                    // A zero width or height is treated as no saved position even when X or Y are
                    // set.
                    if(!tmp.IsEmpty && tmp.Width != 0 && tmp.Height != 0) { r = tmp; }
                    return r;
                }
                set
                {
                    Rectangle n = value;
                    // All four fields are zeroed so the getter gives back Empty.
                    if(n.IsEmpty) { LastWindowX = 0; LastWindowY = 0; LastWindowW = 0; LastWindowH = 0; }
                    else
                    {
                        LastWindowX = n.X;
                        LastWindowY = n.Y;
                        LastWindowW = n.Width;
                        LastWindowH = n.Height;
                    }
                }
            }

            public static int LastWindowX = 0;
            public static int LastWindowY = 0;
            public static int LastWindowW = 0;
            public static int LastWindowH = 0;
            public static bool LastWindowWasMaximized = false;
            /// <summary> Immediately launch a native WinForms window to display the saved .PNG file </summary>
            public static bool PNG_LaunchAfterSave = true;
            /// <summary> Put the legend in the chart </summary>
            public static bool PNG_GetsLegend = true;
            /// <summary> Put data labels in the chart </summary>
            public static bool PNG_GetsDataLabels = false;
            /// <summary> Remove default Y Axis behavior that sets the Y axis minimum to 0 </summary>
            public static bool PNG_AdjustMinScale = true;
            /// <summary> Chart, Lab, Charge, or Current </summary>
            public static string PNG_SizeChoice = "CHART";

        }
        /// <summary> Three Phase Tests - Enabling automatic tests that run after the loadbank is installed and heat style test runs during regular operation </summary>
        public static class ThreePhaseTests
        {
            /// <summary> Allowed amount of error in ohms between test lead resistance </summary>
            public static double Allowed_Resistance_Error = 0.1;
            /// <summary> Allowed amount of error between the highest phase and lowest phase watts reported by a PDM </summary>
            public static double Allowed_Watts_Error = 0.1;
            /// <summary> After performing the adjustment, the next (this section refers to a single adjustment to 1 phase, the step can have multiple adjustments)
            /// step taken is to get the hot load measurement. After both are done, and this is true, the next step goes to off, otherwise it goes to the next position, under these circumstances:
            /// Single Adjustment Positions (no change) - The next steps are:
            /// 1) Wait a specified time (ms), then read and care about the data stored in each loadbank (and/or PDM)
            /// 2) Do the next position step </summary>
            /// <remarks> *DO NOT * include this check at all if the loadbank does not support tap positions </remarks>
            public static bool SinglePositionReadsGoToOffAfter = false;
            /// <summary> This is the max valid resistance that the connections (and loads) should ever measure when checking phase resistance.
            /// If a higher valu is recorded, then the the cold test has failed (a fail is if the highest phase is higher than 80% of the lowest). </summary>
            public static double ColdTest_Max_ValidOhmsMeterReading = 310D;
            /// <summary> If true, and applicable to the type of ThreePhaseTest () being conducted, performs a 3 position test with a 1 position re-test before the final 3 position hot load test </summary>
            public static bool PerformOffsetBeforeHotTest = true;
            #region Cold Test
            /// <summary> The amount of time to wait (in MS) after enacting a Loadstep before performing the cold test after receiving an OK from all loadbanks (loadsteps must be assumed to be more than software controlled, so use indicators?)  </summary>
            /// <remarks> Used in handler_ExplicitModeDone_ColdTestNextStepOn </remarks>
            public static UInt32 ColdTestLoadStepWaitMS = 5000;
            /// <summary> The amound of time to wait (in MS) after removing a loadstep and performing the cold test (whether it passes or not)
            /// The idea is to wait this amount of time to avoid power surges being applied to loads that are disconnected, especially heaters.
            /// If there is a problem with resistor connections, this should be obvious before loads are shut down. If false, proceed with closing the loadsteps.</summary>
            /// <remarks> Used in ColdTestNextStepOff_Or_Execute_ExpicitAutoSetting(), which has doenst required to check if it has reached the last test, it just checks if the explicit is done. </remarks>
            public static UInt32 ColdTestRelaxStepWaitMS = 5000;
            /// <summary> Halt the cold test during the first failure, and of course during the second failure (and any other circumstaces in the ThreePhaseTests claccification that go into the Cold Test family) </summary>
            public static bool ColdTestHaltOnFailure = false;
            /// <summary> After x failures initiate a full reset and attempt a test </summary>
            public static UInt32 ColdTestMaxRetries = 3;
            #endregion
            #region Hot Test
            /// <summary> Halt the operation on failing the first and/or second hot load test with presumably a warning of some sort </summary>
            public static bool HaltOnBaselineBusLoad = true;
            /// <summary> Throw a step onto the bus that is not enacted in the test  just to determine that the step is enacted properly.
            /// It's a good way to make sure it's enacted and handled properly by the scripting, but may be time inefficient </summary>
            public static bool JiggleLoadstep = true;
            /// <summary> If the device requires the DB25 adapter and cannot use the standard pinout (i.e. the RT1000 family), then the amount of ohms to use as an offset. Zero or nonzero. Should be negative! </summary>
            public static double OhmsForTestLeads = 0;
            /// <summary> The amount of time to wait (in MS) after enacting a Loadstep before performing the cold test </summary>
            /// <remarks> Used in handler_ExplicitModeDone_ColdTestNextStepOn </remarks>
            public static UInt32 HotTestLoadStepWaitMS = 5000;
            /// <summary> The amound of time to wait (in MS) after removing a loadstep and performing the cold test (whether it passes or not)
            /// The idea is to wait this amount of time to avoid power surges being applied to loads that are disconnected, especially heaters.
            /// If there is a problem with resistor connections, this should be obvious before loads are shut down. If false, proceed with closing the loadsteps.</summary>
            /// <remarks>Used in HotTestNextStepOff_Or_Execute_ExpicitAutoSetting(), which has doenst required to check if it has reached the last test, it just checks if the explicit is done.This usage does not care to fire a complete message. </remarks>
            public static UInt32 HotTestRelaxStepWaitMS = 5000;
            /// <summary> Halt the hot load test during the first failure, and of course during the second failure. Syslog output should indicate first or second failure. </summary>
            public static bool HotTestHaltOnFailure = false;
            /// <summary> After x failures initiate a full reset and attempt a test, treat the second 3 count series as an independant event </summary>
            public static UInt32 HotTestMaxRetries = 3;
            #endregion
        }

        /// <summary> Connections - things about how devices get connected to the app, to the loadbank, or whatever </summary>
        public static class Connection
        {
            /// <summary> Get, set, and cache the last IPAddress object </summary>
            public static IPAddress LastNetworkIP
            {
                // The 64-bit value is read as an address in network byte order; UInt32.MaxValue
                // gives 255.255.255.255.
                get { return new IPAddress(iLastNetworkIP); }
                // Reads the four bytes in machine byte order, which is what the getter expects; an
                // IPv6 address only keeps its first four bytes, and a null value throws.
                set { iLastNetworkIP = BitConverter.ToUInt32(value.GetAddressBytes(), 0); }
            }
            /// <summary> Get, set, and cache the last IPAddress object </summary>
            public static IPAddress LastManualAddIP
            {
                get { return new IPAddress(iLastManualAddIP); }
                set { iLastManualAddIP = BitConverter.ToUInt32(value.GetAddressBytes(), 0); }
            }
            /// <summary> Get, set, and cache the last IPAddress object </summary>
            public static IPAddress LastColdTestSwitcherIP
            {
                get { return new IPAddress(iLastColdTestSwitcherIP); }
                set { iLastColdTestSwitcherIP = BitConverter.ToUInt32(value.GetAddressBytes(), 0); }
            }
            /// <summary> Allow temperature devices to show up in the list of instruments when doing a scan </summary>
            public static bool AllowTemperatureDevices = false;
            /// <summary> When a process starts it will ask (Windows FormHandle) to kick off a reconnect attempt.
            /// This configuration determines if the task is automatically launched after the the initial search is done.
            /// NOTE: This DOES NOT schedule the periodic reconnection attempts  </summary>
            public static bool ReconnectToLoadbanksOnStartup = false;
            /// <summary> When the program starts (for now this the dtLastConnected) the loadbanking discovery process uses software extra software commands to determine the MAC address and version number - Card 1 and Card 2, and eventually the TCP Server and HTML Zip </summary>
            public static bool AlsoCheckVersionsOnAutoConnect = true;
            /// <summary> The process for updating the version seems to need an extra delay, so this unconditionally delays the communication in WaitForMasterContact to do so when new software is uploaded </summary>
            public static bool AutoUpdateVersionsUseExtraDelayForRT1024 = true;
            /// <summary> If true, scan for Sigma Gateways and represent them as unit type 254 (in output tables) and the SubType device in the C++ code </summary>
            public static bool AlsoScanForSigmaGateways = false;
            /// <summary> Show the UI Components that allow user to screw around with the table setup </summary>
            public static bool ShowManualAddButton = true;
            /// <summary>
            /// Field without a comment, saved under the Connection section.
            /// </summary>
            public static bool ShowRemoveEntryButton = true;
            /// <summary> Once the MK64 Version has been queried one time, the information is stored here. The pattern is Letter Number Letter : Mon Day Year --> A1A : SEP 8 2022 also A1C : SEP 15 2022 and A1C : JUN 22 2016 </summary>
            public static string Last_MK64_Firmware = "";
            /// <summary> Once the RT1x24 Version has been queried one time, the information is stored here . The pattern is Letter Number Letter : Mon Day Year --> A1A : SEP 8 2022 also A1C : SEP 15 2022 and A1C : JUN 22 2016  Interesting note: Major release : "JUN 2 2015" / A1C, Minor release(s) : "JUN 22 2016", "DEC 15 2016"</summary>
            public static string Last_RT1024_Firmware = "";
            /// <summary> Once the RT1x24G Version has been queried one time, the information is stored here. The RT1x24G firmware atttribute is "TechSupport_4G". </summary>
            public static string Last_RT1024G_Firmware = "";
            /// <summary> The last network address detected was the value for this variable (as a 32 bit unsigned integer) </summary>
            public static long iLastNetworkIP = (long)UInt32.MaxValue;
            /// <summary>
            /// Stored as long so the getter can take it directly; the default means no address
            /// recorded yet.
            /// </summary>
            public static long iLastManualAddIP = (long)UInt32.MaxValue;
            /// <summary>
            /// Same byte order rule as iLastNetworkIP.
            /// </summary>
            public static long iLastColdTestSwitcherIP = (long)UInt32.MaxValue;
            /// <summary> Milliseconds after TCP init to throw away a device if no response from TCP Port 502 is detected. </summary>
            public static int DeviceSearchConnectionTimeoutMS = 3000;
            /// <summary>
            /// Saved under Connection, apart from the Individual and Group sort keys of the same
            /// kind.
            /// </summary>
            public static bool UseUDPPollForSearch = false;
            public static bool ScanAllNetworks = false;
            public static bool NagAboutMutliNetworks = true;
            public static uint LocateTimeSeconds = 30;
            public static uint UDPTotalScanSeconds = 10;
            /// <summary> Remembers the column of the devices list that was last sorted (with simple click on the column) </summary>
            public static string SortColumn = "Serial#";
            /// <summary> Remembers the direction of sort </summary>
            public static string SortDirection = "DESC";
        }

        /// <summary> Configuration of how devices ("nodes"/loadbanks) are handled when extant - these items pertain to data managing "behind the scenes", and the UpdateFormLoadbanks() function (the function that decides on the individual loadbank button arrangement inside the panelOutputs container). </summary>
        public static class Individual
        {
            /// <summary> The buttons normally show kW setting (if the unit rated voltage is not 347), but can show the rated amperage for all units instead </summary>
            public static bool ShowAmpRatingOnButtons = false;
            /// <summary> Request a confirmation dialog each time Shed/Load is selected </summary>
            public static bool UseConfirmForShedLoad = false;
            /// <summary> The column that was last sorted </summary>
            public static string SortColumn = "Serial#";
            /// <summary> The direction that was last sorted </summary>
            public static string SortDirection = "DESC";
        }

        /// <summary> Configuration of how the Group Loadbank class collection handles all underlying units (and how the presentation layer handles configuation of the system) </summary>
        public static class Group
        {
            /// <summary> Get and set the load sharing algorith in use for the Group Loadbank, all loadbanks in this collection will use the same rule. </summary>
            public static LoadSharingAlgorithm LoadSharingAlgorithm
            {
                get
                {
                    LoadSharingAlgorithm r = LoadSharingAlgorithm.Balanced;
                    int val = iLoadSharingAlgorithm;
                    Type t = typeof(LoadSharingAlgorithm);

                    if (Enum.IsDefined(t, val))
                    {
                        r = (LoadSharingAlgorithm)Enum.ToObject(t, val);
                    }
                    return r;
                }
                set { iLoadSharingAlgorithm = (int)value; }
            }
            public static bool AlertWhenCapacityCannotMeetLoadRequest = true;

            /// <summary> Not many combination are not allowed in the Group Loadbank,
            /// at this time, 480V does not combine with any other rated voltages (240V includes 208V per spec).
            /// This switch allows a window of opportunty to present only what the system will allow to be communication with loadbanks based on a
            /// detailed evalutation of available device types in the availableselection data container. </summary>
            public static bool OkToHideNonConnectedTypesInTapSelection = true;
            public static bool AddUnderVoltageUnits = true;
            public static bool SendGroupLoadMessages = true;
            /// <summary> Upon performing alteration to the settings that are beyond sending load messages (i.e. updating setiings are almost entirely unsupported in the group loadbank by design)
            /// perform a shed load operation before proceeding with the change (removal implicitly does this), false to just racklessly send the settings changes </summary>
            public static bool ShedGroupLoadsOnSettingsChange = false;
            /// <summary> Shed the loads (termiante the session) before removing devices </summary>
            public static bool ShedGroupLoadsOnRemove = false;
            /// <summary> Shed the loads for all existing units at the addition of a new unit </summary>
            public static bool ShedGroupLoadsOnAdd = false;
            /// <summary> Stolen from the LoadbankDB class </summary>
            public static int iLoadSharingAlgorithm = 0;
            /// <summary> Send a nickname, based on the mile marker data, when a new device is attached (NICKNAME is a read only value, NOT supporting modifications mid-session) </summary>
            public static bool SetNicknameAferAddBySN = false;
            /// <summary> Where user screen selection will not be separated from the included devices data </summary>
            public static string SortColumnAvailable = "Serial#";
            /// <summary> Where user screen selection will not be separated from the included devices data </summary>
            public static string SortDirectionAvailable = "DESC";
            /// <summary> Where user group selection will not be separated from the included devices data </summary>
            public static string SortColumnGroup = "Serial#";
            /// <summary> Where user group selection will not be separated from the included devices data </summary>
            public static string SortDirectionGroup = "DESC";
            /// <summary> Where user group list selection will not be separated from the included devices data </summary>
            public static string SortColumnGroupList = "GroupName";
            /// <summary> Where user group list selection will not be separated from the included devices data </summary>
            public static string SortDirectionGroupList = "DESC";
            /// <summary> Request a confirmation dialog each time Shed/Load is selected </summary>
            public static bool UseConfirmForGroupShedLoad = true;
        }

        /// <summary> Delays used when communicating with the loadbanks </summary>
        public static class Delays
        {
            /// <summary> The amount of delay to wait before re-sending a SendSingleCommand operation </summary>
            /// <remarks> This incorporates iAttemptIteration </remarks>
            public static UInt32 RebootWait = 500;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after bringing new loads online </summary>
            public static UInt32 Relax_LoadsOff = (UInt32)2000;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after turning fans off </summary>
            public static UInt32 Relax_FansOff = (UInt32)2000;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after setting voltage mode </summary>
            public static UInt32 Relax_VoltMode = (UInt32)500;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after setting ESTOP condition (low priority observation) </summary>
            public static UInt32 IO_ESTOPIO = (UInt32)10;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after setting remote mode (low priority observation) </summary>
            public static UInt32 IO_RemoteMode = (UInt32)10;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after setting fans on or off (low priority observation) </summary>
            public static UInt32 IO_Fans = (UInt32)10;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after setting voltage mode (low priority observation) </summary>
            public static UInt32 IO_VoltMode = (UInt32)10;
            /// <summary> The UDP mode program design has a delay built into relaxing the device after opening loads steps (low priority observation) </summary>
            public static UInt32 IO_Switches = (UInt32)40;
            /// <summary> A legacy failure mode on the RT1000G indicates that it is better to have the microcontroller go out to lunch for an extra second or two (used in SendSingleCommand()) </summary>
            public static UInt32 Iteration_ESTOPIO = (UInt32)0;
            /// <summary> A legacy failure mode on the RT1000G indicates that it is better to have the microcontroller go out to lunch for an extra second or two (used in SendSingleCommand()) </summary>
            public static UInt32 Iteration_RemoteMode = (UInt32)0;
            /// <summary> A legacy failure mode on the RT1000G indicates that it is better to have the microcontroller go out to lunch for an extra second or two (used in SendSingleCommand()) </summary>
            public static UInt32 Iteration_Fans = (UInt32)0;
            /// <summary> A legacy failure mode on the RT1000G indicates that it is better to have the microcontroller go out to lunch for an extra second or two (used in SendSingleCommand()) </summary>
            public static UInt32 Iteration_VoltMode = (UInt32)0;
            /// <summary> A legacy failure mode on the RT1000G indicates that it is better to have the microcontroller go out to lunch for an extra second or two (used in SendSingleCommand()) </summary>
            public static UInt32 Iteration_Switches = (UInt32)0;
        }

        /// <summary> Automatic data display configuration class </summary>
        public static class DisplayDigits
        {
            /// <summary> Creates a string for .NET string formatting of a decimial value that is "ColumnDoubles" long, for use in almost every data table </summary>
            /// <example> "0.00#" for two digits (RT300 uses 0), RX24 uses 1, RT1000G also uses 1 </example>
            public static string strColumnDoubles { get { return "0." + new String('0', ColumnDoubles) + "#"; } }
            /// <summary> Creates a string for .NET string formatting of a decimial value that is _"ColumnDoubles" long, for use in almost every data table, NUMBERED style </summary>
            /// <example> "N2" for two digits (RT300 uses 0), RX24 uses 1, RT1000G also uses 1 </example>
            public static string strNColumnDoubles { get { return "N" + ColumnDoubles.ToString(); } }
            /// <summary> Max number of decimal digits in table in the DGV production table - Row "PHASE RMS VOLTAGE" </summary>
            public static int ColumnDoubles = 2;
            /// <summary> Average RMS Volts per CPU Tick (1/50th of a second for 60hz) </summary>
            public static int AverageVrms = 2;
            /// <summary> Average RMS Amps per CPU Tick (1/50th of a second for 60hz) </summary>
            public static int AverageIrms = 1;
            /// <summary> Max number of decimal digits for KW in the DGV production table - Row "BUS KW Per Phase" (set to the same value as SettingsHandler.DisplayDigits.AverageKW) </summary>
            public static int AverageKW = 1;
            /// <summary> Max number of decimal digits for KW in the production table - Row "BUS KW Per Phase"  </summary>
            public static int ParametersTable = 2;
            /// <summary> Max number of decimal digits for KW in the BUTTONS: Step Container - Applied KW Indicator - Shows along with (Amps or KW) with both Applied & Max KW </summary>
            public static int StepButtonKW = 2;
            /// <summary> Max number of decimal digits for KW in the BUTTONS: Step Container - Applied KVAR Indicator - Shows along with (Amps or KW) with both Applied & Max KW </summary>
            public static int StepButtonKVAR = 2;
            /// <summary> Max number of decimal digits for Amps in the BUTTONS: Step Container - Applied Amps Indicator - Shows along with (Amps or KW) with both Applied & Max Amps </summary>
            public static int StepButtonAmps = 0;
            /// <summary>
            /// Group digit counts are separate from the step button counts so they can differ.
            /// </summary>
            public static int GroupMaxKW = 2;
            public static int GroupMaxAmps = 2;
            public static int GroupAppliedKW = 2;
            public static int GroupAppliedKVAR = 2;

            /// <summary> The temperature element (units #5) is uaually reported in C, but when this is used it's reported in F instead. Individually producible in Gauges with special flag (done) and in the production DGV table </summary>
            public static bool TemperatureIsInC = false;
        }

        /// <summary> Model Specific configuration (like serial number bounds). Current implementation contains the key differences between MK64 and RT1000/1024. </summary>
        public static class ModelSpecific
        {
            /// <summary> Controls the shutting off the (loadbank) DPS power and (loadbank enclosure)  </summary>
            public static UInt32 DPS_Louver_Seconds = 30;
        }

        /// <summary>
        /// Static and nested, so this class is picked up automatically and saved under the section
        /// "Main".
        /// </summary>
        public static class Main
        {
            /// <summary> Saved state of the button keeping the CPU awake. </summary>
            public static bool KeepCPUAwake = false;
            /// <summary>
            /// Saved settings with no comment; the defaults keep the override turned off.
            /// </summary>
            public static bool MVUnitsCanOverrideSwitchValues = false;
            public static bool LVUnitsCanOverrideSwitchValues = false;
        }
        #endregion
    }
}
