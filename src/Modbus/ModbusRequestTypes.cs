/*
 * Holds two 1024-byte register banks, 512 two-byte registers each, and defines fixed-layout
 * records that turn their fields into byte arrays and back. Reads and writes on either bank go
 * through shared static helpers. These helpers accept a start register below 512, clip any
 * transfer that would run past the end of the bank, and report an ExceptionCode. The records
 * (basic info, setup, totals and per-loadbank values) each pair an Address constant with a byte
 * count. Their ToBytes and ParseBytes walk the fields in one fixed order, converting multi-byte
 * values with Variation.MSR. ToString renders the fields as text for display.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoRo.Loadbank;

namespace LoadBankUI.Modbus
{
    /// <summary>
    /// The internal map
    /// </summary>
    public class AddressMap
    {
        /// <summary>
        /// Matches the 1024-byte size of both banks, which is 512 registers of two bytes. The
        /// helpers below test against the literal 512, so changing this constant alone does not
        /// move the address limit.
        /// </summary>
        public const int RegisterBank_SizeBytes = 1024;
        /// <summary>
        /// Each address is addressed as a word (2 bytes).
        /// </summary>
        public byte[] ary3000Address = new byte[1024];
        /// <summary>
        /// Bank behind GetHoldingRegisters and every WriteRegister/WriteValueMSR/ReadValueMSR call,
        /// while ary3000Address is read by GetInputRegisters and filled by WriteRORegister.
        /// </summary>
        public byte[] ary4000Address = new byte[1024];
        /// <summary>
        /// 0 Indexed!
        /// From Wikipedia https://en.wikipedia.org/wiki/Modbus#Exception_codes
        /// 
        /// Here are the function codes: https://en.wikipedia.org/wiki/Modbus#List_of_function_codes
        /// Here are the exceptions: https://en.wikipedia.org/wiki/Modbus#Exception_codes
        /// </summary>
        public ExceptionCode GetInputRegisters(ushort Addy, ushort NumRegs, out byte[] returnData) => GetRegisterData(this.ary3000Address, Addy, NumRegs, out returnData);
        /// <summary>
        /// Returns NumRegs*2 bytes starting at register Addy of the ary4000Address bank, with the
        /// same range and clipping rules as the static helper.
        /// </summary>
        public ExceptionCode GetHoldingRegisters(ushort Addy, ushort NumRegs, out byte[] returnData) => GetRegisterData(this.ary4000Address, Addy, NumRegs, out returnData);
        /// <summary>
        /// Reads one register from ary4000Address and converts its two bytes with ToUI16. If Addy
        /// is 512 or more, the helper leaves the buffer all zero, so regData comes back 0 alongside
        /// Illegal_Data_Address.
        /// </summary>
        public ExceptionCode GetRegisterData(ushort Addy, out ushort regData)
        {
            ExceptionCode ret = GetRegisterData(this.ary4000Address, Addy, 1, out byte[] bytes);
            regData = bytes.ToUI16(0);
            return ret;
        }
        /// <summary>
        /// Shared read path. It fills a fresh NumRegs*2-byte buffer from the bank starting at byte
        /// Addy*2. It returns No_Error when Addy is below 512, and Illegal_Data_Address otherwise,
        /// without copying.
        /// </summary>
        protected static ExceptionCode GetRegisterData(byte[] regBank, ushort Addy, ushort NumRegs, out byte[] regData)
        {
            var tmpres = ExceptionCode.Illegal_Data_Address;
            // The buffer is allocated before the range check, so callers always get an array of
            // the requested length even on an address error.
            regData = new byte[NumRegs * 2];
            if (Addy < 512)
            {
                var maxReg = (UInt16)Addy;
                var theAidx = maxReg * 2;
                // End offset of the request in bytes. It is clamped to the bank length so that
                // Array.Copy never reads past the bank. For example, Addy 510 with NumRegs 4 gives
                // 1020 + 8 = 1028, which is clamped to 1024. Only 4 bytes are copied, and the last
                // 4 bytes of the 8-byte result stay zero while the status is still No_Error.
                var tmpLen = (NumRegs * 2) + theAidx;
                if (tmpLen > regBank.Length)
                {
                    tmpLen = regBank.Length;
                }

                // Copies from the bank offset to the start of regData. The length is the clamped
                // end minus the start, so a partially out-of-range read yields only the in-range
                // bytes.
                Array.Copy(regBank, theAidx, regData, 0, tmpLen - theAidx);
                tmpres = ExceptionCode.No_Error;
            }
            return tmpres;
        }
        /// <summary>
        /// Shared write path. It copies all of regData into the bank at byte Addy*2 when Addy is
        /// below 512. Bytes that would land past the end of the bank are dropped, and the call
        /// still reports No_Error.
        /// </summary>
        protected static ExceptionCode PutRegisterData(byte[] regBank, ushort Addy, byte[] regData)
        {
            var tmpres = ExceptionCode.Illegal_Data_Address;
            if (Addy < 512)
            {
                var maxReg = (UInt16)Addy;
                var theAidx = maxReg * 2;
                // For example, writing a 4-byte float at Addy 511 gives 1022 + 4 = 1026, clamped
                // to 1024. Only the first 2 bytes reach register 511, and the rest of the value is
                // discarded.
                var tmpLen = theAidx + regData.Length;
                if (tmpLen > regBank.Length)
                {
                    tmpLen = regBank.Length;
                }

                // The copy direction is the reverse of GetRegisterData: regData is the source and
                // the bank is the target.
                Array.Copy(regData, 0, regBank, theAidx, tmpLen - theAidx);
                tmpres = ExceptionCode.No_Error;
            }
            return tmpres;
        }
        /// <summary>
        /// Returns ByteCount raw bytes starting at register Addy, sized in bytes rather than
        /// registers. An odd count therefore ends mid-register.
        /// </summary>
        protected static byte[] GetDataAsByteArray(byte[] regBank, ushort Addy, int ByteCount)
        {
            var tmpres = ExceptionCode.Illegal_Data_Address;
            // When Addy is 512 or more, nothing is copied and this zero-filled array is returned
            // as is. The caller receives no status to tell it apart from a bank holding zeros.
            var tmpAry = new byte[ByteCount];
            if (Addy < 512)
            {
                var maxReg = (UInt16)Addy;
                var theAidx = maxReg * 2;
                var tmpLen = ByteCount + theAidx;
                if (tmpLen > regBank.Length)
                {
                    tmpLen = regBank.Length;
                }

                Array.Copy(regBank, theAidx, tmpAry, 0, tmpLen - theAidx);
                tmpres = ExceptionCode.No_Error;
            }
            return tmpAry;
        }
        /// <summary>
        /// Reads NumRegs registers and decodes the bytes as ASCII, two characters per register.
        /// </summary>
        protected static ExceptionCode GetDataAsASCII(byte[] regBank, ushort Addy, ushort NumRegs, out string regDataString)
        {
            var tmpres = ExceptionCode.Illegal_Data_Address;
            // An out-of-range address leaves the string empty and returns Illegal_Data_Address.
            regDataString = "";
            var regData = new byte[NumRegs * 2];
            if (Addy < 512)
            {
                var maxReg = (UInt16)Addy;
                var theAidx = maxReg * 2;
                var tmpLen = (NumRegs * 2) + theAidx;
                if (tmpLen > regBank.Length)
                {
                    tmpLen = regBank.Length;
                }

                Array.Copy(regBank, theAidx, regData, 0, tmpLen - theAidx);
                // The whole buffer is decoded, including any zero bytes left by clipping at the
                // end of the bank or stored in the bank itself. Those bytes appear as NUL
                // characters in the string rather than being cut off.
                regDataString = Encoding.ASCII.GetString(regData);
                tmpres = ExceptionCode.No_Error;
            }
            return tmpres;
        }
        public ExceptionCode GetDataAsASCII4k(ushort Addy, ushort NumRegs, out string Value) => GetDataAsASCII(this.ary4000Address, Addy, NumRegs, out Value);
        /// <summary>
        /// Read counterpart to GetDataAsASCII4k for raw bytes. It gives no ExceptionCode, so an
        /// address of 512 or more shows up only as an all-zero array.
        /// </summary>
        public byte[] GetDataBytes4k(ushort Addy, int Bytecount) => GetDataAsByteArray(this.ary4000Address, Addy, Bytecount);
        /// <summary>
        /// Stores one 16-bit value, converted by U16ToBytes, at register Addy of the ary4000Address
        /// bank.
        /// </summary>
        public ExceptionCode WriteRegister(ushort Addy, ushort regVal) => PutRegisterData(this.ary4000Address, Addy, regVal.U16ToBytes());
        public ExceptionCode WriteRegister(ushort Addy, byte[] regData) => PutRegisterData(this.ary4000Address, Addy, regData);
        /// <summary>
        /// Writes a 32-bit value across two consecutive registers (Addy and Addy+1) in MSR order.
        /// ReadValueMSR(ushort, out UInt32) reads it back from the same address.
        /// </summary>
        public ExceptionCode WriteValueMSR(ushort Addy, UInt32 Val)
        {
            var bytes = Val.U32ToBytes(Variation.MSR);
            return PutRegisterData(this.ary4000Address, Addy, bytes);
        }
        public ExceptionCode WriteValueMSR(ushort Addy, float Val)
        {
            var bytes = Val.SingleToBytes(Variation.MSR);
            return PutRegisterData(this.ary4000Address, Addy, bytes);
        }
        /// <summary>
        /// Reads two registers (4 bytes) from ary4000Address and decodes them with the same MSR
        /// variation used by WriteValueMSR. If Addy is 512 or more, the bytes are all zero, so Val
        /// is 0 and the status is Illegal_Data_Address.
        /// </summary>
        public ExceptionCode ReadValueMSR(ushort Addy, out UInt32 Val)
        {
            var ret = GetRegisterData(this.ary4000Address, Addy, 2, out var bytes);
            Val = bytes.ToU32(0, Variation.MSR);
            return ret;
        }
        /// <summary>
        /// Float twin of the UInt32 read: the same 4 bytes are decoded with ToSingle instead of
        /// ToU32.
        /// </summary>
        public ExceptionCode ReadValueMSR(ushort Addy, out float Val)
        {
            var ret = GetRegisterData(this.ary4000Address, Addy, 2, out var bytes);
            Val = bytes.ToSingle(0, Variation.MSR);
            return ret;
        }
        /// <summary>
        /// These overloads fill ary3000Address, the bank GetInputRegisters serves. They mirror the
        /// holding-register writers in MSR float, U16 and raw-byte forms.
        /// </summary>
        public ExceptionCode WriteRORegister(ushort Addy, float regVal, bool flip = true) => PutRegisterData(this.ary3000Address, Addy, regVal.SingleToBytes(Variation.MSR));
        public ExceptionCode WriteRORegister(ushort Addy, UInt16 regVal) => PutRegisterData(this.ary3000Address, Addy, regVal.U16ToBytes());
        public ExceptionCode WriteRORegister(ushort Addy, byte[] regData) => PutRegisterData(this.ary3000Address, Addy, regData);
    }
    /// <summary>
    /// Static info about version and time of day of os
    /// </summary>
    public class BasicInfoMap
    {
        /// <summary>
        /// The address for this data set
        /// </summary>
        public const ushort Address = 0;
        /// <summary>
        /// The Response count for just this data set
        /// </summary>
        public const ushort TheByteCount = 24;
        /// <summary>
        /// ID Chunk that is part of the basic Application Layer
        /// </summary>
        public const uint _THE_ID = 0x52584D53;
        /// <summary>
        /// Section 0
        /// </summary>
        public UInt32 IDCHUNK = _THE_ID; //4 bytes / 32 bits
        /// <summary>
        /// UI Version that is sent to loadbanks
        /// </summary>
        public string UIVersion = "10.20.30"; //10 bytes * 8 bits = 80
                                              /// <summary>
                                              /// The map version
                                              /// </summary>
        public UInt16 ModbusMapVersion = 1; //2 bytes == 16
                                            /// <summary>
                                            /// In case a pre-configured time reference is needed.
                                            /// </summary>
        public DateTime PCDateTime = new DateTime(1970, 1, 1); // 4 bytes == 20
                                                               /// <summary>
                                                               /// PC Uptime about when this readback was composed
                                                               /// </summary>
        public UInt32 Uptime = 0; // 4 bytes == 24

        /// <summary>
        /// Produces the 24-byte record in field order: ID (4 bytes), UI version (10), map version
        /// (2), PC time in seconds (4) and uptime (4). ParseBytes reads the same layout back.
        /// </summary>
        public byte[] ToBytes()
        {
            var ret = new List<byte>();
            // Converts PCDateTime to whole seconds from the same reference DateTime the field is
            // initialised with. At the default value this gives 0. ParseBytes adds the seconds
            // back onto that reference.
            var tmpUT = (UInt32)(this.PCDateTime - (new DateTime(1970, 1, 1))).TotalSeconds;
            var variation = Variation.MSR;
            ret.AddRange(this.IDCHUNK.U32ToBytes(variation));
            // Forces the version text to exactly 10 bytes. For example, "10.20.30" (8 characters)
            // gains two trailing spaces, and a 12-character string loses its last two characters.
            // This keeps the later fields at fixed offsets.
            ret.AddRange(Encoding.ASCII.GetBytes(this.UIVersion.PadRight(10, ' ').Substring(0, 10)));
            ret.AddRange(this.ModbusMapVersion.U16ToBytes());
            ret.AddRange(tmpUT.U32ToBytes(variation));
            ret.AddRange(this.Uptime.U32ToBytes(variation));
            return ret.ToArray();
        }
        /// <summary>
        /// Returns the number of bytes consumed, which is 24 on success. It returns 0 when fewer
        /// than 24 bytes remain after startIDX, and in that case every field keeps its previous
        /// value.
        /// </summary>
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            var ret = 0;
            var variation = Variation.MSR;
            if ((data.Length - startIDX) >= TheByteCount)
            {
                var IDX = startIDX;
                this.IDCHUNK = data.ToU32(IDX, variation);
                IDX += sizeof(UInt32);
                // Takes the 10 bytes exactly as sent, so any space padding added by ToBytes is
                // kept here. ToString trims the trailing whitespace for display.
                this.UIVersion = Encoding.ASCII.GetString(data, IDX, 10); // 10 bytes == 14
                IDX += 10;
                this.ModbusMapVersion = data.ToUI16(IDX); // 2 bytes == 16
                IDX += sizeof(UInt16);
                var tmpUT = data.ToU32(IDX, variation);
                IDX += sizeof(UInt32);
                this.PCDateTime = (new DateTime(1970, 1, 1)).AddSeconds(tmpUT); // 4 bytes == 20
                this.Uptime = data.ToU32(IDX, variation); // 4 bytes == 24
                IDX += sizeof(UInt32);
                // The result is the distance walked from startIDX, so a caller can chain several
                // records by adding it to its own index.
                ret = IDX - startIDX;
            }
            return ret;
        }
        public override string ToString()
        {
            var sb = new StringBuilder("");
            // Turns the ID's four MSR-ordered bytes back into ASCII text. The line then shows its
            // hex value and whether it equals _THE_ID.
            var theID = Encoding.ASCII.GetString(this.IDCHUNK.U32ToBytes(Variation.MSR));
            sb.AppendFormat("CompanyID: \"{0}\" [0x{1:X8} == 0x{2:X8}] = {3}", theID, this.IDCHUNK, BasicInfoMap._THE_ID, (this.IDCHUNK == BasicInfoMap._THE_ID)).AppendLine();
            // TrimEnd with a null array removes trailing whitespace, which hides the padding added
            // by ToBytes.
            sb.AppendFormat("UI Version: [{0}]", this.UIVersion.TrimEnd(default(char[]))).AppendLine();
            sb.AppendFormat("Map Version: {0}", this.ModbusMapVersion).AppendLine();
            sb.AppendFormat("DateTime: {0}", this.PCDateTime).AppendLine();
            sb.AppendFormat("Uptime: {0} seconds", this.Uptime).AppendLine();
            return sb.ToString();
        }
    }
    /// <summary>
    /// Modbus -> Setup table
    /// </summary>
    /// <remarks>
    /// The value of RatedVoltage is not being utilized
    /// </remarks>
    public class SetupMap
    {
        /// <summary>
        /// The address for this data set
        /// </summary>
        public const ushort Address = 50;
        /// <summary>
        /// The Response count for just this data set
        /// </summary>
        public const ushort TheByteCount = 34;

        /// <summary>
        /// User assigned ID for just this consist
        /// </summary>
        public string UserAssignedID = SettingsHandler.ModbusServer.User_AssignedID;
        /// <summary>
        /// RatedVoltage, Frequency and the two maximums are each serialized as a 4-byte MSR float
        /// after the 16-byte ID.
        /// </summary>
        public float RatedVoltage = 480f;
        public float Frequency = 60f;
        /// <summary>
        /// Defaults to positive infinity, which is sent as the float infinity bit pattern. ToString
        /// prints it as "+Inf" instead of a number.
        /// </summary>
        public float MaxAllowedKW = float.PositiveInfinity;
        public float MaxAllowedKVAR = float.PositiveInfinity;
        /// <summary>
        /// Read from SettingsHandler when the object is constructed. Later changes to the settings
        /// are not seen by an existing instance.
        /// </summary>
        public UInt16 LoadSharingAlgorithm = (UInt16)SettingsHandler.ModbusServer.iLoadSharingAlgorithm;

        /// <summary>
        /// Builds the 34-byte layout: a 16-byte ID, four 4-byte floats and a 2-byte algorithm code.
        /// </summary>
        public byte[] ToBytes()
        {
            var ret = new List<byte>();
            var variation = Variation.MSR;
            // Pads with spaces or truncates to exactly 16 characters, so the floats always start
            // at byte 16.
            ret.AddRange(Encoding.ASCII.GetBytes(this.UserAssignedID.PadRight(16, ' ').Substring(0, 16))); // 16 bytes == 34 total
            ret.AddRange(this.RatedVoltage.SingleToBytes(variation));
            ret.AddRange((this.Frequency.SingleToBytes(variation)));
            ret.AddRange((this.MaxAllowedKW.SingleToBytes(variation)));
            ret.AddRange((this.MaxAllowedKVAR.SingleToBytes(variation)));
            ret.AddRange(this.LoadSharingAlgorithm.U16ToBytes());
            return ret.ToArray();
        }
        /// <summary>
        /// Reads the same 34-byte layout back. It returns 34, or 0 when too few bytes remain, in
        /// which case the fields are left as they were.
        /// </summary>
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            var ret = 0;
            var variation = Variation.MSR;
            var IDX = startIDX;
            // IDX starts at startIDX outside this check, but it only moves inside it, so a short
            // buffer returns 0 without reading anything.
            if ((data.Length - startIDX) >= TheByteCount)
            {
                this.UserAssignedID = Encoding.ASCII.GetString(data, IDX, 16); // 16 bytes == 16
                IDX += 16;

                this.RatedVoltage = data.ToSingle(IDX, variation); // 4 bytes == 20
                IDX += sizeof(Single);
                this.Frequency = data.ToSingle(IDX, variation); // 4 bytes == 24
                IDX += sizeof(Single);
                this.MaxAllowedKW = data.ToSingle(IDX, variation); // 4 bytes == 28
                IDX += sizeof(Single);
                this.MaxAllowedKVAR = data.ToSingle(IDX, variation);  // 4 bytes == 32
                IDX += sizeof(Single);
                this.LoadSharingAlgorithm = data.ToUI16(IDX); // 2 bytes == 34
                IDX += sizeof(UInt16);
                ret = IDX - startIDX;
            }
            return ret;
        }
        public override string ToString()
        {
            var sb = new StringBuilder("");
            sb.AppendFormat("User Assigned ID: [{0}]", this.UserAssignedID.TrimEnd(default(char[]))).AppendLine();
            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz", this.RatedVoltage, this.Frequency).AppendLine();
            // Infinity gets its own text, because the "0.00" format would not produce a numeric
            // reading for it.
            var _maxKW = float.IsPositiveInfinity(this.MaxAllowedKW) ? "+Inf" : this.MaxAllowedKW.ToString("0.00");
            var _maxKVAR = float.IsPositiveInfinity(this.MaxAllowedKVAR) ? "+Inf" : this.MaxAllowedKVAR.ToString("0.00");
            sb.AppendFormat("Max: {0} KW / {1} KVAR", _maxKW, _maxKVAR).AppendLine();
            // The stored code is cast to the LoadSharingAlgorithm enum only for display. A code
            // with no matching member prints as its number.
            sb.AppendFormat("Load Sharing: {0}", (NorvoRo.Loadbank.Nodes.LoadSharingAlgorithm)this.LoadSharingAlgorithm).AppendLine();
            return sb.ToString();
        }
    }
    /// <remarks>
    /// The Average Voltage between units is not usually exactly equal.  We would 
    /// need to get some ADC reading from the individual phases and then convert that into
    /// sine wave and add them up to get a true RSM value.  However, "average" will probably
    /// be sufficiently insightful.
    ///
    /// The alarms are sent as a bitmask.  Therefore, only 32 alarms may be successfully passed
    /// along to modbus for now.
    /// </remarks>
    public class TotalPowerValuesMap
    {
        /// <summary>
        /// The address for this data set
        /// </summary>
        public const ushort Address = 100;
        /// <summary>
        /// The Response count for just this data set
        /// </summary>
        public const ushort TheByteCount = 42;

        /// <summary>
        /// The layout opens with three 4-byte floats and a 2-byte unit count. A 2-byte pad then
        /// brings the next float to an offset of 16.
        /// </summary>
        public float AverageVoltage = 0f;
        public float AverageFrequency = 0f;
        public float TotalCurrent = 0f;
        public UInt16 ConnectedUnits = 0;
        /// <summary>
        /// Nonce.
        /// </summary>
        public UInt16 _Unused1 = 0;
        /// <summary>
        /// In Kilowatts
        /// </summary>
        public float CapacityKW = 0f;
        public float CapacityKVAR = 0f;
        public float TotalKW = 0f;
        public float TotalKVAR = 0f;
        /// <summary>
        /// KiloVolt Amps
        /// </summary>
        public float TotalKVA = 0f;
        /// <summary>
        /// Alarm bits as a 32-bit mask. ToString shows them through SoftAlarmBitMask, so each bit
        /// maps to at most one flag.
        /// </summary>
        public UInt32 TotalAlarmState = 0;
        public UInt16 UnitsInAlarm = 0;
        /// <summary>
        /// Nonce.
        /// </summary>
        public UInt16 _Unused2 = 0;

        /// <summary>
        /// Emits 44 bytes: 12 bytes of floats, two 2-byte words, five floats, a 4-byte alarm mask,
        /// a 2-byte count and a final 2-byte pad. That is two more bytes than TheByteCount.
        /// </summary>
        public byte[] ToBytes()
        {
            var ret = new List<byte>();
            var variation = Variation.MSR;
            ret.AddRange(this.AverageVoltage.SingleToBytes(variation));
            ret.AddRange(this.AverageFrequency.SingleToBytes(variation));
            ret.AddRange(this.TotalCurrent.SingleToBytes(variation));
            ret.AddRange(this.ConnectedUnits.U16ToBytes());
            // The pad slot is written as a literal zero, so a value stored in _Unused1 is never
            // sent.
            ret.AddRange(((UInt16)0).U16ToBytes());
            ret.AddRange(this.CapacityKW.SingleToBytes(variation));
            ret.AddRange(this.CapacityKVAR.SingleToBytes(variation));
            ret.AddRange(this.TotalKW.SingleToBytes(variation));
            ret.AddRange(this.TotalKVAR.SingleToBytes(variation));
            ret.AddRange(this.TotalKVA.SingleToBytes(variation));
            ret.AddRange(this.TotalAlarmState.U32ToBytes(variation));
            ret.AddRange(this.UnitsInAlarm.U16ToBytes());
            // Trailing pad, also always zero, regardless of _Unused2.
            ret.AddRange(((UInt16)0).U16ToBytes());
            return ret.ToArray();
        }
        /// <summary>
        /// Accepts either the 42-byte form or the 44-byte form that ToBytes produces. It returns
        /// the number of bytes consumed (42 or 44), or 0 when fewer than 42 remain.
        /// </summary>
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            var ret = 0;
            var variation = Variation.MSR;
            var nonceSize = sizeof(UInt16);
            var tbc = TheByteCount;
            if ((data.Length - startIDX) >= tbc)
            {
                var idx = startIDX;
                this.AverageVoltage = data.ToSingle(idx, variation); // 4 bytes == 4
                idx += sizeof(Single);
                this.AverageFrequency = data.ToSingle(idx, variation); // 4 bytes == 8
                idx += sizeof(Single);
                this.TotalCurrent = data.ToSingle(idx, variation); // 4 bytes == 12
                idx += sizeof(Single);
                this.ConnectedUnits = data.ToUI16(idx); // 2 bytes == 14
                idx += sizeof(UInt16);
                this._Unused1 = data.ToUI16(idx);       // 2 bytes == 16
                idx += sizeof(UInt16);
                this.CapacityKW = data.ToSingle(idx, variation); // 4 bytes == 20
                idx += sizeof(Single);
                this.CapacityKVAR = data.ToSingle(idx, variation); // 4 bytes == 24
                idx += sizeof(Single);
                this.TotalKW = data.ToSingle(idx, variation); // 4 bytes == 28
                idx += sizeof(Single);
                this.TotalKVAR = data.ToSingle(idx, variation); // 4 bytes == 32
                idx += sizeof(Single);
                this.TotalKVA = data.ToSingle(idx, variation); // 4 bytes == 36
                idx += sizeof(Single);
                this.TotalAlarmState = data.ToU32(idx, variation); // 4 bytes == 40
                idx += sizeof(UInt32);
                this.UnitsInAlarm = data.ToUI16(idx); // 2 bytes == 42
                idx += sizeof(UInt16);
                // The trailing pad is read only when 44 bytes are available. For example, a
                // 42-byte buffer parses to 42 and _Unused2 keeps its old value, while a 44-byte
                // buffer parses to 44.
                if ((data.Length - startIDX) >= tbc + nonceSize)
                {
                    this._Unused2 = data.ToUI16(idx); // 2 bytes == 44
                    idx += sizeof(UInt16);
                }
                ret = idx - startIDX;
            }
            return ret;
        }
        public override string ToString()
        {
            var sb = new StringBuilder("");
            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz pulling {2:0.00} amps", this.AverageVoltage, this.AverageFrequency, this.TotalCurrent).AppendLine();
            sb.AppendFormat("Capacity: {0} unit(s) for {1:0.00#} KW / {2:0.00} KVAR", this.ConnectedUnits, this.CapacityKW, this.CapacityKVAR).AppendLine();
            sb.AppendFormat("Reading: {0:0.00#} KW + {1:0.00} KVAR = {2:0.00} KVA", this.TotalKW, this.TotalKVAR, this.TotalKVA).AppendLine();
            // UnitsInAlarm is shown as a count, and the mask is rendered through the
            // SoftAlarmBitMask enum.
            sb.AppendFormat("Alarms: {0} unit(s) => [{1}] ", this.UnitsInAlarm, (NorvoRo.Loadbank.SoftAlarmBitMask)this.TotalAlarmState).AppendLine();
            return sb.ToString();
        }
    }
    /// <summary>
    /// Snapshot of one loadbank connection in a 44-byte record: six 4-byte unsigned values followed
    /// by five 4-byte floats. SetFrom fills it from a live connection, and ToBytes/ParseBytes move
    /// it to and from bytes.
    /// </summary>
    public class IndividualValuesMap
    {
        /// <summary>
        /// The address for this data set
        /// </summary>
        public const ushort Address = 200;
        /// <summary>
        /// The Response count for just this data set
        /// </summary>
        public static ushort TheByteCount
        {
            get
            {
                // Starts at 40 and adds 4 because useGroupCaps is fixed at true, so the property
                // always returns 44. That matches the eleven 4-byte fields written by ToBytes.
                ushort addition = 40;
                var useGroupCaps = true;
                if (useGroupCaps)
                {
                    addition += 4;
                }
                return addition;
            }
        }

        /// <summary>
        /// The IP, converted to 32-bit unsigned int.
        /// </summary>
        //  Section 200.0
        public UInt32 LoadbankID = 0;

        /// <summary>
        /// Rebuilds the address from LoadbankID's four bytes in MSR order, the reverse of how
        /// SetFrom packs them. A value set by SetFrom therefore displays as the original IPv4
        /// address.
        /// </summary>
        public System.Net.IPAddress LoadbankIP => new System.Net.IPAddress(Modbus.U32ToBytes(this.LoadbankID, Variation.MSR));
        /// <summary>
        /// Holds the connection's model number, or UInt32.MaxValue when the socket is not
        /// connected.
        /// </summary>
        public UInt32 ModelOrTypeOrWhatever = 0;//Loadbank.Model.iModel
        public UInt32 IO = 0;
        public UInt32 IO2 = 0;
        public UInt32 Alarms = 0;
        /// <summary>
        /// Defaults to all bits set here and in Clear, instead of zero like the other fields.
        /// </summary>
        public UInt32 ExtendedInputs = UInt32.MaxValue;
        public Single Volts = 0;
        public Single Hz = 0;
        public Single Amps = 0;
        public Single Watts = 0;
        public Single VARs = 0;

        /// <summary>
        /// Restores every field to its initial value, including all bits set in ExtendedInputs.
        /// SetFrom calls this first so no data from an earlier connection survives.
        /// </summary>
        public void Clear()
        {
            this.LoadbankID = 0;
            this.ModelOrTypeOrWhatever = 0;
            this.IO = 0;
            this.IO2 = 0;
            this.Alarms = 0;
            this.ExtendedInputs = UInt32.MaxValue;
            this.Volts = 0f;
            this.Hz = 0f;
            this.Amps = 0f;
            this.Watts = 0f;
            this.VARs = 0f;
        }
        public void SetFrom(LoadbankTCPThreadConnection lttc)
        {
            // Clearing before the null test means a null connection leaves the record in its
            // default, cleared state.
            this.Clear();
            if (lttc != null)
            {
                // Packs the connection's address bytes into one 32-bit value in MSR order, the
                // order that LoadbankIP unpacks.
                this.LoadbankID = lttc.TheIPAddress.GetAddressBytes().ToU32(0, Variation.MSR);
                // UInt32.MaxValue marks a disconnected socket in place of a model number. The
                // payload values below are still copied from LastPayload in either case.
                if (!lttc.SocketConnected)
                {
                    this.ModelOrTypeOrWhatever = UInt32.MaxValue;
                }
                else
                {
                    this.ModelOrTypeOrWhatever = (UInt32)lttc.LastModel.iModel;
                }

                // The payload's electrical readings are narrowed to float with explicit casts, so
                // very precise values lose digits.
                var lp = lttc.LastPayload;
                this.IO = lp.IO;
                this.IO2 = lp.IO2;
                this.Alarms = lp.Alarms;
                this.ExtendedInputs = lp.ExtendedInputs;
                this.Volts = (float)lp.AverageVoltage;
                this.Hz = (float)lp.Frequency;
                this.Amps = (float)lp.AverageCurrent;
                this.Watts = (float)lp.TotalWatts;
                this.VARs = (float)lp.TotalVAR;

            }

        }
        /// <summary>
        /// Writes the eleven fields in declaration order, all 4 bytes wide with MSR ordering, for
        /// 44 bytes in total.
        /// </summary>
        public byte[] ToBytes()
        {
            var ret = new List<byte>();
            var variation = Variation.MSR;
            ret.AddRange(this.LoadbankID.U32ToBytes(variation));
            ret.AddRange(this.ModelOrTypeOrWhatever.U32ToBytes(variation));
            ret.AddRange(this.IO.U32ToBytes(variation));
            ret.AddRange(this.IO2.U32ToBytes(variation));
            ret.AddRange(this.Alarms.U32ToBytes(variation));
            var tmpda = true;
            ret.AddRange(this.ExtendedInputs.U32ToBytes(variation));
            ret.AddRange(this.Volts.SingleToBytes(variation));
            ret.AddRange(this.Hz.SingleToBytes(variation));
            ret.AddRange(this.Amps.SingleToBytes(variation));
            ret.AddRange(this.Watts.SingleToBytes(variation));
            ret.AddRange(this.VARs.SingleToBytes(variation));

            return ret.ToArray();
        }
        /// <summary>
        /// Reads the 44-byte layout back in the same order. It returns 44 on success, or 0 when
        /// fewer than TheByteCount bytes remain after startIDX, leaving the fields unchanged.
        /// </summary>
        public int ParseBytes(byte[] data, int startIDX = 0)
        {
            var ret = 0;
            var variation = Variation.MSR;
            if ((data.Length - startIDX) >= IndividualValuesMap.TheByteCount)
            {
                var IDX = startIDX;
                this.LoadbankID = data.ToU32(IDX, variation); //4 bytes == 4
                IDX += sizeof(UInt32);
                this.ModelOrTypeOrWhatever = data.ToU32(IDX, variation); //4 bytes == 8
                IDX += sizeof(UInt32);
                this.IO = data.ToU32(IDX, variation); //4 bytes == 12
                IDX += sizeof(UInt32);
                this.IO2 = data.ToU32(IDX, variation); //4 bytes == 16
                IDX += sizeof(UInt32);
                this.Alarms = data.ToU32(IDX, variation); //4 bytes == 20
                IDX += sizeof(UInt32);
                var tmpda = true;
                this.ExtendedInputs = data.ToU32(IDX, variation); //4 bytes == 24
                IDX += sizeof(UInt32);
                this.Volts = data.ToSingle(IDX, variation); //4 bytes == 28
                IDX += sizeof(Single);
                this.Hz = data.ToSingle(IDX, variation); //4 bytes == 32
                IDX += sizeof(Single);
                this.Amps = data.ToSingle(IDX, variation); //4 bytes == 36
                IDX += sizeof(Single);
                this.Watts = data.ToSingle(IDX, variation); //4 bytes == 40
                IDX += sizeof(Single);
                this.VARs = data.ToSingle(IDX, variation);  //4 bytes == 44
                IDX += sizeof(Single);
                ret = IDX - startIDX;
            }
            return  ret;
        }
        /// <summary>
        /// Casts the model, IO and alarm values to their enums for display. Unmatched values print
        /// as numbers.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("");
            sb.AppendFormat("{0}({1}) => [{2}]", this.LoadbankID, this.LoadbankIP, (SupportedHWConfigs)this.ModelOrTypeOrWhatever).AppendLine();
            sb.AppendFormat("IO: [{0}] ", (SoftIOBitMask)this.IO).AppendLine();
            sb.AppendFormat("IO2: 0x{0:X8} ", this.IO2).AppendLine();
            sb.AppendFormat("{0:0.00#} volts @ {1:0.00} Hz pulling {2:0.00} amps", this.Volts, this.Hz, this.Amps).AppendLine();
            // Watts and VARs are stored in base units and divided by 1000 here. For example, Watts
            // 12500 prints as "12.50 KW".
            sb.AppendFormat("Reading: {0:0.00#} KW, {1:0.00} KVAR ", (this.Watts / 1000f), (this.VARs / 1000f)).AppendLine();
            sb.AppendFormat("Alarms: [{0}] ", (NorvoRo.Loadbank.SoftAlarmBitMask)this.Alarms).AppendLine();
            sb.AppendFormat("ExtendedInputs:  0x{0:X8} ", this.ExtendedInputs).AppendLine();
            return sb.ToString();
        }
    }

    /// <remarks>
    /// Not used Yet.
    /// </remarks>
    public class __GroupPowerValuesMap
    {
        /// <summary>
        /// in our case group address [0,64)
        /// </summary>
        public UInt16 GroupID = 0;
        /// <summary>
        /// A plain field container with no ToBytes, ParseBytes or Address constant, so none of
        /// these values are serialized by the code here.
        /// </summary>
        public float VoltMode = 0;
        public float DeratedVoltage = 0;
        public float Frequency = 0;
        public float MaxKW = 0;
        public float MaxKVAR = 0;
        public float OffsetKW = 0;
        public float OffsetKVAR = 0;
        public float DesignMaxKW = 0;
        public float AppliedKW = 0;
        public float MeasuredKW = 0;
        public float AppliedKVAR = 0;
        public float MeasuredKVAR = 0;
        public UInt32 TotalAlarmState = 0;
        public UInt16 UnitsInAlarm = 0;
        public float RequestedKW = 0;
        public float RequestedKVAR = 0;
        public UInt16 ApplyRequestedTotal = 0;
    }
    /// <summary>
    /// Bundles what a handler needs to see for an incoming request: the request PDU, the socket it
    /// came from, the ModbusTCP instance and a free-form Tag. Every field starts as null until it
    /// is assigned.
    /// </summary>
    public class ModbusRequestEventArgs : EventArgs
    {
        public object Tag = null;
        public System.Net.Sockets.Socket WhoFrom = null;
        public ModbusTCP MTCP = null;
        public RequestPDU TheRequest = null;
    }


}
