/*
 * Imitates a Sigma gateway with one load bank: a set load applies at once on the write, and its
 * readings are computed from that load and the bus volts rather than measured.
 */
using System;
using System.Linq;
using System.Net;
using LoadBankUI.ModbusServer;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.Modbus;
using Velterex.SigmaAPI;
using STTC = Velterex.SigmaAPI.SigmaTCPThreadConnection;

namespace DeviceStandIn
{
    /// <summary>
    /// A Sigma gateway on SigmaTCPThreadConnection.MODBUS_PORT, driving one load bank. The
    /// program's own Modbus TCP server serves its holding registers, laid out as the program's
    /// driver reads them; its identity comes from its address, its tap and load are what it was
    /// last sent, a load rejection zeroes the load, and its readings follow the load as the bus
    /// voltage draws it.
    /// </summary>
    internal sealed class SigmaGateway
    {
        /// <summary>
        /// The capacity and step readings are these fixed figures, whatever load is set.
        /// </summary>
        const double CAPACITY_W = 500e3, CAPACITY_VAR = 375e3, STEP_W = 5e3, STEP_VAR = 5e3;

        [Option("sigma")]
        static void AddSigma(string ip)
        {
            new SigmaGateway(IPAddress.Parse(ip));
        }

        readonly AddressMap Map = new AddressMap();

        SigmaGateway(IPAddress ip)
        {
            byte[] b = ip.GetAddressBytes();
            Map.WriteRegister(STTC.REG_SERIAL, ByteManip.StringToFixedSizeByteArray("SG" + b[2].ToString("D3") + b[3].ToString("D3"), STTC.TEXT_BYTES));
            Map.WriteRegister(STTC.REG_VERSION, ByteManip.StringToFixedSizeByteArray("2.4.1", STTC.TEXT_BYTES));
            Map.WriteRegister(STTC.REG_MAC, new byte[] { 0x02, 0x01, b[0], b[1], b[2], b[3] });
            Map.WriteRegister(STTC.REG_LOADBANK_COUNT, 1);
            Map.WriteRegister(STTC.REG_PRIMARY_MODEL, ByteManip.StringToFixedSizeByteArray("SLB500", STTC.TEXT_BYTES));
            Map.WriteValueMSR(STTC.REG_NOMINAL, (float)Program.BusVolts);
            Map.WriteValueMSR(STTC.REG_NOMINAL + 2, 60f);
            Map.WriteValueMSR(STTC.REG_STATUS, (uint)(SigmaStatusFlags.ManualLocal | SigmaStatusFlags.MasterPower));
            UpdateReadings();

            ModbusTCPServer server = new ModbusTCPServer(null, ip, STTC.MODBUS_PORT);
            server.ModbusRequest += Answer;
            server.Start();
            if (!server.AmIRunning())
            {
                throw new InvalidOperationException("port " + STTC.MODBUS_PORT + " of " + ip + " is taken");
            }
            Console.WriteLine("listening " + ip + ":" + STTC.MODBUS_PORT);
        }

        void Answer(object sender, ModbusRequestEventArgs e)
        {
            ModbusTCP res;
            lock (Map)
            {
                byte[] data;
                if (e.TheRequest is ReadHoldingRequestPDU rh && rh.isGood())
                {
                    ExceptionCode ec = Map.GetHoldingRegisters(rh.Address, rh.Count, out data);
                    res = (ec == ExceptionCode.Acknowledge) ? ModbusTCP.CreateHoldingRegisterResponse(e.MTCP.TransactionID, e.MTCP.UnitAddress, data) : e.MTCP.ToErrorResponse(ec);
                }
                else if (e.TheRequest is WriteMultipleRequestPDU wm && wm.isGood())
                {
                    Map.WriteRegister(wm.Address, wm.Bytes.ToArray());
                    Map.GetHoldingRegisters(STTC.REG_REJECT_LOAD, 1, out data);
                    if (data[1] != 0)
                    {
                        Map.WriteRegister(STTC.REG_SET_LOAD, new byte[2 * (STTC.REG_REJECT_LOAD + 1 - STTC.REG_SET_LOAD)]);
                    }
                    UpdateReadings();
                    res = ModbusTCP.CreateWriteRegisterResponse(e.MTCP.TransactionID, e.MTCP.UnitAddress, wm);
                }
                else
                {
                    res = e.MTCP.ToErrorResponse(ExceptionCode.Illegal_Function);
                }
            }
            e.WhoFrom.Send(res.ToBytes());
        }

        /// <summary>
        /// The load set (kW, inductive and capacitive kVAR) is applied at the tap; the bus voltage
        /// draws it.
        /// </summary>
        void UpdateReadings()
        {
            float volts, hz, kw, kvar, kvarCap;
            Map.ReadValueMSR(STTC.REG_NOMINAL, out volts);
            Map.ReadValueMSR(STTC.REG_NOMINAL + 2, out hz);
            Map.ReadValueMSR(STTC.REG_SET_LOAD, out kw);
            Map.ReadValueMSR(STTC.REG_SET_LOAD + 2, out kvar);
            Map.ReadValueMSR(STTC.REG_SET_LOAD + 4, out kvarCap);
            PowerTriangle applied = PowerTriangle.CreateFromWAndVAR(volts, hz, kw * 1e3, (kvar - kvarCap) * 1e3);
            PowerTriangle drawn = applied.DerateValues(Program.BusVolts);
            double amps = drawn.SystemAmps;
            double[] readings =
            {
                Program.BusVolts, Program.BusVolts, Program.BusVolts, amps, amps, amps, drawn.W, drawn.VAR, hz,
                CAPACITY_W, CAPACITY_VAR, 0, STEP_W, STEP_VAR, 0, applied.W, applied.VAR,
            };
            for (int i = 0; i < readings.Length; i++)
            {
                Map.WriteValueMSR((ushort)(STTC.REG_READINGS + 2 * i), (float)readings[i]);
            }
        }
    }
}
