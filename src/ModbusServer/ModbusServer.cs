using LoadBankUI.SubForms;
using Modbus = NorvoRo.Modbus.Modbus;
using ModbusTCP = NorvoRo.Modbus.ModbusTCP;
using RequestPDU = NorvoRo.Modbus.RequestPDU;
using ResponsePDU = NorvoRo.Modbus.ResponsePDU;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ExceptionCode = NorvoRo.Modbus.ExceptionCode;
using FunctionCode = NorvoRo.Modbus.FunctionCode;
using Variation = NorvoRo.Modbus.Variation;
using SoftAlarmBitMask = NorvoRo.Loadbank.SoftAlarmBitMask;
using SoftIOBitMask = NorvoRo.Loadbank.SoftIOBitMask;
using SupportedHWConfigs = NorvoRo.Loadbank.SupportedHWConfigs;


namespace LoadBankUI.ModbusServer
{
	/// <summary>
	/// Two 1024-byte banks of 512 16-bit registers each: the 3xxxx input bank and the 4xxxx holding
	/// bank. Register N lives at bytes 2N and 2N+1.
	/// </summary>
	public class AddressMap
	{
        public const int RegisterBank_SizeBytes = 1024;
        /// <summary> Used to hold the "input registers" written in WriteRORegister.</summary>
        public byte[] ary3000Address = new byte[RegisterBank_SizeBytes];
        /// <summary>Used to hold the "holding registers" written in WriteRegister.</summary>
        public byte[] ary4000Address = new byte[RegisterBank_SizeBytes];

        public ExceptionCode GetInputRegisters(ushort Addy, ushort NumRegs, out byte[] returnData)
		{
            return GetRegisterData(ary3000Address, Addy, NumRegs, out returnData);
		}

        public ExceptionCode GetHoldingRegisters(ushort Addy, ushort NumRegs, out byte[] returnData)
        {
            return GetRegisterData(ary4000Address, Addy, NumRegs, out returnData);
        }

        /// <summary>
        /// Reads one holding register as a ushort; on an out-of-range address the buffer is all
        /// zeros, so regData comes back 0.
        /// </summary>
        public ExceptionCode GetRegisterData(ushort Addy, out ushort regData)
        {
            byte[] l;
            ExceptionCode rv = GetRegisterData(ary4000Address, Addy, 1, out l);
            regData = Modbus.ToUI16(l, 0);
            return rv;
        }

        ///<summary> The Actual function that gets the data; 4xxxx and 3xxxx base addrs end up being sent here.</summary>
        /// <param name='Addy'>the register address to start gathering floodgates of information</param>
        /// <param name='NumRegs'>Number of 16-bit (Word) Registers to return to the caller</param>
        /// <param name='regData'> The returned data, all in a single array.  Just 'map' out what you need. '</param>
        protected static ExceptionCode GetRegisterData(byte[] regBank, ushort Addy, ushort NumRegs, out byte[] regData)
        {   // Remember... a 16bit value == a ushort == short == a "register content" within a register bank
            ExceptionCode rv = ExceptionCode.IllegalDataAddress;
            // The buffer is sized from NumRegs before any check, so a caller always gets NumRegs*2
            // bytes even on failure; bytes beyond the end of the bank stay zero.
            regData = new byte[NumRegs * 2];
            // Addresses 0..511 are accepted; 512 and above return IllegalDataAddress with a
            // zero-filled buffer.
            if (Addy < RegisterBank_SizeBytes / 2)  // asking too much: ushort max value == 65535; request above 512 is nonsense...x2 for 'bytes' instead of 'uints'
            {
                uint Index = Addy;           // Gimmie this many registers FROM HERE
                Index *= 2;                  // times two because they are 16-bit registers (2-bytes each)
                int iLength = NumRegs * 2 + (int)Index;
                // A read that runs past the bank is cut short instead of throwing; for example,
                // address 510 with 4 registers copies only 4 bytes and leaves the last 4 as zero.
                if (iLength > regBank.Length) { iLength = regBank.Length; }
                // When NumRegs*2 is smaller than the clamped length this copy would exceed
                // regData, so the lengths must stay in step.
                Array.Copy(regBank, (int)Index, regData, 0, iLength - (int)Index);  // less than 1k to copy ... should be ok...
                // Success is reported as Acknowledge, not as a zero or OK code; callers compare
                // against this value.
                rv = ExceptionCode.Acknowledge;
            }
            return rv;
        }

