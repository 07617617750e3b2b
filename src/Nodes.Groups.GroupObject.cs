/*
 * Models one load group's electrical settings and readings and picks load switches across
 * connected units to reach a KW/KVAR target. CreateStepTableCondensed builds a table with one row
 * for each unit that has no alarms. Each row holds that unit's switches, sorted largest KVA first,
 * and the method adds up the group's capacity into a StepTableResultBits. PickStepsCondensed_Both
 * then walks those rows in order and greedily sets IO bits, using WhatDoesThisMake to total what a
 * bitmap selects, and writes the chosen bits and commands back into each row. Temperature setups
 * are stored as rows of dtTemperatureSetups keyed by group name. GroupsDataToJSON reads dtGroups
 * under lock_dsGroupSettings, the same lock SetTemperatureSetupToDataTable takes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;

namespace LoadBankUI {
	public static partial class Nodes {

		public static partial class Groups {

			/// <summary>
			/// Plain holder of one group's settings and readings. NaN marks a capacity that was
			/// never set, and the GroupName "--" marks a placeholder rather than a real group.
			/// </summary>
			public class GroupObject {
				/// <summary>
				/// Only the exact default "--" counts as not real; any other name, even an empty
				/// one, passes.
				/// </summary>
				public bool	isRealGroup			{ get { return   GroupName != "--"; } }
				public bool	is240				{ get { return   VoltMode == 240; } }
				public bool	is480				{ get { return   VoltMode == 480; } }
				/// <summary>
				/// Any number, zero included, counts as a design maximum; only the NaN default
				/// means unset.
				/// </summary>
				public bool	hasDesignMaxKW		{ get { return ! double.IsNaN(DesignMaxKW); } }
				public bool	hasDesignMaxKVAR	{ get { return ! double.IsNaN(DesignMaxKVAR); } }

				/// <summary>
				/// Converts applied KW and KVAR to W and VAR (100 KW becomes 100000 W) at
				/// RatedVoltage and TapPositionFrequency. It returns single-phase amps when
				/// UseSinglePhaseMode is set and system amps otherwise.
				/// </summary>
				public double AppliedAmpsComputed {
					get {
						PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(RatedVoltage, TapPositionFrequency, AppliedKW*1000.0d, AppliedKVAR*1000.0d);
						return UseSinglePhaseMode ? pt.SinglePhaseForAmps : pt.SystemAmps;
					}
				}
				/// <summary>
				/// Same conversion as AppliedAmpsComputed, but from the measured readings.
				/// </summary>
				public double MeasuredAmpsComputed {
					get {
						PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(RatedVoltage, TapPositionFrequency,  MeasuredKW*1000.0d,  MeasuredKVAR*1000.0d);
						return UseSinglePhaseMode ? pt.SinglePhaseForAmps : pt.SystemAmps;
					}
				}
				/// <summary>
				/// Unlike the two properties above, this ignores UseSinglePhaseMode and always
				/// gives system amps. The inputs are NaN until MaxKW and MaxKVAR are set.
				/// </summary>
				public double _MaxAmps {
					get {
						PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(RatedVoltage, TapPositionFrequency, MaxKW*1000.0d, MaxKVAR*1000.0d);
						return pt.SystemAmps;
					}
				}

				/// <summary>
				/// Default placeholder name that isRealGroup rejects.
				/// </summary>
				public string	GroupName      = "--";
				/// <summary>
				/// Compared exactly against 240 and 480 by is240 and is480.
				/// </summary>
				public  double	VoltMode       = 480d;
				public  double	TapPositionFrequency = 60d;
				public  double	RatedVoltage   = 480d;	// Rated Voltage
				public  double	MaxKW          = double.NaN;	// Max KW Capacity
				public  double	MaxKVAR        = double.NaN;	// Max KVAR Capacity
				public  double	OffsetKW       = 0.0d;
				public  double	OffsetKVAR     = 0.0d;
				public  double	DesignMaxKW    = double.NaN;	// Max KW Design Capacity
				public  double	DesignMaxKVAR  = double.NaN;
				public  double	AppliedKW      = 0.0d;
				public  double	MeasuredKW     = 0.0d;
				public  double	AppliedKVAR    = 0.0d;
				public  double	MeasuredKVAR   = 0.0d;
				public  bool	UseSinglePhaseMode = false;

				public GroupObject() {}
				/// <summary>
				/// One voltage sets both VoltMode and RatedVoltage; frequency defaults to 60.
				/// </summary>
				public GroupObject(double Voltage, double Frequency=60.0d) {
					VoltMode = Voltage;
					RatedVoltage = Voltage;
					TapPositionFrequency = Frequency;
				}
				/// <summary>
				/// Columns absent from the row leave the matching fields at their defaults.
				/// </summary>
				public GroupObject(DataRow dr) { ParseRow(dr); }

				/// <summary>
				/// Copies the row's values into a detached row of a structure-only clone of its
				/// table and reads from that copy. It then deletes and disposes the copy, so the
				/// cleanup touches only the private copy. A null row leaves every default in place.
				/// </summary>
				private void ParseRow(DataRow dr2) {
					if (dr2 != null) {
						DataTable dt = dr2.Table.Clone();
						DataRow dr = dt.NewRow();
						dr.ItemArray = dr2.ItemArray;

						// GroupName, VoltMode, RatedVoltage, MaxKW and AppliedKW are required: a
						// missing column throws. The unboxing casts also throw on DBNull or on any
						// boxed type other than exactly double or string.
						GroupName	= (string)dr["GroupName"];

						VoltMode	= (double)dr["VoltMode"];
						if (dr.Table.Columns.Contains("TapPositionFrequency")) TapPositionFrequency	= (double)dr["TapPositionFrequency"];
						RatedVoltage= (double)dr["RatedVoltage"];
						MaxKW       = (double)dr["MaxKW"];
						AppliedKW   = (double)dr["AppliedKW"];
						// When both the Active and Measured columns exist, the Measured check runs
						// second and its value wins. MathMaxKW and DesignMaxKW behave the same
						// way.
						if (dr.Table.Columns.Contains("ActiveKW"  )) MeasuredKW   = (double)dr["ActiveKW"];
						if (dr.Table.Columns.Contains("MeasuredKW")) MeasuredKW   = (double)dr["MeasuredKW"];
						if (dr.Table.Columns.Contains("MaxKVAR"   )) MaxKVAR      = (double)dr["MaxKVAR"];
						if (dr.Table.Columns.Contains("AppliedKVAR")) AppliedKVAR   = (double)dr["AppliedKVAR"];
						if (dr.Table.Columns.Contains("ActiveKVAR")) MeasuredKVAR = (double)dr["ActiveKVAR"];
						if (dr.Table.Columns.Contains("MeasuredKVAR")) MeasuredKVAR = (double)dr["MeasuredKVAR"];
					
						if (dr.Table.Columns.Contains("OffsetKW"  )) OffsetKW     = (double)dr["OffsetKW"];
						if (dr.Table.Columns.Contains("OffsetKVAR")) OffsetKVAR   = (double)dr["OffsetKVAR"];
					
						if (dr.Table.Columns.Contains("MathMaxKW"   )) DesignMaxKW   = (double)dr["MathMaxKW"];
						if (dr.Table.Columns.Contains("DesignMaxKW" )) DesignMaxKW   = (double)dr["DesignMaxKW"];
						if (dr.Table.Columns.Contains("DesignMaxKVAR")) DesignMaxKVAR = (double)dr["DesignMaxKVAR"];

						if (dr.Table.Columns.Contains("UseSinglePhaseMode")) UseSinglePhaseMode = (bool)dr["UseSinglePhaseMode"];

						dr.Delete();
						dt.Clear();
						dt.Dispose();
					}
				}

				/// <summary>
				/// Copies settings and readings onto a new object. With AlsoCopyGroupName false the
				/// clone keeps "--", so its isRealGroup is false.
				/// </summary>
				public GroupObject Clone(bool AlsoCopyGroupName=true) {
					GroupObject clone = new GroupObject();
					if (AlsoCopyGroupName) clone.GroupName = GroupName;
					clone.VoltMode		= this.VoltMode;
					clone.TapPositionFrequency	= this.TapPositionFrequency;
					clone.RatedVoltage	= this.RatedVoltage;
					clone.MaxKW			= this.MaxKW;
					clone.MaxKVAR		= this.MaxKVAR;
					clone.OffsetKW		= this.OffsetKW;
					clone.OffsetKVAR	= this.OffsetKVAR;
					clone.DesignMaxKW	= this.DesignMaxKW;
					clone.AppliedKW		= this.AppliedKW;
					clone.MeasuredKW	= this.MeasuredKW;
					clone.AppliedKVAR	= this.AppliedKVAR;
					clone.MeasuredKVAR	= this.MeasuredKVAR;
					clone.UseSinglePhaseMode = this.UseSinglePhaseMode;
					return clone;
				}
			}

			/// <summary>
			/// Readiness flags for a group selection. A fresh instance has every flag false and NaN
			/// capacities, so it fails every check.
			/// </summary>
			public class SelectionResult {
				public bool	isAtLeastOneValueOk { get { return isKWValuesOK || isKVARValuesOK; } }
				/// <summary>
				/// Requires every readiness flag plus at least one usable KW or KVAR value.
				/// </summary>
				public bool	IMadeThings { get { return haveALoadBank && isTalking && isRemoteMode && isFansOn && isAlarmsOK && isAtLeastOneValueOk; } }
				/// <summary>
				/// Passing true drops the remote-mode, blower and alarm checks, leaving only the
				/// presence of a load bank, communication and one usable value.
				/// </summary>
				public bool	IMadeThingsAdjusted(bool CanISkipUnitsNotReady) {
					bool OutOfJailFreeCard = haveALoadBank && isAtLeastOneValueOk && isTalking;
					if (! CanISkipUnitsNotReady) OutOfJailFreeCard &= (isRemoteMode && isFansOn && isAlarmsOK);
					return OutOfJailFreeCard;
				}

				/// <summary>
				/// Appends a bracketed tag, followed by a space, for each failed condition, in the
				/// same order IMadeThings checks them.
				/// </summary>
				public string GetFailReason() {
					string s = "";
					if (!haveALoadBank) s += "[No loadbanks] ";
					if (!isTalking) s += "[Loadbank Disconnected] ";
					if (!isRemoteMode) s += "[Not all in Remote Mode] ";
					if (!isFansOn) s += "[Not all have blowers] ";
					if (!isAlarmsOK) s += "[Alarms] ";
					if (!isAtLeastOneValueOk) s += "[Both KW/KVAR are NaN] ";
					return s;
				}

				public PowerTriangle	Making = new PowerTriangle(0.0d, 0.0d, 0.0d, 60.0d);
				public double	GroupCapacityKW				= double.NaN;
				public double	GroupCapacityKVAR			= double.NaN;
				public bool		haveALoadBank				= false;
				public bool		isTalking					= false;
				public bool		isRemoteMode				= false;
				public bool		isFansOn					= false;
				public bool		isAlarmsOK					= false;
				public bool		isKWValuesOK				= false;
				public bool		isKVARValuesOK				= false;
			}

			/// <summary>
			/// Pairs a connection with a group and the switch bits and commands chosen for it; its
			/// fields mirror the step-table columns.
			/// </summary>
			public class LBPairing {
				public	aTCPThread	con				= null;
				public	GroupObject	theGo			= new GroupObject();
				public	uint		SwitchIO		= 0;
				public	double		ToMakeKW		= 0.0d;	// make decisions about these
				public	double		ToMakeKVAR		= 0.0d;
				public	int			cmdWatts		= 0;	// end result switches being commanded
				public	int			cmdVARs			= 0;	// end result switches being commanded
			}



			//=====================================================================================================================



			private static DataTable CreateStepTableCondensed(GroupObject theGo, List<aTCPThread> lbs, StepTableResultBits srb) {
				// A null srb is replaced by a local instance the caller never sees, so counts and
				// capacities reach the caller only when it passes a result object in.
				if (srb == null) srb = new StepTableResultBits();

				// One row per usable connection. The default of 480 V and 60 Hz stays in a row
				// when its unit reports no switch values.
				DataTable Steps = new DataTable("Choice");
				Steps.Columns.Add("Obj", typeof(aTCPThread)).DefaultValue = null;
				Steps.Columns.Add("SwitchSet", typeof(List<KeyValuePair<SoftIOBitMask, PowerTriangle>>));
				Steps.Columns.Add("IOMap", typeof(uint)).DefaultValue = 0u;
				Steps.Columns.Add("AmpLimit", typeof(uint)).DefaultValue = 0u;
				Steps.Columns.Add("ToMakeKW", typeof(double)).DefaultValue = 0.0d;
				Steps.Columns.Add("ToMakeKVAR", typeof(double)).DefaultValue = 0.0d;
				Steps.Columns.Add("cmdWatts", typeof(int)).DefaultValue = 0;
				Steps.Columns.Add("cmdVARs", typeof(int)).DefaultValue = 0;
				Steps.Columns.Add("TapPositionVoltage", typeof(double)).DefaultValue = 480.0d;
				Steps.Columns.Add("TapPositionFrequency", typeof(double)).DefaultValue = 60.0d;

				// Enum.GetValues returns values sorted by their binary magnitude. Below, switch
				// index i maps to entry i+4, so the enum needs at least four more values than any
				// unit has switches, or GetValue throws.
				Array SwitchValues = Enum.GetValues(typeof(SoftIOBitMask));

				double RatedVoltage = theGo.RatedVoltage;

				// Running totals over every accepted unit; these become the group capacity.
				double KW = 0.0d;
				double KVAR = 0.0d;

				// Null entries are skipped without being counted.
				foreach (aTCPThread lb in lbs) {
					bool HasW = false, HasVAR = false;
					if (lb != null) {
						//
						// Get an object back from the connection.
						// Every connection may have something different.
						//
						if (lb.SocketConnected) srb.CountConnected++;
						LoadbankDetails.DetailObject dettum = LoadbankDetails.GetObjectFromConnection(lb);

						// This is for the final selection table
						UInt32 AmpLimit = 0;
						List<KeyValuePair<SoftIOBitMask, PowerTriangle>> SwitchSet = new List<KeyValuePair<SoftIOBitMask, PowerTriangle>>();

						PowerTriangle[] arySwitchValues = new PowerTriangle[0];
						bool Alarms = false;
						// Only two connection classes are read. Any other aTCPThread leaves the
						// switch array empty and Alarms false, which yields a row with an empty
						// SwitchSet.
						LoadbankTCPThreadConnection ltc = lb as LoadbankTCPThreadConnection;
						if (ltc != null) {
							bool ioMaster	= ltc.LastPayload.IO		.IsSet(SoftIOBitMask.MasterPower);
							bool ioFans		= ltc.LastPayload.IO		.IsSet(SoftIOBitMask.Fans);
							bool hasAlarms	= ltc.LastPayload.Alarms	.IsSet(SoftIOBitMask.allValues);
							// A unit with master power off, blowers off or any alarm bit set is
							// marked alarmed and gets no row. The counters in the block below
							// still update for it.
							if (!ioMaster || !ioFans || hasAlarms) {
								// Was not able to poll, don't add to querying
								Alarms = true;
							}
							{
								if (!hasAlarms) srb.CountNoAlarms++;
								if (ltc.LastPayload.IO.IsSet(SoftIOBitMask.RemoteMode)) srb.CountRemoteMode++;
								if (ltc.LastPayload.IO.IsSet(SoftIOBitMask.Fans      )) srb.CountFansOn    ++;
								 
								AmpLimit = ltc.LastConfig.AmpLimit;

								// Switch ratings come from the hardware config for the unit's tap
								// position, limited to its enabled switches.
								arySwitchValues = ltc.LastHardwareConfig.GetTapPositionPowerValues(dettum.TapPositionOrVM, ltc.arySwitchEnables);
							}
						} else {
							Velterex.SigmaAPI.SigmaTCPThreadConnection sigmcon = lb as Velterex.SigmaAPI.SigmaTCPThreadConnection;
							if (sigmcon != null) {
								// For this class, any nonzero alarm word counts as an alarm. The
								// remote-mode and blower counts rise together when the ManualLocal
								// status check is true. An AmpLimit of 0 disables the amp check
								// during picking.
								Alarms = ((uint)sigmcon.LastPayload.Alarms) != 0u;
								if (!Alarms) srb.CountNoAlarms++;
								if ( sigmcon.LastPayload.StatusCheck(Velterex.SigmaAPI.SigmaStatusFlags.ManualLocal) ) {
									srb.CountRemoteMode++;
									srb.CountFansOn++;
								}
								bool MasterPower = sigmcon.LastPayload.StatusCheck(Velterex.SigmaAPI.SigmaStatusFlags.MasterPower);
								AmpLimit = 0;
								arySwitchValues = sigmcon.ProduceWattSteps();
							}
						}

						// Continue if Not Alarms
						if (!Alarms) {
							PowerTriangle [] arySwitchValues2  = arySwitchValues;
							// Switch ratings are derated to the group's rated voltage unless that
							// voltage is NaN. Capacity totals and SwitchSet use the derated
							// values.
							if (! double.IsNaN(RatedVoltage)) {
								arySwitchValues2 = aHardwareConfig.DerateSwitchValues(arySwitchValues, RatedVoltage);
							}
							
							for (int i=0; i<arySwitchValues2.Length; i++) {
								if (arySwitchValues2[i].hasW   ) HasW   = true;
								if (arySwitchValues2[i].hasVAR ) HasVAR = true;

								// Only switches with positive KVA enter the capacity totals and
								// SwitchSet, though HasW and HasVAR look at every entry.
								if (arySwitchValues2[i].KVA > 0.0d) {
									KW  += arySwitchValues2[i].KW;
									KVAR+= arySwitchValues2[i].KVAR;
									// Example: switch index 0 pairs with the fifth value returned
									// by GetValues.
									SoftIOBitMask sioNum = (SoftIOBitMask)SwitchValues.GetValue(i + 4);
									KeyValuePair<SoftIOBitMask, PowerTriangle> kvp = new KeyValuePair<SoftIOBitMask, PowerTriangle>(sioNum, arySwitchValues2[i]);
									SwitchSet.Add(kvp);
								}
							}
							// Sorts largest KVA first, so the greedy pick tries big steps before
							// small ones (50, 25, 10 KVA). List.Sort is unstable, so switches of
							// equal KVA may come in either order.
							SwitchSet.Sort(delegate(KeyValuePair<SoftIOBitMask, PowerTriangle> pair1, KeyValuePair<SoftIOBitMask, PowerTriangle> pair2) {
								return pair2.Value.KVA.CompareTo(pair1.Value.KVA);
							});

							DataRow dr = Steps.NewRow();
							dr["Obj"] = lb;
							dr["IOMap"] = 0u;
							dr["AmpLimit"] = AmpLimit;
							dr["SwitchSet"] = SwitchSet;
							// The tap voltage and frequency come from the first raw entry, before
							// derating.
							if (arySwitchValues.Length > 0) {
								dr["TapPositionVoltage"] = arySwitchValues[0].SystemVolts;
								dr["TapPositionFrequency"] = arySwitchValues[0].Frequency;
							}
							Steps.Rows.Add(dr);

							// Units with KW or KVAR steps are counted only if they were accepted.
							if (HasW) srb.Count_UnitsWithKW++;
							if (HasVAR) srb.Count_UnitsWithKVAR++;
						}
					}
				}

				srb.GroupCapacityKW = KW;
				srb.GroupCapacityKVAR = KVAR;

				return Steps;
			}

			/// <summary>
			/// Greedy pick over the rows in table order. A NaN target is treated as 0. Each row
			/// first works out apply_KW, what its stored IOMap already makes, and then rebuilds its
			/// selection from an empty bitmap. Without Shared, a row's budget is its current output
			/// plus whatever target the earlier rows left unmet. With Shared, every row aims at the
			/// full target on top of its current output.
			/// </summary>
			private static double[] PickStepsCondensed_Both(DataTable dtLoadSwitches2, double _KWToMake, double _KVARToMake, bool Shared, bool DoConsole, bool UseSinglePhase) {
				Console.WriteLine(DateTime.Now.ToString() + " ::: PickStepsCondensed_Both(" + _KWToMake.ToString() + " KW, " + _KVARToMake.ToString() + " KVAR, " + (Shared ? "Shared" : "") + ")");

				double TotalMaking_KW = 0.0d;
				double TotalMaking_KVAR = 0.0d;
				double _KW = double.IsNaN(_KWToMake) ? 0.0d : _KWToMake;
				double _KVAR = double.IsNaN(_KVARToMake) ? 0.0d : _KVARToMake;

				foreach (DataRow drow in dtLoadSwitches2.Rows) {
					aTCPThread lb = drow["Obj"] as aTCPThread;
					UInt32 IOMap = (UInt32)drow["IOMap"];
					List<KeyValuePair<SoftIOBitMask, PowerTriangle>> SwitchSet = (List<KeyValuePair<SoftIOBitMask, PowerTriangle>>)drow["SwitchSet"];
					UInt32 AmpLimit = (UInt32)drow["AmpLimit"];

					if (true) {
						UInt32 AppliedIO = 0;
						PowerTriangle ptSelect = WhatDoesThisMake(SwitchSet, IOMap);
						double apply_KW = ptSelect.KW;
						double apply_KVAR = ptSelect.KVAR;
						if (UseSinglePhase) {
							apply_KW = ptSelect.SinglePhaseForKW;
							apply_KVAR = ptSelect.SinglePhaseForKVAR;
						}

						// Example, not shared, with a 100 KW target and KW-only switches of 50, 25
						// and 10: the first row with an empty map takes all three (85 KW). The
						// next row then gets a budget of its own output plus 15.
						double _KWMake = apply_KW + (_KW - (Shared ? 0 : TotalMaking_KW));
						double _KVARMake = apply_KVAR + (_KVAR - (Shared ? 0 : TotalMaking_KVAR));

						double MakingKW = 0.0d;
						double MakingKVAR = 0.0d;
						IOMap = 0;
						foreach (KeyValuePair<SoftIOBitMask, PowerTriangle> setRow in SwitchSet) {
							SoftIOBitMask sioWhat = setRow.Key;
							PowerTriangle ptNow = setRow.Value;
							// Re-sums the switches picked so far, so the amp check sees the
							// running selection.
							PowerTriangle ptCurrently  = WhatDoesThisMake(SwitchSet, IOMap);
							if (!IOMap.IsSet(sioWhat)) {
								double ThisKW = ptNow.KW;
								double ThisKVAR = ptNow.KVAR;
								double ThisAmps = ptNow.SystemAmps;
								if (UseSinglePhase) {
									ThisKW = ptNow.SinglePhaseForKW;
									ThisKVAR = ptNow.SinglePhaseForKVAR;
									ThisAmps = ptNow.SinglePhaseForAmps;
								}

								double MoreKWWeCanStillApply = (_KWMake - MakingKW);
								double MoreKVARWeCanStillApply = (_KVARMake - MakingKVAR);

								bool KWokay = true;
								double CurrentAmps = ptCurrently.SystemAmps;
								// The amp check floors the running system amps plus this switch's
								// amps and rejects the switch if the result exceeds AmpLimit. For
								// example, 40.6 A plus 9.7 A floors to 50, which still passes a
								// limit of 50.
								if (AmpLimit != 0) {
									double ProposedAmps = Math.Floor(CurrentAmps + ThisAmps);
									if (ProposedAmps > AmpLimit) {
										KWokay = false;
									}
								}

								bool KWmake = ThisKW <= MoreKWWeCanStillApply;
								bool KVARMake = ThisKVAR <= MoreKVARWeCanStillApply;
								bool Bypass = false;
								if (!Bypass) {
									// A zero KW or KVAR part always passes its budget test, so a
									// pure-KVAR switch is limited only by the KVAR budget. A
									// positive part fails once its budget is spent or negative.
									if (Math.Abs(ThisKW) <= 0.0d) KWmake = true;
									if (Math.Abs(ThisKVAR) <= 0.0d) KVARMake = true;
								}

								if (KWokay && KWmake && KVARMake) {
									MakingKW += ThisKW;
									MakingKVAR += ThisKVAR;
									IOMap = IOMap.SetBitState(sioWhat, true);
								}
							}
						}
						// Rebuilds the selection as a triangle at the voltage and frequency that
						// WhatDoesThisMake reported for the old map.
						PowerTriangle ptDebug = PowerTriangle.CreateFromWAndVAR(ptSelect.SystemVolts, ptSelect.Frequency, MakingKW * 1000.0d, MakingKVAR * 1000.0d);
						AppliedIO = IOMap;

						drow["ToMakeKW"] = MakingKW;
						drow["ToMakeKVAR"] = MakingKVAR;
						double pickVolts = (double)drow["TapPositionVoltage"];
						// Commands are derated to the row's tap voltage and then truncated toward
						// zero by the int casts.
						PowerTriangle ptOutput = ptDebug.DerateValues(pickVolts);
						drow["cmdWatts"] = (int)ptOutput.W;
						drow["cmdVARs"] = (int)ptOutput.VAR;

						double KWactual = (ptDebug.KW - apply_KW);
						double KVARactual = (ptDebug.KVAR - apply_KVAR);
						// The stored IOMap becomes the apply_KW baseline the next time this method
						// runs on the same table.
						drow["IOMap"] = IOMap;
						TotalMaking_KW += ptDebug.KW - apply_KW;
						TotalMaking_KVAR += ptDebug.KVAR - apply_KVAR;
					}
				}

				// The totals are each row's change from its previous selection, so they equal
				// absolute output only when every row started at IOMap 0, as
				// CreateStepTableCondensed leaves them.
				return new double[] { TotalMaking_KW, TotalMaking_KVAR };
			}
			/// <summary>
			/// Sums KW and KVAR over the switches whose bit is set, skipping any part below 0.001,
			/// negatives included. Voltage and frequency come from the last entry in the list
			/// whether or not it is selected, and an empty list gives 0 V and 60 Hz. Example: bits
			/// set on a 50 KW/0 KVAR switch and a 0 KW/20 KVAR switch yield 50 KW and 20 KVAR.
			/// </summary>
			private static PowerTriangle WhatDoesThisMake(List<KeyValuePair<SoftIOBitMask, PowerTriangle>> SwitchSet, UInt32 IO) {
				// need a copy of a 'PowerTriangle' at the end.
				double KW = 0;
				double KVAR = 0;
				double Voltage = 0;
				double Frequency = 60;
				foreach (KeyValuePair<SoftIOBitMask, PowerTriangle> setRow in SwitchSet) {
					SoftIOBitMask sioWhat = setRow.Key;
					PowerTriangle ptNow = setRow.Value;
					Voltage = ptNow.SystemVolts;
					Frequency = ptNow.Frequency;
					if (IO.IsSet(sioWhat)) {
						double ThisKW = ptNow.KW;
						double ThisKVAR = ptNow.KVAR;
						bool wantKW = ThisKW >= 0.001d;
						bool wantKVAR = ThisKVAR >= 0.001d;
						if (wantKW) KW += ThisKW;
						if (wantKVAR) KVAR += ThisKVAR;
					}
				}
				PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(Voltage, Frequency, KW * 1000.0d, KVAR * 1000.0d);
				return pt;
			}

			/// <summary>
			/// The target is what StartingIO makes plus the extra amounts; for example, 30 KW now
			/// plus 20 more sets a 50 KW goal. The bitmap is then reset and refilled greedily in
			/// list order, with no amp limit and no zero-value exemption. A switch is taken only if
			/// both its parts fit the remaining amounts.
			/// </summary>
			private static UInt32 ___SelectSwitchesForValues(List<KeyValuePair<SoftIOBitMask, PowerTriangle>> SwitchSet, uint StartingIO, double AdditionalKW, double AdditionalKVAR, out PowerTriangle ptCurrently, out PowerTriangle ptProduced) {
				UInt32 workFlow = 0;

				UInt32 allOnesIO = StartingIO;
				ptCurrently = WhatDoesThisMake(SwitchSet, StartingIO);
				double wantKW = ptCurrently.KW + AdditionalKW;
				double wantKVAR = ptCurrently.KVAR + AdditionalKVAR;

				double KW = 0;
				double KVAR = 0;

				allOnesIO = 0u;
				foreach (KeyValuePair<SoftIOBitMask, PowerTriangle> setRow in SwitchSet) {
					SoftIOBitMask sioWhat = setRow.Key;
					PowerTriangle ptNow = setRow.Value;
					if (!allOnesIO.IsSet(sioWhat)) {
						double ThisKW = ptNow.KW;
						double ThisKVAR = ptNow.KVAR;

						double MakingKW = wantKW - KW;
						double MakingKVAR = wantKVAR - KVAR;
						bool _w = ThisKW <= MakingKW&& ThisKVAR <= MakingKVAR;
						if (_w) {
							KW += ThisKW;
							KVAR += ThisKVAR;
							allOnesIO = allOnesIO.SetBitState(sioWhat, true);
						}
					}
				}
				ptProduced = PowerTriangle.CreateFromWAndVAR(ptCurrently.SystemVolts, ptCurrently.Frequency, KW*1000.0d, KVAR*1000.0d);
				workFlow = allOnesIO;
				return workFlow;
			}

			#region Temperature Setup DB
			/// <summary>
			/// Doubles single quotes so the name can sit inside a quoted DataTable.Select literal
			/// (A'B becomes A''B); null becomes empty.
			/// </summary>
			private static string FilterValue(string value) {
				return (value ?? "").Replace("'", "''");
			}
			/// <summary>
			/// Rows under the old name are collected before rows under the new name are removed, so
			/// the relabeled rows replace any setup the new name already had. No lock is taken
			/// here.
			/// </summary>
			private static void RenameGroupInTemperatureSetupDataTable(string strOriginalGroupName, string NewGroupName) {
				// find the previous rendition in the table and update this GroupName on every entry with 'newGroupName'
				DataRow[] drList = dtTemperatureSetups.Select("GroupName = '" + FilterValue(strOriginalGroupName) + "'");
				RemoveTemperatureSetupFromDataTable(NewGroupName);
				foreach (DataRow dr in drList) dr["GroupName"] = NewGroupName;
			}
			/// <summary>
			/// Removes the rows outright rather than marking them deleted; a name with no rows is a
			/// no-op.
			/// </summary>
			public static void RemoveTemperatureSetupFromDataTable(string GroupName) {
				// find the previous rendition in the table and clear it

				DataRow[] drList = dtTemperatureSetups.Select("GroupName = '" + FilterValue(GroupName) + "'");
				foreach (DataRow dr in drList) dtTemperatureSetups.Rows.Remove(dr);
			}
			/// <summary>
			/// Stored as one header row with ProbeID 0 plus one row per probe ID, each repeating
			/// the shared settings. Old rows are removed under the lock before the parse check, so
			/// a setup that did not parse leaves the group with no rows; a null setup changes
			/// nothing.
			/// </summary>
			public static void SetTemperatureSetupToDataTable(string GroupName, TemperatureSetup ts) {
				if (ts != null) {
					lock (lock_dsGroupSettings) {
						RemoveTemperatureSetupFromDataTable(GroupName);

						if (ts.ValidParse == ValidParseEnum.Yes) {
							DataRow dr = dtTemperatureSetups.NewRow();
							dr["GroupName"] = GroupName;
							dr["OverTempDegreesF"] = ts.OverTempDegreesF;
							dr["TemperatureBand"] = ts.TemperatureBand;
							dr["MillisecondsBeforeProbeNoTalkTimeout"] = ts.MillisecondsBeforeProbeNoTalkTimeout;
							dr["ProbeID"] = 0u;
							dtTemperatureSetups.Rows.Add(dr);

							// A probe ID of 0 would be stored here but dropped on read, where 0
							// marks the header row.
							foreach (uint n in ts.aryProbeIDs) {
								dr = dtTemperatureSetups.NewRow();
								dr["GroupName"] = GroupName;
								dr["OverTempDegreesF"] = ts.OverTempDegreesF;
								dr["TemperatureBand"] = ts.TemperatureBand;
								dr["MillisecondsBeforeProbeNoTalkTimeout"] = ts.MillisecondsBeforeProbeNoTalkTimeout;
								dr["ProbeID"] = n;
								dtTemperatureSetups.Rows.Add(dr);
							}
						}
					}
				}
			}
			/// <summary>
			/// With no rows, the result is a fresh default whose ValidParse is not set to Yes.
			/// Shared settings come from the first matching row, since every row repeats them.
			/// Probe IDs skip 0 and stop at 20; a header plus three probe rows yields three IDs.
			/// </summary>
			public static TemperatureSetup GetTemperatureSetupFromDataTable(string GroupName) {
				TemperatureSetup ts = new TemperatureSetup();

				DataRow[] drList = dtTemperatureSetups.Select("GroupName = '" + FilterValue(GroupName) + "'");
				if (drList.Length != 0) {
					// The column value is unboxed as double before narrowing to float, so the
					// column must hold exactly double.
					ts.OverTempDegreesF = (float)(double)drList[0]["OverTempDegreesF"];
					ts.TemperatureBand  = (float)(double)drList[0]["TemperatureBand"];
					ts.MillisecondsBeforeProbeNoTalkTimeout = (int)drList[0]["MillisecondsBeforeProbeNoTalkTimeout"];
					foreach (DataRow dr in drList) {
						if (ts.aryProbeIDs.Count < 20) {
							uint probeid = (uint)dr["ProbeID"];
							if (probeid != 0) ts.aryProbeIDs.Add(probeid);
						}
					}
					ts.ValidParse = ValidParseEnum.Yes;
				}

				return ts;
			}
			#endregion

			#region Remote Temperatures for Calendar Months
			public static void SetEveryonesRemoteTemperatureSetupForGroup(List<aTCPThread> aryLBs, GroupObject theGO) {
				SetEveryonesRemoteTemperatureSetup(aryLBs, GetRemoteTemperatureSetupForGroup(theGO));
			}
			/// <summary>
			/// Every LoadbankTCPThreadConnection receives the same TemperatureSetup instance; other
			/// connection classes are left alone.
			/// </summary>
			private static void SetEveryonesRemoteTemperatureSetup(List<aTCPThread> aryLBs, TemperatureSetup ts) {
				foreach (aTCPThread atcpt in aryLBs) {
					LoadbankTCPThreadConnection ltc = atcpt as LoadbankTCPThreadConnection;
					if (ltc != null) {
						ltc.SelectedTemperatureSetup = ts;
					}
				}
			}
			/// <summary>
			/// A null or placeholder group gets a new default setup instead of a table lookup.
			/// </summary>
			private static TemperatureSetup GetRemoteTemperatureSetupForGroup(GroupObject theGO) {
				TemperatureSetup ts = new TemperatureSetup();
				if (theGO != null && theGO.isRealGroup) {
					ts = GetTemperatureSetupFromDataTable(theGO.GroupName);
				}
				return ts;
			}
			#endregion



			#region Cx Routines

			private static void RemoveCxEntriesForGroup(string GroupName) {
			}
			/// <summary>
			/// When both the handler and dsGroupSettings are non-null, this only commits pending
			/// changes in dtEntries under the group-settings lock. The flag is never set in this
			/// body, so it returns false and skips AutoSaveCluster.
			/// </summary>
			public static bool SetCxToGroup(string strGroupName, NorvoRo.SimpleCx.CxHandler cxH) {
				bool UISetColor = false;
				if (cxH != null && dsGroupSettings != null) {

					lock (lock_dsGroupSettings) {
						dtEntries.AcceptChanges();
					}
				}

				if (UISetColor) AutoSaveCluster();
				return UISetColor;
			}
			#endregion
			/// <summary>
			/// Writes a JSON array with a comma before every element after the first, skipping
			/// deleted and detached rows. The lock is held for the whole walk, so writers that take
			/// the same lock wait until the array is done; a null builder gets nothing.
			/// </summary>
			public static void GroupsDataToJSON(StringBuilder sbJSON) {
				if (sbJSON != null) {
					sbJSON.AppendLine("[");
					lock (lock_dsGroupSettings) {
						bool wantComma = false;

						DataTable dt = dtGroups;
						for (int i=0; i<dt.Rows.Count; i++ ){
							DataRow dr = dt.Rows[i];
							if (dr.RowState != DataRowState.Detached && dr.RowState != DataRowState.Deleted) {
								if (wantComma) sbJSON.Append(", ");
								GroupRowToJSON(sbJSON, dr);
								sbJSON.AppendLine();
								wantComma = true;
							}
						}
					}
					sbJSON.AppendLine("]");
				}
			}
			/// <summary>
			/// Apart from GroupName, which is written raw from the row, every value comes from a
			/// GetGroupInfo lookup by name rather than from the row's own columns. A null or DBNull
			/// name is looked up as empty.
			/// </summary>
			private static void GroupRowToJSON(StringBuilder sbJSON, DataRow dr) {
				if (sbJSON != null && dr != null) {
					sbJSON.Append("{");
					GroupObject go;
					string strGroupName = dr["GroupName"]?.ToString() ?? "";
					go = GetGroupInfo(strGroupName, null);

					sbJSON.AppendFormat("\"GroupName\":\"{0}\"", dr["GroupName"]);
					sbJSON.AppendFormat(", \"VoltMode\":{0}"           , D2J(go.VoltMode            ));
					sbJSON.AppendFormat(", \"TapPositionFrequency\":{0}", D2J(go.TapPositionFrequency));
					sbJSON.AppendFormat(", \"RatedVoltage\":{0}"       , D2J(go.RatedVoltage        ));
					sbJSON.AppendFormat(", \"MaxKW\":{0}"              , D2J(go.MaxKW               ));
					sbJSON.AppendFormat(", \"MaxKVAR\":{0}"            , D2J(go.MaxKVAR             ));
					sbJSON.AppendFormat(", \"OffsetKW\":{0}"           , D2J(go.OffsetKW            ));
					sbJSON.AppendFormat(", \"OffsetKVAR\":{0}"         , D2J(go.OffsetKVAR          ));
					sbJSON.AppendFormat(", \"DesignMaxKW\":{0}"        , D2J(go.DesignMaxKW         ));
					sbJSON.AppendFormat(", \"AppliedKW\":{0}"          , D2J(go.AppliedKW           ));
					sbJSON.AppendFormat(", \"MeasuredKW\":{0}"         , D2J(go.MeasuredKW          ));
					sbJSON.AppendFormat(", \"AppliedKVAR\":{0}"        , D2J(go.AppliedKVAR         ));
					sbJSON.AppendFormat(", \"MeasuredKVAR\":{0}"       , D2J(go.MeasuredKVAR        ));
					// The bool is written as a quoted "True" or "False" string, under two keys,
					// and the amps are formatted to three decimals.
					sbJSON.AppendFormat(", \"UseSinglePhaseMode\":\"{0}\""		, go.UseSinglePhaseMode);
					sbJSON.AppendFormat(", \"Mode_1P\":\"{0}\""					, go.UseSinglePhaseMode);
					sbJSON.AppendFormat(", \"AppliedAmpsComputed\":{0:0.000}"	, go.AppliedAmpsComputed);
					sbJSON.AppendFormat(", \"MeasuredAmpsComputed\":{0:0.000}"	, go.MeasuredAmpsComputed);

					sbJSON.Append("}");
				}
			}

		}
	}
}
