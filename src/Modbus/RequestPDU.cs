using System;
using System.Collections.Generic;

namespace NorvoRo.Modbus
{
	public abstract class RequestPDU : Modbus
	{
		// preferred usage:   build an instance one way or the other...
		//		* CMD parameter of ctor,  or initializer syntax.
		//		* Parse() then call ToBytes()  for transmission

		public FunctionCode CMD = (FunctionCode)0;

		/// <summary>
		/// Dispatches on the function code byte and returns null for unsupported codes. data must
		/// have at least StartingIndex + 1 bytes, or the first read throws. For function 43, only
		/// the ReadDeviceID MEI type is accepted.
		/// </summary>
		public static RequestPDU Parse(byte[] data, int StartingIndex)
		{
			RequestPDU retval = null;
			FunctionCode functionCode = (FunctionCode)data[StartingIndex];

			MEITypeEnum meiType = (MEITypeEnum)
				(data.Length > StartingIndex + 1 ? data[StartingIndex + 1] : 0);

			switch (functionCode)
			{
				case FunctionCode.READ_COILS:
					retval = new ReadCoilsRequestPDU(data, StartingIndex);
					break;
				case FunctionCode.READ_DISCRETE_INPUTS:
					retval = new ReadDiscreteRequestPDU(data, StartingIndex);
					break;
				case FunctionCode.READ_HOLDING_REGISTERS:
					retval = new ReadHoldingRequestPDU(data, StartingIndex);
					break;
				case FunctionCode.READ_INPUT_REGISTERS:
					retval = new ReadInputRequestPDU(data, StartingIndex);
					break;
				case FunctionCode.PRESET_MULTIPLE_REGISTERS:
					retval = new WriteMultipleRequestPDU(data, StartingIndex);
					break;
				case FunctionCode.Encapsulated_Interface_Transport:
					if (meiType == MEITypeEnum.ReadDeviceID)
					{
						// The MEI request is parsed with the read-device-identification layout.
						retval = new ReadDeviceIDPDU(data, StartingIndex);
					}
					break;
				default:
					// nothing
					break;
			}

			return retval;
		}

		protected RequestPDU()
		{
		}
	}


	public abstract class RequestSimplePDU : RequestPDU
	{
		// USED BY:
		//	READ_COILS=1,  READ_DISCRETE=2,  READ_HOLDING_REGISTERS=3,  READ_INPUT_REGISTERS=4
		//	< FunctionCode CMD, UInt16 Address, UInt16 Count>

		public UInt16 Address = 0;
		public UInt16 Count = 0;


		public RequestSimplePDU()
		{   // so Initializer syntax can be used by child classes
		}

		/// <summary>
		/// Layout: FC(1) Addr(2) Count(2), all big-endian. Fewer than 5 bytes leaves every field at
		/// its default, including CMD 0.
		/// </summary>
		public RequestSimplePDU(byte[] data, int StartingIndex)
		{
			int idx = StartingIndex;
			if (data != null && data.Length >= idx + 5)
			{
				CMD = (FunctionCode)data[idx];
				idx++;

				Address = Modbus.ToUI16(data, idx);
				idx += 2;

				Count = Modbus.ToUI16(data, idx);
				idx += 2;
			}
		}

		public override Byte[] ToBytes()
		{
			List<byte> retval = new List<byte>();
			retval.Add((byte)CMD);
			retval.AddRange(Modbus.U16ToBytes(Address));
			retval.AddRange(Modbus.U16ToBytes(Count));
			return retval.ToArray();
		}

		/// <summary>
		/// Lets the handler confirm that the parsed function code matches the subclass type.
		/// </summary>
		public abstract bool isGood();
	}


	public class ReadCoilsRequestPDU : RequestSimplePDU
	{
		public override bool isGood()
		{   // valid message with the right CMD?
			return this.CMD == FunctionCode.READ_COILS;
		}

		// aliases to base class data
		public UInt16 CoilCount { get { return this.Count; } set { this.Count = value; } }

		public ReadCoilsRequestPDU()
		{   // so Initializer syntax can be used
		}


		public ReadCoilsRequestPDU(byte[] data, int StartingIndex) : base(data, StartingIndex)
		{
		}
	}

	public class ReadDiscreteRequestPDU : RequestSimplePDU
	{
		public override bool isGood()
		{   // valid message with the right CMD?
			return this.CMD == FunctionCode.READ_DISCRETE_INPUTS;
		}

		// aliases to base class data
		public UInt16 InputCount { get { return this.Count; } set { this.Count = value; } }

		public ReadDiscreteRequestPDU()
		{   // so Initializer syntax can be used
		}


		public ReadDiscreteRequestPDU(byte[] data, int StartingIndex) : base(data, StartingIndex)
		{
		}
	}