        /// <summary> Use when you want to write data to some of the interesting registers.</summary>
        /// <param name='Addy'>the register count to start writing the registers</param>
        /// <param name='regData'>an array of registers as bytes to be copied to the output</param>
        protected static ExceptionCode PutRegisterData(byte[] regBank, ushort Addy, byte[] regData)
        {
            ExceptionCode rv = ExceptionCode.IllegalDataAddress;
            if (Addy < RegisterBank_SizeBytes / 2) // register request cannot be more than 512, since ushort val is 65535max; and this is the 'byte' copy
            {
                uint Index = (uint)Addy;    // the index of registers from 0...
                Index *= 2;                // hold on...registers are 16bit...so double them up....
                // Writes that run past the bank are truncated silently and still return
                // Acknowledge; for example, 8 bytes at register 510 store only the first 4.
                int iLength = ((int)Index + regData.Length);   // how much do we want to preserve?  don't want to go beyond the byte[] boundary
                if (iLength > regBank.Length) { iLength = regBank.Length; } // if we are, just stop at the boundary..no crash
                Array.Copy(regData, 0, regBank, (int)Index, iLength - (int)Index);     // copy the incoming array into the right spot
                rv = ExceptionCode.Acknowledge; // acknowledge.  the only possible return value that terminates the transaction iam pretty sure
            }
            return rv;
        }

        ///<summary> Use to copy a number of bytes out of a register bank, starting at a register address.</summary>
        /// <param name='Addy'>register address to start reading the bytes from.</param>
        /// <param name='ByteCount'>number of bytes to return</param>
        protected static byte[] GetDataAsByteArray(byte[] regBank, ushort Addy, int ByteCount)
        {
            ExceptionCode rv = ExceptionCode.IllegalDataAddress;
            byte[] regData = new byte[ByteCount];
            if (Addy < RegisterBank_SizeBytes / 2) // register request cannot be more than 512, since each register takes up 2 bytes; and this is the 'byte' copy
            {
                uint Index = (uint)Addy;    // the index of registers from 0...
                Index *= 2;                // hold on...registers are 16bit...so double them up....
                int iLength = ((int)Index + ByteCount);   // how much do we want to preserve?  don't want to go beyond the byte[] boundary
                if (iLength > regBank.Length) { iLength = regBank.Length; } // if we are, just stop at the boundary..no crash
                Array.Copy(regBank, (int)Index, regData, 0, iLength - (int)Index);     // copy the requested bytes out of the bank
                rv = ExceptionCode.Acknowledge; // acknowledge.  the only possible return value that terminates the transaction iam pretty sure
            }
            return regData;
        }


        ///<summary> Internal routine used to grab data from a string and convert it into a string representation maximizing space.</summary>
        /// <param name='Addy'>register address to start gathering the ASCII data.  .setASCII will be faster starting16bit aligned.</param>
        /// <param name='NumRegs'>The total number of 16bit registers...ie 12 characters should use 6 registers, 512 registers is 512 ASCII chars max.</param>
        /// <param name='regDataString'>the string of the ASCII</param>
        protected static ExceptionCode GetDataAsASCII(byte[] regBank, ushort Addy, ushort NumRegs, out string regDataString)
        {
            ExceptionCode rv = ExceptionCode.IllegalDataAddress;     // gotta start somewhere
            regDataString = "";
            byte[] regData = new byte[NumRegs * 2];
            if (Addy < RegisterBank_SizeBytes / 2) // airport control tower this airplane....you are too big to land NumRegs.
            {
                uint Index = (uint)Addy;     //  address == registers and is 0..(maxuint16-1) ... this is Array index, so its *2
                Index *= 2;
                int iLength = NumRegs * 2 + (int)Index; // reading from startIndex + 2x number of Registers == 2xRegisters bytes....beware index... 
                if (iLength > regBank.Length) iLength = regBank.Length; // no process crash if out of bounds
                Array.Copy(regBank, (int)Index, regData, 0, iLength - (int)Index);  // one copy to save time! (500 registers in 1ms)
                regDataString = Encoding.ASCII.GetString(regData);
                rv = ExceptionCode.Acknowledge;                       // we are done, acknowledge our request
            }
            return rv;
        }

