using LoadBankUI.ModbusServer;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.Modbus;
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using Velterex.SigmaAPI;

namespace LoadBankUI
{
    public partial class MainForm
    {
        #region Modbus Server
        /// <summary>
        /// The registers the Modbus server answers from. Every map is written to both banks, so a
        /// client reads the same values as holding (4xxxx) or input (3xxxx) registers.
        /// </summary>
        private static AddressMap MBMap = new AddressMap();

        /// <summary>Creates Program.MBTCP, hooks its request handler and starts it when SettingsHandler.ModbusServer.TCPServerOnStartup.</summary>
        public static void StartModbusServer()
        {
            if (SettingsHandler.ModbusServer.TCPServerOnStartup)
            {
                Program.MBTCP = new ModbusTCPServer(Program.UIContext, IPAddress.Any, SettingsHandler.ModbusServer.ServerPort);
                Program.MBTCP.ModbusRequest += Global_MTCPRequestQueryServer_FuncCodeEvent;
                Program.MBTCP.Start();
            }
        }

        /// <summary>Signals Program.MBTCP to stop without waiting, as fits the window closing: its threads close their sockets themselves.</summary>
        public static void StopModbusServer()
        {
            if (Program.MBTCP != null)
            {
                Program.MBTCP.ModbusRequest -= Global_MTCPRequestQueryServer_FuncCodeEvent;
                Program.MBTCP.QuickStopNoWait();
                Program.MBTCP = null;
            }
        }

        /// <summary>
        /// Answers one request on the socket it came from, with the maps freshly filled: reads of
        /// holding and input registers, writes of holding registers (a write into the SetupMap
        /// goes on to SettingsHandler.ModbusServer). An address past the bank gets the map's own
        /// exception code, any other function Illegal_Function.
        /// </summary>
        private static void Global_MTCPRequestQueryServer_FuncCodeEvent(object sender, ModbusRequestEventArgs e)
        {
            ModbusTCP mtcp = e.MTCP;
            ModbusTCP res;
            ExceptionCode ec;
            byte[] data;

            lock (MBMap)
            {
                FillModbusMaps();

                if (e.TheRequest is ReadHoldingRequestPDU rh && rh.isGood())
                {
                    ec = MBMap.GetHoldingRegisters(rh.Address, rh.Count, out data);
                    res = (ec == ExceptionCode.Acknowledge) ? ModbusTCP.CreateHoldingRegisterResponse(mtcp.TransactionID, mtcp.UnitAddress, data) : mtcp.ToErrorResponse(ec);
                }
                else if (e.TheRequest is ReadInputRequestPDU ri && ri.isGood())
                {
                    ec = MBMap.GetInputRegisters(ri.Address, ri.Count, out data);
                    res = (ec == ExceptionCode.Acknowledge) ? ModbusTCP.CreateInputRegisterResponse(mtcp.TransactionID, mtcp.UnitAddress, data) : mtcp.ToErrorResponse(ec);
                }
                else if (e.TheRequest is WriteMultipleRequestPDU wm && wm.isGood())
                {
                    ec = MBMap.WriteRegister(wm.Address, wm.Bytes.ToArray());
                    if (wm.Address < SetupMap.Address + SetupMap.TheByteCount / 2 && wm.Address + wm.Count > SetupMap.Address) SetupMapToSettings();
                    res = (ec == ExceptionCode.Acknowledge) ? ModbusTCP.CreateWriteRegisterResponse(mtcp.TransactionID, mtcp.UnitAddress, wm) : mtcp.ToErrorResponse(ec);
                }
                else
                {
                    res = mtcp.ToErrorResponse(ExceptionCode.Illegal_Function);
                }
            }

            try
            {
                e.WhoFrom.Send(res.ToBytes());
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // The client left before its answer (the request is answered on the UI thread).
            }
        }

