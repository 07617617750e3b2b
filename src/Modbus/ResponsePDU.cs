/*
 * Defines reply PDUs. WriteMultipleResponsePDU carries function code 16 and serializes it followed
 * by the big-endian start address and register count; ModbusTCP.CreateWriteRegisterResponse puts
 * this five-byte PDU in a frame.
 */
using System;
using System.Collections.Generic;

namespace NorvoRo.Modbus
{
	public abstract class ResponsePDU : Modbus
	{
		public FunctionCode CMD = (FunctionCode)0;

		protected ResponsePDU()
		{ }
	}


	public class WriteMultipleResponsePDU : ResponsePDU
	{
		public UInt16 Address = 0;
		public UInt16 Count = 0;

		public WriteMultipleResponsePDU()
		{
			this.CMD = FunctionCode.PRESET_MULTIPLE_REGISTERS;
		}

		public WriteMultipleResponsePDU(UInt16 Address, UInt16 Count)
		{
			this.CMD = FunctionCode.PRESET_MULTIPLE_REGISTERS;
			this.Address = Address;
			this.Count = Count;
		}

		/// <summary>
		/// Address 0x0010 and Count 2 give {0x10, 0x00, 0x10, 0x00, 0x02}.
		/// </summary>
		public override Byte[] ToBytes()
		{
			List<byte> retval = new List<byte>();
			retval.Add((byte)CMD);
			retval.AddRange(Modbus.U16ToBytes(Address));
			retval.AddRange(Modbus.U16ToBytes(Count));
			return retval.ToArray();
		}
	}
}