        public ExceptionCode GetDataAsASCII4k(ushort Addy, ushort NumRegs, out string Value)
        {
            return GetDataAsASCII(ary4000Address, Addy, NumRegs, out Value);
        }

        public byte[] GetDataBytes4k(ushort Addy, int Bytecount)
        {
            return GetDataAsByteArray(ary4000Address, Addy, Bytecount);
        }

        public ExceptionCode WriteRegister(ushort Addy, ushort regVal)
        {
            return PutRegisterData(ary4000Address, Addy, Modbus.U16ToBytes(regVal));
        }

        public ExceptionCode WriteRegister(ushort Addy, byte[] regData)
        {
            return PutRegisterData(ary4000Address, Addy, regData);
        }

        public ExceptionCode WriteValueMSR(ushort Addy, UInt32 Val)
        {
            // A 32-bit value takes two consecutive registers, Addy and Addy+1, in the byte order
            // Modbus.U32ToBytes produces.
            byte[] l = Modbus.U32ToBytes(Val);
            return PutRegisterData(ary4000Address, Addy, l);
        }

        public ExceptionCode WriteValueMSR(ushort Addy, Single Val)
        {
            byte[] l = Modbus.SingleToBytes(Val);
            return PutRegisterData(ary4000Address, Addy, l);
        }

        /// <summary>
        /// Reads two registers starting at Addy; at address 511 the second register lies outside
        /// the bank and reads as zero.
        /// </summary>
        public ExceptionCode ReadValueMSR(ushort Addy, out UInt32 Val)
        {
            byte[] l;
            ExceptionCode rv = GetRegisterData(ary4000Address, Addy, 2, out l);
            Val = Modbus.ToU32(l);
            return rv;
        }

        public ExceptionCode ReadValueMSR(ushort Addy, out Single Val)
        {
            byte[] l;
            ExceptionCode rv = GetRegisterData(ary4000Address, Addy, 2, out l);
            Val = Modbus.ToSingle(l);
            return rv;
        }

        ///<summary> Used to write floats to the 3xxxx address range, really this is filling array (in out values)</summary>
        /// <param name='Addy'>The Register Address to start writing at.</param>
        /// <param name='regVal'>the floating point value to send to registers starting at 'ADDY'</param>
        /// <param name='flip'>not used</param>
        public ExceptionCode WriteRORegister(ushort Addy, float regVal, bool flip = true)
        {
            return PutRegisterData(ary3000Address, Addy, Modbus.SingleToBytes(regVal));
        }

        public ExceptionCode WriteRORegister(ushort Addy, ushort regVal)
        {
            return PutRegisterData(ary3000Address, Addy, Modbus.U16ToBytes(regVal));
        }

        public ExceptionCode WriteRORegister(ushort Addy, byte[] regData)
        {
            return PutRegisterData(ary3000Address, Addy, regData);
        }
	}

    /// <summary>
    /// Fixed 24-byte identity block at register 0: 4 ID + 10 version text + 2 map version + 4 PC
    /// time + 4 uptime.
    /// </summary>
    public class BasicInfoMap
    {
        public const ushort Address = 0;
        public const ushort TheByteCount = 24;

        // magic number is the company ID in ASCII hex
        public const UInt32 _THE_ID = 0x5258_4D53;

        public UInt32 IDCHUNK = _THE_ID;
        public String UIVersion = "10.20.30";

        public UInt16 ModbusMapVersion = 2;

        public DateTime PCDateTime = new DateTime(1970, 1, 1);
        public UInt32 Uptime = 0;


