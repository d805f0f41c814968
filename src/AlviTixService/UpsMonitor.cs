/*
 * Polls a UPS over SNMP through upsCom and caches the decoded readings in upsMib. GetSystemInfo
 * and GetBasicSystemState each fetch a fixed set of scalars in one get and cast the results into
 * upsMib fields. GetUpsAlarms walks the alarm description column with get-next, keeping the rows
 * it found in PrevAlarmsResult so the next call can resume from them, and then rebuilds six alarm
 * flags. ResetMib discards both upsMib and PrevAlarmsResult, so the next alarm poll starts from
 * the column root alone.
 */
using SnmpSharpNet;

namespace AlviTix
{
    partial class UpsMonitor
    {
        public SnmpCom upsCom = new SnmpCom();
        public UpsMib upsMib = new UpsMib();

        /// <summary>
        /// Clearing PrevAlarmsResult as well as upsMib keeps the next GetUpsAlarms from seeding its
        /// request with rows seen before the reset.
        /// </summary>
        public void ResetMib()
        {
            upsMib = new UpsMib();  
            PrevAlarmsResult.Clear();
        }

        public void GetSystemInfo()
        { 
            VbCollection vbRequestList = new VbCollection();
            vbRequestList.Add(UpsOid.SysContact, new OctetString());
            vbRequestList.Add(UpsOid.SysName, new OctetString());
            vbRequestList.Add(UpsOid.SysLocation, new OctetString());

            VbCollection result = upsCom.GetCommand(vbRequestList);
            upsMib.sysContact = SnmpCom.GetStringFromList(result, UpsOid.SysContact);
            upsMib.sysName = SnmpCom.GetStringFromList(result, UpsOid.SysName);
            upsMib.sysLocation = SnmpCom.GetStringFromList(result, UpsOid.SysLocation);
        }

        public void GetBasicSystemState()
        { 
            // Check UPS is present
            VbCollection vbRequestList = new VbCollection();
            vbRequestList.Add(UpsOid.UpsInput, new Integer32());
            vbRequestList.Add(UpsOid.UpsChargeLevel, new Integer32());
            vbRequestList.Add(UpsOid.UpsLoadLevel, new Integer32());
            vbRequestList.Add(UpsOid.UpsOutputStatus, new Integer32());
            vbRequestList.Add(UpsOid.UpsAmbTemperature, new Integer32());
            vbRequestList.Add(UpsOid.UpsShutdownDelay, new TimeTicks());
            vbRequestList.Add(UpsOid.UpsBattlemodeLease, new TimeTicks());

            VbCollection result = upsCom.GetCommand(vbRequestList);

            // Raw integers are cast straight into the UpsMib enums, so an unlisted number still
            // lands in the field as an unnamed enum value.
            upsMib.upsInput = (UpsMib.UpsInput)SnmpCom.GetIntFromList(result, UpsOid.UpsInput);
            upsMib.upsChargeLevel = (UpsMib.UpsChargeLevel)SnmpCom.GetIntFromList(result, UpsOid.UpsChargeLevel);
            upsMib.upsLoadLevel = (UpsMib.UpsLoadLevel)SnmpCom.GetIntFromList(result, UpsOid.UpsLoadLevel);
            upsMib.upsOutputStatus = (UpsMib.UpsOutputStatus)SnmpCom.GetIntFromList(result, UpsOid.UpsOutputStatus);
            upsMib.upsAmbTemperature = SnmpCom.GetIntFromList(result, UpsOid.UpsAmbTemperature);
            upsMib.upsShutdownDelay = (int)SnmpCom.GetTimeTicksFromList(result, UpsOid.UpsShutdownDelay);
            upsMib.upsBattlemodeLease = (int)SnmpCom.GetTimeTicksFromList(result, UpsOid.UpsBattlemodeLease);
        }

        /// <summary>
        /// The unsigned delay is cast to int before being written, so values above int.MaxValue
        /// wrap negative; for example, 3000000000 is sent as -1294967296.
        /// </summary>
        public void SetDelayedShutdownCmd(uint delay)
        {
            upsCom.SetInt(UpsOid.UpsExtendedShutdownCmd, (int)delay);
        }

        /// <summary>
        /// The cached delay is zeroed locally so upsMib shows no pending shutdown before the next
        /// GetBasicSystemState refreshes it.
        /// </summary>
        public void AbortShdn()
        {
            upsCom.SetInt(UpsOid.UpsImmediateShutdownCmd, 2); // 2- abort shutdown
            upsMib.upsShutdownDelay = 0;
        }
      