        /// <summary>
        /// Basic info and setup from the program and its settings, one IndividualValuesMap per
        /// active unit from register 200 on (slots left over from units gone are zeroed), and the
        /// totals: capacity from the groups, readings summed over the connected units.
        /// </summary>
        private static void FillModbusMaps()
        {
            BasicInfoMap bim = new BasicInfoMap()
            {
                UIVersion = Program.vUI.ToString(),
                ModbusMapVersion = Program.MODBUS_MAP_VERSION,
                PCDateTime = DateTime.UtcNow,
                Uptime = (uint)(DateTime.Now - Program.StartupTime).TotalSeconds,
            };
            PutModbusMap(BasicInfoMap.Address, bim.ToBytes());

            SetupMap sm = new SetupMap()
            {
                RatedVoltage = SettingsHandler.ModbusServer.User_RatedVoltage,
                Frequency = SettingsHandler.ModbusServer.User_Frequency,
                MaxAllowedKW = SettingsHandler.ModbusServer.User_MaxAllowedKW,
                MaxAllowedKVAR = SettingsHandler.ModbusServer.User_MaxAllowedKVAR,
            };
            PutModbusMap(SetupMap.Address, sm.ToBytes());

            TotalPowerValuesMap tpvm = new TotalPowerValuesMap();
            foreach (DataRow dr in Nodes.Groups.GetGroups().Copy().Rows)
            {
                Nodes.Groups.GroupObject go = new Nodes.Groups.GroupObject(dr);
                if (!double.IsNaN(go.MaxKW)) tpvm.CapacityKW += (float)go.MaxKW;
                if (!double.IsNaN(go.MaxKVAR)) tpvm.CapacityKVAR += (float)go.MaxKVAR;
            }

            PutModbusMap(IndividualValuesMap.Address, new byte[AddressMap.RegisterBank_SizeBytes - IndividualValuesMap.Address * 2]);
            aTCPThread[] units = Nodes.LoadBanks.GetActiveConnections();
            for (int i = 0; i < units.Length; i++)
            {
                IndividualValuesMap ivm = new IndividualValuesMap();
                if (units[i] is LoadbankTCPThreadConnection lttc) ivm.SetFrom(lttc);
                else ivm.SetFrom(units[i] as SigmaTCPThreadConnection);
                PutModbusMap((ushort)(IndividualValuesMap.Address + i * IndividualValuesMap.TheByteCount / 2), ivm.ToBytes());

                // SetFrom marks a unit that is not connected with a model of UInt32.MaxValue
                if (ivm.ModelOrTypeOrWhatever != UInt32.MaxValue)
                {
                    tpvm.ConnectedUnits++;
                    tpvm.AverageVoltage += ivm.Volts;
                    tpvm.AverageFrequency += ivm.Hz;
                    tpvm.TotalCurrent += ivm.Amps;
                    tpvm.TotalKW += ivm.Watts / 1000f;
                    tpvm.TotalKVAR += ivm.VARs / 1000f;
                    tpvm.TotalAlarmState |= ivm.Alarms;
                    if (ivm.Alarms != 0) tpvm.UnitsInAlarm++;
                }
            }
            if (tpvm.ConnectedUnits > 0)
            {
                tpvm.AverageVoltage /= tpvm.ConnectedUnits;
                tpvm.AverageFrequency /= tpvm.ConnectedUnits;
            }
            tpvm.TotalKVA = (float)Math.Sqrt(tpvm.TotalKW * tpvm.TotalKW + tpvm.TotalKVAR * tpvm.TotalKVAR);
            PutModbusMap(TotalPowerValuesMap.Address, tpvm.ToBytes());
        }

        private static void PutModbusMap(ushort Addy, byte[] mapBytes)
        {
            MBMap.WriteRegister(Addy, mapBytes);
            MBMap.WriteRORegister(Addy, mapBytes);
        }

        /// <summary>Takes the SetupMap as a client wrote it into the holding registers into SettingsHandler.ModbusServer.</summary>
        private static void SetupMapToSettings()
        {
            SetupMap sm = new SetupMap();
            sm.ParseBytes(MBMap.GetDataBytes4k(SetupMap.Address, SetupMap.TheByteCount));

            SettingsHandler.ModbusServer.User_AssignedID = sm.UserAssignedID;
            SettingsHandler.ModbusServer.User_RatedVoltage = sm.RatedVoltage;
            SettingsHandler.ModbusServer.User_Frequency = sm.Frequency;
            SettingsHandler.ModbusServer.User_MaxAllowedKW = sm.MaxAllowedKW;
            SettingsHandler.ModbusServer.User_MaxAllowedKVAR = sm.MaxAllowedKVAR;
            SettingsHandler.ModbusServer.iLoadSharingAlgorithm = sm.LoadSharingAlgorithm;
        }
        #endregion
    }
}