        public byte[] ToBytes()
        {
            List<byte> theWholeShebang = new List<byte>();
            // The PC time is sent as whole seconds since 1970-01-01; fractions are dropped and a
            // time before 1970 does not fit the unsigned field.
            UInt32 secondsUtc = (uint)(PCDateTime - new DateTime(1970, 1, 1)).TotalSeconds;

            Variation v = Variation.MSR;

            theWholeShebang.AddRange(Modbus.U32ToBytes(this.IDCHUNK, v));
            // The version is padded or cut to exactly 10 characters so that the fields after it
            // stay at fixed offsets.
            theWholeShebang.AddRange(Encoding.ASCII.GetBytes(this.UIVersion.PadRight(10, ' ').Substring(0, 10)));
            theWholeShebang.AddRange(Modbus.U16ToBytes(this.ModbusMapVersion));
            theWholeShebang.AddRange(Modbus.U32ToBytes(secondsUtc, v));
            theWholeShebang.AddRange(Modbus.U32ToBytes(this.Uptime, v));
            return theWholeShebang.ToArray();
        }
        /// <summary>
        /// Returns the number of bytes consumed (24), or 0 without touching any field when fewer
        /// than 24 bytes remain after startIDX.
        /// </summary>
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            int retVal = 0;
            Variation v = Variation.MSR;
            if ((data.Length - startIDX) >= TheByteCount)
            {
                Int32 buildIndex = startIDX;

                this.IDCHUNK = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                // The text keeps its padding spaces; ToString trims them for display.
                this.UIVersion = Encoding.ASCII.GetString(data, buildIndex, 10);
                buildIndex += 10;

                this.ModbusMapVersion = Modbus.ToUI16(data, buildIndex);
                buildIndex += 2;

                UInt32 secondsUTC = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                DateTime unix_epoch = new DateTime(1970, 1, 1);    // to get the number of seconds from this, just divide it down
                this.PCDateTime = unix_epoch.AddSeconds(secondsUTC);

                this.Uptime = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                retVal = buildIndex - startIDX;
            }
            return retVal;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");

            String fyi = Encoding.ASCII.GetString(Modbus.U32ToBytes(this.IDCHUNK));

            sb.AppendFormat("CompanyID: \"{0}\" [0x{1:X8} == 0x{2:X8}] = {3}", fyi, this.IDCHUNK, _THE_ID, (this.IDCHUNK == _THE_ID)).AppendLine();
            sb.AppendFormat("UI Version: [{0}]", this.UIVersion.TrimEnd()).AppendLine();
            sb.AppendFormat("Map Version: {0}", this.ModbusMapVersion).AppendLine();
            sb.AppendFormat("DateTime: {0}", this.PCDateTime).AppendLine();
            sb.AppendFormat("Uptime: {0} seconds", this.Uptime).AppendLine();