        /// <summary>
        /// Rows kept from the last alarm walk; their OIDs seed the first get-next of the following
        /// call.
        /// </summary>
        VbCollection PrevAlarmsResult = new VbCollection();
        public void GetUpsAlarms()
        {
            VbCollection vbAlarmsList = new VbCollection();
            VbCollection vbRequestList = new VbCollection();
            var finalOidReached = false;

            // A single get-next carries the column root plus every remembered row, so one round
            // trip returns the table's first row and the successor of each earlier row.
            vbRequestList.Add(UpsOid.UpsAlarmDescr);
            vbRequestList.Add(PrevAlarmsResult);
            var alarmsResult = upsCom.GetNextCommand(vbRequestList);

            foreach (Vb v in alarmsResult)
            {
                // A successor outside the column means a request ran past the last row, so no
                // further walking is needed unless the reset below applies.
                if (UpsOid.UpsAlarmDescr.IsRootOf(v.Oid) == false)
                {
                    finalOidReached = true;
                    continue;
                }
                // Only rows whose value is an OID are kept, and repeats of the same row OID are
                // dropped.
                if (v.Value is Oid && !vbAlarmsList.ContainsOid(v.Oid)) 
                { 
                    vbAlarmsList.Add(v);
                }
            }

            if (PrevAlarmsResult.Count != 0 && vbAlarmsList.Count != 0)
            {
                // If the table's first row is now lower than the lowest remembered row, the table
                // has changed. For example, if the first row is now .3 but was .5 before, the
                // later rows are discarded and the walk restarts from the new first row.
                if (GetFirstOid(vbAlarmsList).Oid < GetFirstOid(PrevAlarmsResult).Oid)
                {
                    var tempv = GetFirstOid(vbAlarmsList);
                    vbAlarmsList.Clear();
                    vbAlarmsList.Add(tempv);
                    finalOidReached = false;
                }
            }

            // This loop continues from the highest row found, adding at most ten more rows per
            // call. Each step must return exactly one row that has an OID value, or
            // SnmpComException is thrown.
            if (finalOidReached == false)
            {
                vbRequestList.Clear();
                vbRequestList.Add(GetLastOid(vbAlarmsList));

                for (int i = 0; i < 10; i++)
                {
                    alarmsResult = upsCom.GetNextCommand(vbRequestList);
                    if (alarmsResult.Count != 1) throw new SnmpComException(SnmpErrorCode.GetFail, "Unexpected responce to Get command");
                    if (UpsOid.UpsAlarmDescr.IsRootOf(alarmsResult[0].Oid) == false)
                    {
                        break;
                    }
                    else
                    {
                        if (alarmsResult[0].Value is Oid == false)
                        {
                            throw new SnmpComException(SnmpErrorCode.GetFail, "Unexpected responce to Get command");
                        }
                        else 
                        {   
                            vbAlarmsList.Add(alarmsResult[0]);
                        }
                    }
                    vbRequestList.Clear();
                    vbRequestList.Add(alarmsResult[0].Oid);
                }
            }

            // The combined row list becomes the seed for the next call.
            PrevAlarmsResult = vbAlarmsList;

            // The flags are cleared first, so an alarm absent from this walk reads false; row
            // values other than the six known alarm OIDs set nothing.
            upsMib.upsAlarmBatteryBad = false;
            upsMib.upsAlarmLowBattery = false;
            upsMib.upsAlarmDepletedBattery = false;
            upsMib.upsAlarmTempBad = false;
            upsMib.upsAlarmInputBad = false;
            upsMib.upsAlarmChargerFailed = false;

            foreach (Vb v in vbAlarmsList)
            {
                if (UpsOid.UpsAlarmDescr.IsRootOf(v.Oid) && v.Value is Oid)
                {
                    Oid eventOid = v.Value as Oid;
                    if (eventOid == UpsOid.UpsAlarmBatteryBad)
                    {
                        upsMib.upsAlarmBatteryBad = true;
                    }
                    else if(eventOid == UpsOid.UpsAlarmLowBattery)
                    {
                        upsMib.upsAlarmLowBattery = true;
                    }
                    else if (eventOid == UpsOid.UpsAlarmDepletedBattery)
                    {
                        upsMib.upsAlarmDepletedBattery = true;
                    }
                    else if (eventOid == UpsOid.UpsAlarmTempBad)
                    {
                        upsMib.upsAlarmTempBad = true;
                    }
                    else if (eventOid == UpsOid.UpsAlarmInputBad)
                    {
                        upsMib.upsAlarmInputBad = true;
                    }
                    else if (eventOid == UpsOid.UpsAlarmChargerFailed)
                    {
                        upsMib.upsAlarmChargerFailed = true;
                    }
                }
            }  
        }

        /// <summary>
        /// Returns the greatest Oid in the collection, or null when it is empty.
        /// </summary>
        public Oid GetLastOid(VbCollection oidList)
        {
            Oid maxOid = null;
            foreach (Vb v in oidList)
            {
                if (maxOid == null)
                {
                    maxOid = v.Oid;
                }
                else
                {
                    if (maxOid < v.Oid)
                    {
                        maxOid = v.Oid;
                    }
                }
            }
            return maxOid;
        }

        /// <summary>
        /// Returns the whole Vb with the smallest Oid, or null when the collection is empty; on
        /// equal OIDs the earlier entry is kept.
        /// </summary>
        public Vb GetFirstOid(VbCollection oidList)
        {
            Vb minOid = null;
            foreach (Vb v in oidList)
            {
                if (minOid == null)
                {
                    minOid = v;
                }
                else
                {
                    if (minOid.Oid > v.Oid)
                    {
                        minOid = v;
                    }
                }
            }
            return minOid;
        }
    }   
}