	public class ReadHoldingRequestPDU : RequestSimplePDU
	{
		public override bool isGood()
		{   // valid message with the right CMD?
			return this.CMD == FunctionCode.READ_HOLDING_REGISTERS;
		}

		// aliases to base class data
		public UInt16 RegisterCount { get { return this.Count; } set { this.Count = value; } }

		public ReadHoldingRequestPDU()
		{   // so Initializer syntax can be used
		}


		public ReadHoldingRequestPDU(byte[] data, int StartingIndex) : base(data, StartingIndex)
		{
		}
	}



	public class ReadInputRequestPDU : RequestSimplePDU
	{
		public override bool isGood()
		{   // valid message with the right CMD?
			return this.CMD == FunctionCode.READ_INPUT_REGISTERS;
		}

		// aliases to base class data
		public UInt16 RegisterCount { get { return this.Count; } set { this.Count = value; } }

		public ReadInputRequestPDU()
		{   // so Initializer syntax can be used
		}


		public ReadInputRequestPDU(byte[] data, int StartingIndex) : base(data, StartingIndex)
		{
		}
	}



	public class WriteMultipleRequestPDU : RequestPDU
	{
		public bool isGood() { return this.CMD == FunctionCode.PRESET_MULTIPLE_REGISTERS; }

		public UInt16 Address = 0;
		public UInt16 Count = 0;
		public Byte ByteCount = 0;
		public List<Byte> Bytes = new List<byte>();

		public WriteMultipleRequestPDU()
		{   // so Initializer syntax can be used
		}


		/// <summary>
		/// Layout: FC Addr Count ByteCount Data. The data is only copied when all ByteCount bytes
		/// are present, otherwise Bytes stays empty. ByteCount is not checked against Count*2.
		/// </summary>
		public WriteMultipleRequestPDU(byte[] data, int StartingIndex)
		{
			int idx = StartingIndex;
			if (data != null && data.Length >= idx + 5)
			{
				CMD = (FunctionCode)data[idx]; idx++;
				Address = Modbus.ToUI16(data, idx); idx += 2;
				Count = Modbus.ToUI16(data, idx); idx += 2;
				ByteCount = data[idx]; idx++;

				if (ByteCount > 0 && (data.Length >= idx + ByteCount))
				{
					Byte[] otherdata = new byte[ByteCount];
					Array.Copy(data, idx, otherdata, 0, otherdata.Length);
					Bytes.Clear();
					Bytes.AddRange(otherdata);
				}
			}
		}

		public override Byte[] ToBytes()
		{
			List<byte> retval = new List<byte>();

			retval.Add((byte)CMD);
			retval.AddRange(Modbus.U16ToBytes(Address));
			retval.AddRange(Modbus.U16ToBytes(Count));
			retval.Add(ByteCount);
			retval.AddRange(Bytes);

			return retval.ToArray();
		}
	}


	public class ReadDeviceIDPDU : RequestPDU
	{
		public bool isGood() { return this.CMD == FunctionCode.Encapsulated_Interface_Transport; }

		public Byte MEIType = (byte)MEITypeEnum.ReadDeviceID;
		public Byte ReadDeviceIDCode = 0;
		public Byte ObjedctID = 0;

		public ReadDeviceIDPDU()
		{   // so Initializer syntax can be used
		}


		/// <summary>
		/// Needs 4 bytes: FC, MEI type, read code, object id.
		/// </summary>
		public ReadDeviceIDPDU(byte[] data, int StartingIndex)
		{
			int idx = StartingIndex;
			if (data != null && data.Length >= idx + 4)
			{
				CMD = (FunctionCode)data[idx]; idx++;
				MEIType = data[idx]; idx++;

				// ReadDeviceIDCode :   01 read basic objects starting at Object Id
				//   02 read regular objects from id
				//   03 read extended start from id
				// 04 request single object based on Object ID.

				// 00 Product Manufacturer Name, ASCII
				// 01 Product Code, ASCII
				// 02 Major minor revision, ASCII
				// 03 Vendor URL
				// 04 Product Name ASCII
				// 05 Model Name ASCII
				// 06 User Application Name ASCII
				// 07 Stat-0x7F reserved for definition
				// 08 RESERVED EXTENDED ID
				//	80-0xFF category specific definition

				ReadDeviceIDCode = data[idx]; idx++;
				ObjedctID = data[idx]; idx++;
			}
		}

		public override Byte[] ToBytes()
		{
			List<byte> retval = new List<byte>();
			retval.Add((byte)CMD);
			retval.Add(MEIType);
			retval.Add(ReadDeviceIDCode);
			retval.Add(ObjedctID);

			return retval.ToArray();
		}
	}
}