            return sb.ToString();
        }
    }

    /// <summary>
    /// 34-byte setup block at register 50: 16 ID text + four 4-byte floats + 2 algorithm.
    /// </summary>
    public class SetupMap
    {
        public const ushort Address = 50;
        public const ushort TheByteCount = 34;

        /// <summary>
        /// Defaults are read from the settings when the object is created, not when it is
        /// serialised.
        /// </summary>
        public String UserAssignedID = SettingsHandler.ModbusServer.User_AssignedID;
        public Single RatedVoltage = 480.0f;
        public Single Frequency = 60.0f;
        /// <summary>
        /// Positive infinity means no limit; it is carried as a float over the wire and shown as
        /// "+Inf".
        /// </summary>
        public Single MaxAllowedKW = Single.PositiveInfinity;
        public Single MaxAllowedKVAR = Single.PositiveInfinity;
        public UInt16 LoadSharingAlgorithm = (UInt16)SettingsHandler.ModbusServer.iLoadSharingAlgorithm;

        public byte[] ToBytes()
        {
            List<byte> theWholeShebang = new List<byte>();
            Variation v = Variation.MSR;

            // The user ID is padded or cut to exactly 16 characters to keep the float fields
            // aligned.
            theWholeShebang.AddRange(Encoding.ASCII.GetBytes(this.UserAssignedID.PadRight(16, ' ').Substring(0, 16)));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.RatedVoltage, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.Frequency, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.MaxAllowedKW, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.MaxAllowedKVAR, v));
            theWholeShebang.AddRange(Modbus.U16ToBytes(this.LoadSharingAlgorithm));

            return theWholeShebang.ToArray();
        }
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            int retVal = 0;
            Variation v = Variation.MSR;
            if ((data.Length - startIDX) >= TheByteCount)
            {
                int buildIndex = startIDX;

                this.UserAssignedID = Encoding.ASCII.GetString(data, buildIndex, 16);
                buildIndex += 16;

                this.RatedVoltage = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                this.Frequency = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                this.MaxAllowedKW = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.MaxAllowedKVAR = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                this.LoadSharingAlgorithm = Modbus.ToUI16(data, buildIndex);
                buildIndex += 2;

                retVal = buildIndex - startIDX;
            }
            return retVal;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendFormat("User Assigned ID: [{0}]", this.UserAssignedID.TrimEnd()).AppendLine();
            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz", this.RatedVoltage, this.Frequency).AppendLine();

            String maxKW = Single.IsPositiveInfinity(this.MaxAllowedKW) ? "+Inf" : this.MaxAllowedKW.ToString("0.00");
            String maxKVAR = Single.IsPositiveInfinity(this.MaxAllowedKVAR) ? "+Inf" : this.MaxAllowedKVAR.ToString("0.00");
            sb.AppendFormat("Max: {0} KW / {1} KVAR", maxKW, maxKVAR).AppendLine();
            sb.AppendFormat("Load Sharing: {0}", (Nodes.LoadSharingAlgorithm)this.LoadSharingAlgorithm).AppendLine();

            return sb.ToString();
        }
    }

    /// <summary>
    /// 44-byte totals block at register 100: 3 floats, 2 ushorts, 5 floats, 1 uint32, 2 ushorts.
    /// </summary>
    public class TotalPowerValuesMap
    {
        public const ushort Address = 100;
        public const ushort TheByteCount = 44;

        public Single AverageVoltage = 0.0f;
        public Single AverageFrequency = 0.0f;
        public Single TotalCurrent = 0.0f;
        public UInt16 ConnectedUnits = 0;
        public UInt16 _Unused1 = 0;

        public Single CapacityKW = 0.0f;
        public Single CapacityKVAR = 0.0f;

        public Single TotalKW = 0.0f;
        public Single TotalKVAR = 0.0f;
        public Single TotalKVA = 0.0f;

        public UInt32 TotalAlarmState = 0;
        public UInt16 UnitsInAlarm = 0;
        public UInt16 _Unused2 = 0;

        public byte[] ToBytes()
        {
            List<byte> theWholeShebang = new List<byte>();
            Variation v = Variation.MSR;

            theWholeShebang.AddRange(Modbus.SingleToBytes(this.AverageVoltage, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.AverageFrequency, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.TotalCurrent, v));
            theWholeShebang.AddRange(Modbus.U16ToBytes(this.ConnectedUnits));
            // The padding word is always written as zero, whatever _Unused1 holds.
            theWholeShebang.AddRange(Modbus.U16ToBytes((ushort)0));

            theWholeShebang.AddRange(Modbus.SingleToBytes(this.CapacityKW, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.CapacityKVAR, v));

            theWholeShebang.AddRange(Modbus.SingleToBytes(this.TotalKW, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.TotalKVAR, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.TotalKVA, v));

            theWholeShebang.AddRange(Modbus.U32ToBytes(this.TotalAlarmState, v));
            theWholeShebang.AddRange(Modbus.U16ToBytes(this.UnitsInAlarm));
            // The final padding word brings the block to 44 bytes, so each float and uint32 starts
            // on a register boundary.
            theWholeShebang.AddRange(Modbus.U16ToBytes((ushort)0));

            return theWholeShebang.ToArray();
        }

        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            int retVal = 0;
            Variation v = Variation.MSR;

            // The trailing padding word is optional.
            int minBytesNecessary = TheByteCount - 2;
            if ((data.Length - startIDX) >= minBytesNecessary)
            {
                Int32 buildIndex = startIDX;

                this.AverageVoltage = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.AverageFrequency = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.TotalCurrent = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.ConnectedUnits = Modbus.ToUI16(data, buildIndex);
                buildIndex += 2;
                this._Unused1 = Modbus.ToUI16(data, buildIndex);
                buildIndex += 2;

                this.CapacityKW = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.CapacityKVAR = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                this.TotalKW = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.TotalKVAR = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.TotalKVA = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                this.TotalAlarmState = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;
                this.UnitsInAlarm = Modbus.ToUI16(data, buildIndex);
                buildIndex += 2;

                // The trailing padding word is only read when two extra bytes beyond the first 42
                // are present; otherwise 42 bytes are consumed and 42 is returned.
                if ((data.Length - startIDX) >= minBytesNecessary + 2)
                {
                    this._Unused2 = Modbus.ToUI16(data, buildIndex);
                    buildIndex += 2;
                }

                retVal = buildIndex - startIDX;
            }
            return retVal;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz pulling {2:0.00} amps", this.AverageVoltage, this.AverageFrequency, this.TotalCurrent).AppendLine();
            sb.AppendFormat("Capacity: {0} unit(s) for {1:0.00#} KW / {2:0.00} KVAR", this.ConnectedUnits, this.CapacityKW, this.CapacityKVAR).AppendLine();
            sb.AppendFormat("Reading: {0:0.00#} KW + {1:0.00} KVAR = {2:0.00} KVA", this.TotalKW, this.TotalKVAR, this.TotalKVA).AppendLine();
            sb.AppendFormat("Alarms: {0} unit(s) => [{1}] ", this.UnitsInAlarm, (SoftAlarmBitMask)this.TotalAlarmState).AppendLine();

            return sb.ToString();
        }
    }

    /// <summary>
    /// Per-unit block at register 200, 44 bytes: 6 uint32 words (ID, model, IO, outputs, alarms,
    /// inputs) and 5 floats.
    /// </summary>
    public class IndividualValuesMap
    {
        public const ushort Address = 200;

        public static ushort TheByteCount
        {
            get
            {
                // 12 + 28 = 40 bytes, plus 4 for the two registers of ExtendedInputs, gives 44.
                // The formula groups the fields differently from the layout but reaches the same
                // total, and it must stay in step with ToBytes and ParseBytes.
                ushort rv = (3 * 4) + (7 * 4);
                bool doit = true;
                if (doit) { rv += (2 * 2); }
                return rv;
            }
        }

        /// <summary>
        /// The unit's IPv4 address bytes, read as a 32-bit value.
        /// </summary>
        public UInt32 LoadbankID = 0; // 0xC0A8'0182; assume IP address 192.168.1.130

        [Obsolete]
        public System.Net.IPAddress LoadbankIP
        {
            get
            {
                byte[] k = Modbus.U32ToBytes(this.LoadbankID);
                // Converts back through the same byte order used when LoadbankID was built from
                // the address bytes, so the dotted address round-trips only if both conversions
                // agree.
                return new System.Net.IPAddress(k);
            }
        }

        public UInt32 ModelOrTypeOrWhatever = 0;

        public UInt32 IO = 0;                  // See SoftIOBitMask
        public UInt32 ExtendedOutputs = 0;
        public UInt32 Alarms = 0;              // See SoftAlarmBitMask
        /// <summary>
        /// All ones is the cleared state for the extended inputs, unlike the other bit fields,
        /// which clear to zero.
        /// </summary>
        public UInt32 ExtendedInputs = 0xFFFF_FFFF;

        public Single Volts = 0;
        public Single Hz = 0;
        public Single Amps = 0;
        public Single Watts = 0;
        public Single VARs = 0;

        public void Clear()
        {
            LoadbankID = 0x0000_0000;
            ModelOrTypeOrWhatever = 0x0000_0000;

            IO = 0x0000_0000;
            ExtendedOutputs = 0x0000_0000;
            Alarms = 0x0000_0000;
            ExtendedInputs = 0xFFFF_FFFF;

            Volts = 0;
            Hz = 0;
            Amps = 0;
            Watts = 0;
            VARs = 0;
        }

        public void SetFrom(NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc)
        {
            // Clearing first means a null connection publishes a zeroed record instead of leaving
            // the previous unit's values in place.
            Clear();
            if (lttc != null)
            {
                LoadbankID = Modbus.ToU32(lttc.TheIPAddress.GetAddressBytes(), 0);

                // UInt32.MaxValue serves as the marker for "not connected", replacing any model
                // value left from before.
                if (!lttc.SocketConnected) { ModelOrTypeOrWhatever = UInt32.MaxValue; }  //hide the last type shown, sending out a type I just made up to mean NA since we are not connected
                else { ModelOrTypeOrWhatever = (UInt32)lttc.LastModel.iModel; }       // the type of loadbank comes from a look-or-discovery process

                NorvoRo.Loadbank.LoadbankPayloadData lpd = lttc.LastPayload;
                IO = lpd.IO;
                ExtendedOutputs = lpd.ExtendedOutputsBits;
                Alarms = lpd.Alarms;
                ExtendedInputs = lpd.ExtendedInputsBits;

                Volts = (Single)lpd.AverageVoltage;
                Hz = lpd.Frequency;
                Amps = (Single)lpd.AverageCurrent;
                Watts = lpd.TotalWatts;          // yes, we say 'Total'Watts, even though it means 'this loadbank's' response to the loadSurvey
                VARs = lpd.TotalVAR;
            }
        }

        /// <summary>Used when SigmaTCPThreadConnection is in play; needs additional translation</summary>
        /// <param name="sttc"></param>
        public void SetFrom(Velterex.SigmaAPI.SigmaTCPThreadConnection sttc)
        {
            Clear();
            if (sttc != null)
            {
                LoadbankID = Modbus.ToU32(sttc.TheIPAddress.GetAddressBytes(), 0);

                if (!sttc.SocketConnected) { ModelOrTypeOrWhatever = UInt32.MaxValue; }
                else { ModelOrTypeOrWhatever = BitConverter.ToUInt32(BitConverter.GetBytes(-2), 0); }  // TCP interface == LoadbankModelType.TypeSigma = -2 

                Velterex.SigmaAPI.SigmaReadings sr = sttc.LastPayload;

                IO = 0;                   
                ExtendedOutputs = 0;     
                // Any nonzero alarm value is reduced to the single Temperature bit; the specific
                // alarm cause is not kept.
                Alarms = (UInt32)(sr.Alarms > 0 ? SoftAlarmBitMask.Temperature : 0);                 

                // Zero here, unlike the all-ones default that Clear sets.
                ExtendedInputs = 0x0000_0000; 

                Volts = (Single)sr.AverageVoltage;
                Hz = (Single)sr.Frequency;
                Amps = (Single)sr.AverageCurrent;
                Watts = (Single)sr.TotalWatts;          // yes, we say 'Total'Watts, even though it means 'this loadbank's' response to the loadSurvey
                VARs = (Single)sr.TotalVAR;
            }
        }

        public byte[] ToBytes()
        {
            List<byte> theWholeShebang = new List<byte>();
            Variation v = Variation.MSR;

            theWholeShebang.AddRange(Modbus.U32ToBytes(this.LoadbankID, v));
            theWholeShebang.AddRange(Modbus.U32ToBytes(this.ModelOrTypeOrWhatever, v));

            theWholeShebang.AddRange(Modbus.U32ToBytes(this.IO, v));
            theWholeShebang.AddRange(Modbus.U32ToBytes(this.ExtendedOutputs, v));
            theWholeShebang.AddRange(Modbus.U32ToBytes(this.Alarms, v));
            bool doit = true;
            // The ExtendedInputs word has to stay, or the block shrinks to 40 bytes and stops
            // matching TheByteCount.
            if (doit) { theWholeShebang.AddRange(Modbus.U32ToBytes(this.ExtendedInputs, v)); }
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.Volts, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.Hz, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.Amps, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.Watts, v));
            theWholeShebang.AddRange(Modbus.SingleToBytes(this.VARs, v));
            return theWholeShebang.ToArray();
        }

        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            int retVal = 0;
            Variation v = Variation.MSR;
            if ((data.Length - startIDX) >= TheByteCount)
            {
                Int32 buildIndex = startIDX;

                this.LoadbankID = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;
                this.ModelOrTypeOrWhatever = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                this.IO = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                this.ExtendedOutputs = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                this.Alarms = Modbus.ToU32(data, buildIndex, v);
                buildIndex += 4;

                bool doit = true;
                if (doit) { this.ExtendedInputs = Modbus.ToU32(data, buildIndex, v); buildIndex += 4; }
                this.Volts = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.Hz = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.Amps = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.Watts = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;
                this.VARs = Modbus.ToSingle(data, buildIndex, v);
                buildIndex += 4;

                retVal = buildIndex - startIDX;
            }
            return retVal;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendFormat("{0}({1}) => [{2}]", this.LoadbankID, this.LoadbankIP, (SupportedHWConfigs)this.ModelOrTypeOrWhatever).AppendLine();
            sb.AppendFormat("IO: [{0}] ", (SoftIOBitMask)this.IO).AppendLine();
            sb.AppendFormat("ExtendedOutputs:  0x{0:X8} ", this.ExtendedOutputs).AppendLine();
            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz pulling {2:0.00} amps", this.Volts, this.Hz, this.Amps).AppendLine();
            // Watts and VARs are stored in base units and divided by 1000 only for display.
            sb.AppendFormat("Reading: {0:0.00#} KW, {1:0.00} KVAR ", this.Watts/1000f, this.VARs / 1000f).AppendLine();
            sb.AppendFormat("Alarms: [{0}] ", (SoftAlarmBitMask)this.Alarms).AppendLine();
            sb.AppendFormat("ExtendedInputs:  0x{0:X8} ", this.ExtendedInputs).AppendLine();

            return sb.ToString();
        }
    }

    /// <summary>
    /// Field list only; it has no Address, size, or serialisation, so its order defines no wire
    /// layout.
    /// </summary>
    public class __GroupPowerValuesMap
    {
        public UInt16 GroupID = 0;

        public Single VoltMode = 0;
        public Single DeratedVoltage = 0;
        public Single Frequency = 0;

        /// <summary> Summary of max KW usage of units participating in groups.</summary> 
        public Single MaxKW = 0;

        /// <summary> Summary of reactive power usage of units participating in groups.</summary> 
        public Single MaxKVAR = 0;

        /// <summary> Calibration/Weighting summary OR "derated" KW capacity</summary> 
        public Single OffsetKW = 0;

        /// <summary> Calibration/Weighting summary OR "derated" KVAR capacity</summary> 
        public Single OffsetKVAR = 0;

        /// <summary> If the units compensate for design specifics, this value reflect what each should be at ~100%</summary> 
        public Single DesignMaxKW = 0;

        /// <summary> What we told it to do....See 'MeasuredKw' as an alternative view of this</summary> 
        public Single AppliedKW = 0;

        /// <summary> Total measured response of the load bank.</summary> 
        public Single MeasuredKW = 0;


        /// <summary> What we told it to do....See 'MeasuredKW' as an alternative view of this</summary> 
        public Single AppliedKVAR = 0;

        /// <summary> Total reactive power response of the load bank units in this group/tier</summary> 
        public Single MeasuredKVAR = 0;

        /// <summary> Alarm Bits are summarized here..a lot like some of the other alarm bits. </summary> 
        public UInt32 TotalAlarmState = 0;
        /// <summary>
        /// The RequestedKW and RequestedKVAR values take effect only when ApplyRequestedTotal tells
        /// them to.
        /// </summary>
        public UInt16 UnitsInAlarm = 0;


        /// <summary> Items to be written here overwrite any other settings this bank may have, otherwise instruct via IV</summary> 
        public Single RequestedKW = 0;              //I = 4

        /// <summary> Items to be written here overwrite any other settings this bank may have, otherwise instruct via IV</summary> 
        public Single RequestedKVAR = 0;            //I = 4

        /// <summary> Tell us when to apply over individual KW/KVAR values.</summary> 
        public UInt16 ApplyRequestedTotal = 0;


    }

    /// <summary> Argument interface used by event system Global_MTCPRequestQueryServer_FuncCodeEvent to announce data.</summary>
    /// <remarks>There are assumptions about address ranges.</remarks>
    public class ModbusRequestEventArgs : EventArgs
    {
        /// <summary> Custom data you can pass around.</summary>
        public Object Tag = null;
        /// <summary> The answer to 'from whom?'.</summary>
        public Socket WhoFrom = null;
        /// <summary>  The actual request (raw)</summary>
        public ModbusTCP MTCP = null;
        /// <summary>  The modbusTCP abstraction of a PDU request</summary>
        public RequestPDU TheRequest = null;
    }

}
