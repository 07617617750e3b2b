/*
 * Encodes and decodes Modbus byte layouts. The Modbus base class supplies the RTU CRC, big-endian
 * 16-bit conversion, and 32-bit conversions whose two-register order is chosen by Variation.
 * ModbusTCP wraps a PDU in the 7-byte MBAP header. A received frame goes through ParseBytes, then
 * ParseMessageAsRequest hands the message bytes to RequestPDU.Parse. Replies come from ToResponse,
 * ToErrorResponse or the static Create* factories, each of which copies or sets the transaction ID
 * and unit address and makes Length one plus the message length; ToBytes then serializes the
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using NorvoRo.Loadbank;

namespace NorvoRo.Modbus
{
	#region RTU and TCP infrastructure

	/// <summary>
	/// Function codes are cast directly to the first PDU byte; RequestPDU.Parse switches on this
	/// byte and CreateErrorPDU ORs it with 0x80, so the values must match the Modbus wire codes.
	/// </summary>
	public enum FunctionCode : byte
	{
		// FC = Function Code
		// http://www.csimn.com/CSI_pages/Modbus101.html
		// http://www.csimn.com/CSI_pages/Modbus63_fmt.html

		// Client to server
		/// <summary>
		/// Read 1-bit coils
		/// 0xxxx register space.
		/// </summary>
		READ_COILS = 1,
		/// <summary>
		/// Read 1-bit inputs.  Read only.   "Discrete Inputs"
		/// 1xxxx register space.
		/// </summary>
		READ_DISCRETE_INPUTS = 2,


		/// <summary>
		/// Read 16-bit integer registers.  Read/Write.   "Output Registers"
		/// 4xxxx register space.
		/// </summary>
		READ_HOLDING_REGISTERS = 3,
		/// <summary>
		/// Read 16-bit integer registers.  Read only.   "Input Registers"
		/// 3xxxx register space.
		/// </summary>
		READ_INPUT_REGISTERS = 4,

		/// <summary>
		/// Write single 1-bit coil.
		/// 0xxxx register space.
		/// </summary>
		WRITE_SINGLE_COIL = 5,
		/// <summary>
		/// Write single 16-bit 'output register'.
		/// 4xxxx register space.
		/// </summary>
		PRESET_SINGLE_REGISTER = 6,
		
		/// <summary>
		/// Write multiple 1-bit coils.
		/// 0xxxx register space.
		/// </summary>
		WRITE_MULTIPLE_COILS = 15,
		/// <summary>
		/// Write multiple 16-bit 'output registers'.
		/// 4xxxx register space.
		/// </summary>
		PRESET_MULTIPLE_REGISTERS = 16,


		/// <summary>
		/// MEI => Modbus Encapsulated Interface
		/// </summary>
		Encapsulated_Interface_Transport = 43,
	}


	/// <summary>
	/// Sub-type carried in the byte after function code 43; RequestPDU.Parse builds a PDU only when
	/// this byte is ReadDeviceID.
	/// </summary>
	public enum MEITypeEnum : byte
	{
		CANopenGeneralReference = 0x0D,
		ReadDeviceID = 0x0E,
		GetDateTime = 0x0F,
		SetDateTime = 0x10,
	}


	/// <summary>
	/// Sent as the second byte of an exception PDU by CreateErrorPDU.
	/// </summary>
	public enum ExceptionCode : byte
	{
		No_Error = 0,
		Illegal_Function = 0x01,
		IllegalDataAddress = 0x02,
		Illegal_Data_Value = 0x03,
		Slave_Device_Failure = 0x04,
		Acknowledge = 0x05,
		Slave_Device_Busy = 0x06,
		Negative_Acknowledge = 0x07,
		Memory_Parity_Error = 0x08,
		Gateway_Path_Unavailable = 0x0A,
		Gateway_Target_Device_Failed_to_Respond = 0x0B,
	}


	/// <summary>
	/// Selects how FixByteOrder maps two 16-bit registers onto one 32-bit value: with registers
	/// 0x1234 then 0xABCD, MSR reads 0x1234ABCD and LSR reads 0xABCD1234.
	/// </summary>
	public enum Variation  // Used for Float[2] / Uint32[2] handling
	{
		/// <summary>
		/// Most significant register is first in data
		/// </summary>
		MSR = 0,
		/// <summary>
		/// Least significant register is first in data
		/// </summary>
		LSR = 1
	}


	/// <summary>
	/// https://en.wikipedia.org/wiki/Modbus#Modbus_TCP/IP_or_Ethernet
	/// </summary>
	public abstract class Modbus
	{
		/// <summary>
		/// Serializes the object into wire bytes: ModbusTCP emits header plus message, and each PDU
		/// type emits its function code followed by its fields.
		/// </summary>
		public abstract byte[] ToBytes();


		/// <summary>
		/// Modbus RTU CRC-16: start at 0xFFFF and XOR in each byte, then for each of 8 bits shift
		/// right and XOR 0xA001 when the bit shifted out was 1. Only the first bufferLength bytes
		/// are covered, and the caller decides how the 16-bit result is appended to the frame.
		/// </summary>
		public static UInt16 ModbusRTUCalcCRC(byte[] buffer, int bufferLength)
		{
			UInt16 result = 0xFFFF;
			for (UInt16 byteIndex = 0; byteIndex < bufferLength; byteIndex++)
			{
				result ^= buffer[byteIndex];
				for (UInt16 index = 8; index > 0; index--)
				{
					if ((result & 0x1) > 0)
					{
						result >>= 1;
						result ^= 0xA001;
					}
					else
						result >>= 1;
				}
			}
			return result;
		}


		// https://www.wimm-tec.com/blog/?p=212

		public static UInt16 ToUI16( byte[] data, int idx )
		{
			// Reads a big-endian register: {0x12, 0x34} at idx gives 0x12*256 + 0x34 = 0x1234. A
			// null array or fewer than two bytes from idx returns 0 instead of throwing, so a
			// short buffer cannot be told apart from a real zero.
			UInt16 result = 0;
			if ( data != null && data.Length >= (idx + 2) )
			{
				result += (UInt16)(data[idx] * 256);
				result += data[idx+1];
			}
			return result;
		}
		// https://stackoverflow.com/questions/823055/how-to-convert-an-unsigned-16-bit-number-to-two-bytes-of-data
		public static Byte[] U16ToBytes(UInt16 val)
		{
			// Splits into high byte first, the inverse of ToUI16: 0x1234 gives {0x12, 0x34}.
			UInt16 msb = (UInt16)(val / 256);
			UInt16 lsb = (UInt16)(val & 0x00FF);
			return new Byte[] { (Byte)msb, (Byte)lsb };
		}


		/// <summary>
		/// Converts between four wire bytes and the order BitConverter expects on a little-endian
		/// host. Both branches are their own inverse, so the same routine serves decoding (ToI32,
		/// ToU32, ToSingle) and encoding (the *ToBytes methods). It reads data[idx] through
		/// data[idx+3] with no length check, so a shorter array throws IndexOutOfRangeException.
		/// </summary>
		private static Byte[] FixByteOrder( byte[] data, int idx, Variation RegisterOrder )
		{
			//	http://www.csimn.com/CSI_pages/Modbus101.html

			Byte[] testPattern = new Byte[] { 0x12, 0x34, 0xAB, 0xCD };  // MSB to LSB
			Byte[] MSR_input = new Byte[] { 0xAB, 0xCD, 0x12, 0x34 };
			Byte[] LSR_input = new Byte[] { 0xCD, 0xAB, 0x34, 0x12 };
			Byte[] LSR_output = new Byte[] { 0x34, 0x12, 0xCD, 0xAB };

			Byte[] data32 = new Byte[4];

			// MSR reverses all four bytes: wire {0x12,0x34,0xAB,0xCD} becomes
			// {0xCD,0xAB,0x34,0x12}, which BitConverter reads as 0x1234ABCD.
			if (RegisterOrder == Variation.MSR)
			{
				data32[0] = data[idx + 3];
				data32[1] = data[idx + 2];
				data32[2] = data[idx + 1];
				data32[3] = data[idx + 0];
			}

			else // Variation.LSR
			{
				// LSR swaps the bytes inside each register but keeps register order:
				// {0x12,0x34,0xAB,0xCD} becomes {0x34,0x12,0xCD,0xAB}, read as 0xABCD1234.
				data32[0] = data[idx + 1];
				data32[1] = data[idx];
				data32[2] = data[idx + 3];
				data32[3] = data[idx + 2];
			}
			return data32;
		}

		public static int ToI32( byte[] data, int idx, Variation RegisterOrder )
		{
			Byte[] data32 = FixByteOrder(data, idx, RegisterOrder);
			int result = BitConverter.ToInt32(data32, 0);
			return result;
		}
		public static Byte[] I32ToBytes(int val, Variation RegisterOrder)
		{
			// GetBytes gives host order, which FixByteOrder turns into register order; on a
			// little-endian host, 0x1234ABCD with MSR yields {0x12,0x34,0xAB,0xCD}.
			Byte[] data32 = BitConverter.GetBytes(val);
			Byte[] result = FixByteOrder(data32, 0, RegisterOrder);
			return result;
		}


		/// <summary>
		/// With the defaults, the first four bytes are decoded in MSR order.
		/// </summary>
		public static UInt32 ToU32(byte[] data, int idx = 0, Variation RegisterOrder = Variation.MSR)
		{
			Byte[] data32 = FixByteOrder(data, idx, RegisterOrder);
			UInt32 result = BitConverter.ToUInt32(data32, 0);
			return result;
		}
		public static Byte[] U32ToBytes(UInt32 val, Variation RegisterOrder = Variation.MSR)
		{
			Byte[] data32 = BitConverter.GetBytes(val);
			Byte[] result = FixByteOrder(data32, 0, RegisterOrder);
			return result;
		}



		/// <summary>
		/// Reinterprets the same four bytes as an IEEE single, so register order matters just as
		/// for integers; a mismatched Variation yields a different value rather than an error.
		/// </summary>
		public static float ToSingle(byte[] data, int idx = 0, Variation RegisterOrder = Variation.MSR)
		{
			Byte[] data32 = FixByteOrder(data, idx, RegisterOrder);
			float result = BitConverter.ToSingle(data32, 0);
			return result;
		}
		public static Byte[] SingleToBytes(float val, Variation RegisterOrder = Variation.MSR)
		{
			Byte[] data32 = BitConverter.GetBytes(val);
			Byte[] result = FixByteOrder(data32, 0, RegisterOrder);
			return result;
		}


		/// <summary>
		/// Writes 0x1234 and 0xABCD into a fresh AddressMap, reads holding registers back from
		/// address 0, and logs both decodings. If the registers come back as 12-34-AB-CD, MSR
		/// UINT32 logs 305441741 (0x1234ABCD) and LSR logs 2882343476 (0xABCD1234).
		/// </summary>
		public static string Proof_32Bits()
		{
			string strLog = "";
			LoadBankUI.ModbusServer.AddressMap map = new LoadBankUI.ModbusServer.AddressMap();
			Byte[] ary32;

			map.WriteRegister(0, (UInt16)0x1234);
			map.WriteRegister(1, (UInt16)0xABCD);
			map.WriteValueMSR(2, (UInt32)0x1234ABCD);

			map.GetHoldingRegisters(0, 2, out ary32);
			strLog += "Start: [" + BitConverter.ToString(ary32) + "]\r\n";

			// FLOATs
			float t1 = Modbus.ToSingle(ary32, 0, Variation.MSR);
			float t2 = Modbus.ToSingle(ary32, 0, Variation.LSR);
			strLog += "MSR FLOAT: " + t1.ToString() + "\r\n";
			strLog += "LSR FLOAT: " + t2.ToString() + "\r\n";

			// UINT32
			UInt32 u1 = Modbus.ToU32(ary32, 0, Variation.MSR);
			UInt32 u2 = Modbus.ToU32(ary32, 0, Variation.LSR);
			strLog += "MSR UINT32: " + u1.ToString() + "\r\n";
			strLog += "LSR UINT32: " + u2.ToString() + "\r\n";

			return strLog;
		}
		
		/// <summary>
		/// Round-trips val through both encodings. M2M and L2L decode with the same order used to
		/// encode and return val, while M2L and L2M show the value produced when the orders are
		/// mismatched.
		/// </summary>
		public static string ProofSingle(float val)
		{
			string strLog = "";
			strLog += "Start: " + val.ToString() + "\r\n";

			Byte[] dataToMSR = SingleToBytes(val, Variation.MSR);
			Byte[] dataToLSR = SingleToBytes(val, Variation.LSR);

			strLog += "MSR[]: " + BitConverter.ToString(dataToMSR) + "\r\n";
			strLog += "LSR[]: " + BitConverter.ToString(dataToLSR) + "\r\n";

			float m2l = ToSingle(dataToMSR, 0, Variation.LSR);
			float m2m = ToSingle(dataToMSR, 0, Variation.MSR);
			float l2l = ToSingle(dataToLSR, 0, Variation.LSR);
			float l2m = ToSingle(dataToLSR, 0, Variation.MSR);
			strLog += "M2L: " + m2l.ToString() + "\r\n";
			strLog += "M2M: " + m2m.ToString() + "\r\n";
			strLog += "L2L: " + l2l.ToString() + "\r\n";
			strLog += "L2M: " + l2m.ToString() + "\r\n";

			return strLog;
		}
		/// <summary>
		/// Same round trip as ProofSingle, for UInt32: with val 0x1234ABCD, both mismatched decodes
		/// give 0xABCD1234.
		/// </summary>
		public static string ProofUInt32( UInt32 val)
		{
			string strLog = "";
			strLog += "Start: " + val.ToString() + "\r\n";

			Byte[] dataToMSR = U32ToBytes(val, Variation.MSR);
			Byte[] dataToLSR = U32ToBytes(val, Variation.LSR);

			strLog += "MSR[]: " + BitConverter.ToString(dataToMSR) + "\r\n";
			strLog += "LSR[]: " + BitConverter.ToString(dataToLSR) + "\r\n";

			uint m2l = ToU32(dataToMSR, 0, Variation.LSR);
			uint m2m = ToU32(dataToMSR, 0, Variation.MSR);
			uint l2l = ToU32(dataToLSR, 0, Variation.LSR);
			uint l2m = ToU32(dataToLSR, 0, Variation.MSR);
			strLog += "M2L: " + m2l.ToString() + "\r\n";
			strLog += "M2M: " + m2m.ToString() + "\r\n";
			strLog += "L2L: " + l2l.ToString() + "\r\n";
			strLog += "L2M: " + l2m.ToString() + "\r\n";

			return strLog;
		}
	}


	// https://en.wikipedia.org/wiki/Modbus#Modbus_TCP/IP_or_Ethernet
	public class ModbusTCP : Modbus
	{
		/// <summary>
		/// Size of the MBAP header (transaction ID, protocol, length, unit); ParseBytes rejects
		/// anything shorter.
		/// </summary>
		public const int MinSize = 7;

		// ModbusTCP.Header = TID (2 BYTES), PID (2BYTES = 0 ALWAYS), LENGTH (2 BYTES) UID (1 BYTE)
		public UInt16 TransactionID = 0;
		public UInt16 Protocol = 0;
		/// <summary>
		/// Counts the unit byte plus Message, so it should equal 1 + Message.Length; ToBytes sends
		/// it as stored without recomputing it.
		/// </summary>
		public UInt16 Length = 0;
		public Byte UnitAddress = 1;
		public Byte[] Message = new Byte[0];


		/// <summary>
		/// Writes the header fields big-endian in wire order, then Message as is. Example: TID 1,
		/// Protocol 0, Length 6, unit 1 and a 5-byte read request give 00 01 00 00 00 06 01
		/// followed by those 5 bytes.
		/// </summary>
		public override byte[] ToBytes()
		{
			List<Byte> allbytes = new List<byte>();
			allbytes.AddRange(ModbusTCP.U16ToBytes(this.TransactionID));
			allbytes.AddRange(ModbusTCP.U16ToBytes(this.Protocol));
			allbytes.AddRange(ModbusTCP.U16ToBytes(this.Length));
			allbytes.Add(this.UnitAddress);
			allbytes.AddRange(this.Message);
			return allbytes.ToArray();
		}


		/// <summary>
		/// Fills the header from payload at startindex and copies Length-1 message bytes. Returns
		/// false when fewer than 7 bytes are present, or when Length promises more bytes than the
		/// buffer holds; in that case the header fields are already overwritten but Message keeps
		/// its old value. A Length of 0 or 1 also leaves Message unchanged and returns true.
		/// </summary>
		public bool ParseBytes(byte[] payload, int startindex = 0)
		{
			bool ok = false;
			if (payload != null && payload.Length >= startindex + ModbusTCP.MinSize)
			{
				ok = true;
				int index = startindex;

				// 2 = TransactionID, 2 = Protocol reserved, 2 = Length, 1 = UnitAddress
				TransactionID = Modbus.ToUI16(payload, index);
				index += 2;

				Protocol = Modbus.ToUI16(payload, index);
				index += 2;

				// Length = length of the message that follows and includes UnitAddress
				Length = Modbus.ToUI16(payload, index);
				index += 2;

				UnitAddress = payload[index];
				index++;

				if (Length > 1)
				{
					// Length-1 is the length of the message.
					int dataLen = Length - 1;
					if (dataLen + index <= payload.Length)
					{
						Message = new byte[dataLen];
						Array.Copy(payload, index, Message, 0, Message.Length);
					}
					else
					{
						ok = false;
					}
				}
			}
			return ok;
		}

		/// <summary>
		/// Returns null when there is no message; RequestPDU.Parse also returns null for function
		/// codes it does not handle.
		/// </summary>
		public RequestPDU ParseMessageAsRequest()
		{
			RequestPDU pdu = null;
			if (Message.Length > 0)
			{
				pdu = RequestPDU.Parse(Message, 0);
			}
			return pdu;
		}


		/// <summary>
		/// Builds an exception reply that echoes transaction, protocol and unit; its PDU is the
		/// request's function code with bit 0x80 set, plus ec. Example: a read-holding request
		/// (0x03) with IllegalDataAddress gives {0x83, 0x02}. An empty Message uses function code
		/// 0, giving 0x80.
		/// </summary>
		public ModbusTCP ToErrorResponse(ExceptionCode ec)
		{
			// request sent malformed function code

			ModbusTCP res = new ModbusTCP();
			res.TransactionID = this.TransactionID;
			res.Protocol = this.Protocol;
			res.Length = 3;  // UNIT ADDRESS + FUNCTION CODE + EXCEPTION CODE

			res.UnitAddress = this.UnitAddress;
			Byte msgsrc = Message.Length == 0 ? (byte)0 : Message[0];
			res.Message = ModbusTCP.CreateErrorPDU((FunctionCode)msgsrc, ec);
			return res;
		}


		/// <summary>
		/// Echoes the request header and derives Length from the serialized PDU, so a 7-byte PDU
		/// gives Length 8.
		/// </summary>
		public ModbusTCP ToResponse(ResponsePDU PDU)
		{
			ModbusTCP res = new ModbusTCP();
			res.TransactionID = this.TransactionID;
			res.Protocol = this.Protocol;
			res.UnitAddress = this.UnitAddress;
			res.Message = PDU.ToBytes();
			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}


		public static byte[] CreateErrorPDU(FunctionCode CMD, ExceptionCode ec)
		{
			Byte b1 = (byte)((Byte)0x80 | (Byte)CMD);  // 0x80 indicates an error is being generated
			Byte b2 = (byte)ec;
			return new Byte[] { b1, b2 };
		}



		
		/// <summary>
		/// Message is function 3, a one-byte byte count, then msgdata: four data bytes give Message
		/// {0x03, 0x04, ...} and Length 7. The count is cast to a byte, so msgdata is expected to
		/// stay at 255 bytes or fewer.
		/// </summary>
		public static ModbusTCP CreateHoldingRegisterResponse(UInt16 TransactionID, Byte DeviceAddress, byte[] msgdata)
		{
			List<byte> data = new List<byte>();
			data.Add((byte)FunctionCode.READ_HOLDING_REGISTERS);  // respond with holding registers / output registers
			data.Add((byte)msgdata.Length);  // byte count
			data.AddRange(msgdata);

			ModbusTCP res = new ModbusTCP();
			res.TransactionID = TransactionID;
			res.Protocol = 0;
			res.UnitAddress = DeviceAddress;
			res.Message = data.ToArray();
			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}
		/// <summary>
		/// Same layout as CreateHoldingRegisterResponse, with function code 4.
		/// </summary>
		public static ModbusTCP CreateInputRegisterResponse(UInt16 TransactionID, Byte DeviceAddress, byte[] msgdata)
		{
			List<byte> data = new List<byte>();
			data.Add((byte)FunctionCode.READ_INPUT_REGISTERS);  // respond with input registers
			data.Add((byte)msgdata.Length);  // byte count
			data.AddRange(msgdata);

			ModbusTCP res = new ModbusTCP();
			res.TransactionID = TransactionID;
			res.Protocol = 0;
			res.UnitAddress = DeviceAddress;
			res.Message = data.ToArray();
			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}



		/// <summary>
		/// The write reply echoes only the request's start address and register count, giving a
		/// 5-byte PDU and Length 6; the written data is not repeated.
		/// </summary>
		public static ModbusTCP CreateWriteRegisterResponse(UInt16 TransactionID, Byte DeviceAddress, WriteMultipleRequestPDU reqPDU)
		{
			WriteMultipleResponsePDU writeData = new WriteMultipleResponsePDU(
				reqPDU.Address, reqPDU.Count );
			ModbusTCP res = new ModbusTCP();
			res.TransactionID = TransactionID;
			res.Protocol = 0;
			res.UnitAddress = DeviceAddress;
			res.Message = writeData.ToBytes();
			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}




		/// <summary>
		/// Wraps a request PDU for sending with Protocol fixed at 0; a 5-byte read request gives
		/// Length 6.
		/// </summary>
		public static ModbusTCP CreateReadHoldingRequest(UInt16 TransactionID, Byte DeviceAddress, ReadHoldingRequestPDU reqPDU)
		{
			ModbusTCP res = new ModbusTCP();
			res.TransactionID = TransactionID;
			res.Protocol = 0;
			res.UnitAddress = DeviceAddress;
			res.Message = reqPDU.ToBytes();

			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}


		/// <summary>
		/// With N data bytes the write PDU is 6 + N bytes long, so Length is 7 + N.
		/// </summary>
		public static ModbusTCP CreateWriteMultipleRequest(UInt16 TransactionID, Byte DeviceAddress, WriteMultipleRequestPDU reqPDU)
		{
			ModbusTCP res = new ModbusTCP();
			res.TransactionID = TransactionID;
			res.Protocol = 0;
			res.UnitAddress = DeviceAddress;
			res.Message = reqPDU.ToBytes();

			res.Length = (UInt16)(1 + res.Message.Length);
			return res;
		}
	}

	#endregion
}
