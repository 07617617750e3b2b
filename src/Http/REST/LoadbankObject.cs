/*
 * Defines the data carried for each load bank in REST responses: connection state, identity,
 * counters, and nested power and payload objects. The power types write themselves into a shared
 * StringBuilder and pass every double through Nodes.D2J. SimplePowerObject is written as a compact
 * three-number array, and PowerTriangleObject as an object without line breaks.
 */
using System;
using System.Text;

namespace LoadBankUI.Http.REST
{
    public class LoadbankObject
    {
        public string IPAddress = "";
        public UInt32 uIPAddress = 0;
        public bool SocketConnected = false;
        public string GroupName = "";
        public string Nickname = "";
        public string ConnectonType = "";
        public string Model = "";
        public int iModel = -1;
        public string HWConfig = "";
        public string SerialNumber = "";
        public string Version = "";
        public string LastResponse = "";
        public ulong iLastResponse = 0;
        public int SecondsSinceConnectionChange = 0;
        public int TotalReconnectCount = 0;
        public int FailedConnectionAttempts = 0;
        public int MessagesWaiting = 0;
        public int TriggerTimeoutCount = 0;
        /// <summary>
        /// The nested objects start null, so readers must check them before use.
        /// </summary>
        public PayloadObject Payload = null;
        /// <summary>
        /// The array fields start empty rather than null, so code can loop over them without a null
        /// check.
        /// </summary>
        public object[] ModelSpecificAction = new object[0];
        public object[] ModelSpecificSense = new object[0];
        public PowerTriangleObject Capacity = null;
        public PowerTriangleObject CapacityDerated = null;
        public PowerTriangleObject Applied = null;
        public int[] UserSwitchEnables = new int[0];
        public UInt32 AmpLimit = 0;
        public SimplePowerObject[] SwitchValues = new SimplePowerObject[0];
        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.AppendLine("{");
            sbJSON.AppendLine("}");
        }
    }


    public class SimplePowerObject
    {
        public double KVA = Double.NaN;
        public double KW = Double.NaN;
        public double KVAR = Double.NaN;

        /// <summary>
        /// Writes a bare array with no field names, so readers depend on the order KVA, KW, KVAR.
        /// When D2J returns a number, the 0.0## format keeps one to three decimals: 12.5 stays
        /// 12.5, 3.14159 becomes 3.142, and 7 becomes 7.0.
        /// </summary>
        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.AppendFormat("[{0:0.0##}, {1:0.0##}, {2:0.0##}]", Nodes.D2J(KVA), Nodes.D2J(KW), Nodes.D2J(KVAR));
        }
    }
    public class PowerTriangleObject
    {
        public double Voltage = Double.NaN;
        public double Frequency = Double.NaN;
        public double VA = Double.NaN;
        public double W = Double.NaN;
        public double VAR = Double.NaN;
        public double Amps = Double.NaN;
        public Boolean Mode_1P = false;

        /// <summary>
        /// A comma is written before every field after Voltage. Unlike GroupObject, no newlines are
        /// added, and Mode_1P is written as a quoted "True" or "False".
        /// </summary>
        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.Append("{");

            sbJSON.AppendFormat("\"Voltage\":{0}", Nodes.D2J(Voltage));
            sbJSON.AppendFormat(",\"Frequency\":{0}", Nodes.D2J(Frequency));
            sbJSON.AppendFormat(",\"VA\":{0}", Nodes.D2J(VA));
            sbJSON.AppendFormat(",\"W\":{0}", Nodes.D2J(W));
            sbJSON.AppendFormat(",\"VAR\":{0}", Nodes.D2J(VAR));
            sbJSON.AppendFormat(",\"Amps\":{0}", Nodes.D2J(Amps));
            sbJSON.AppendFormat(",\"Mode_1P\":\"{0}\"", Mode_1P);

            sbJSON.Append("}");
        }
    }
    public class PayloadObject
    {
        public UInt32 AlarmBits = 0;
        public UInt32 SwitchBits = 0;
        /// <summary>
        /// Voltage and Current each hold three entries, all NaN until set.
        /// </summary>
        public double[] Voltage = new double[] { Double.NaN, Double.NaN, Double.NaN };
        public double[] Current = new double[] { Double.NaN, Double.NaN, Double.NaN };
        public double TotalWatts = Double.NaN;
        public double TotalVAR = Double.NaN;
        public double TotalVA = Double.NaN;
        public double TotalPowerFactor = Double.NaN;
        public double Frequency = Double.NaN;
        public double TemperatureF = Double.NaN;
        public UInt32 Sockets_Active = 0;
        public UInt32 Sockets_Max = 0;
        public bool hasEI = false;
        public UInt32 ExtendedOutputBits = 0; //- Based on ValueSelection Field, 64 bits or 128 bits are pulled from this field. Reassembled on the client side in the format [31-0][63-32][95-64][127-96].
        public UInt32 ExtendedInputBits = 0; //- EstopStatus is pulled from MSB of this field. ExtendedInput[127] EstopStatus is reported via the high bit of this input register. 0 = Normal, 1 = Side Shorted(active) ExtendedInput[127:96] Estop Status and Firmware version. See Formatting Rules below. ExtendedInput[95:0] Not Assigned.
        public int cmdwatts = 0;
        public int cmdvars = 0;

        public void AppendJSON(StringBuilder sbJSON)
        {
        }
    }
}
