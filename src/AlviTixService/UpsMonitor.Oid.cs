/*
 * Names the SNMP object identifiers that UpsMonitor reads and writes, grouped into system scalars,
 * UPS state scalars, shutdown commands and alarm-table entries. The scalar identifiers end in .0,
 * the SNMP instance suffix for single-valued objects, so they can be fetched with a plain get. The
 * alarm entries are used differently: UpsAlarmDescr is walked with get-next, and the six
 * alarm-type identifiers are compared against the values returned by that walk rather than being
 * queried themselves.
 */
using SnmpSharpNet;
namespace AlviTix
{
    partial class UpsMonitor
    {
        class UpsOid
        {
            public static Oid SysContact = new Oid("1.3.6.1.2.1.1.4.0");
            public static Oid SysName = new Oid("1.3.6.1.2.1.1.5.0");
            public static Oid SysLocation = new Oid("1.3.6.1.2.1.1.6.0");

            // Ups State
            public static Oid UpsInput = new Oid("1.3.6.1.4.1.23892.22.3.1.0");
            public static Oid UpsChargeLevel = new Oid("1.3.6.1.4.1.23892.22.3.2.0");
            public static Oid UpsLoadLevel = new Oid("1.3.6.1.4.1.23892.22.3.3.0");
            public static Oid UpsOutputStatus = new Oid("1.3.6.1.4.1.23892.22.3.4.0");
            public static Oid UpsAmbTemperature = new Oid("1.3.6.1.4.1.23892.22.3.6.0");
            public static Oid UpsShutdownDelay = new Oid("1.3.6.1.4.1.23892.22.3.8.0");
            public static Oid UpsBattlemodeLease = new Oid("1.3.6.1.4.1.23892.22.3.9.0");

            //Shutdown
            public static Oid UpsImmediateShutdownCmd = new Oid("1.3.6.1.4.1.23892.22.2.6.0");
            public static Oid UpsDelayedShutdownCmd =   new Oid("1.3.6.1.4.1.23892.22.2.7.0");
            public static Oid UpsExtendedShutdownCmd =  new Oid("1.3.6.1.4.1.23892.22.2.8.0");

            // Alarms
            public static Oid UpsAlarmsPresent = new Oid("1.3.6.1.2.1.33.1.6.1");
            public static Oid UpsAlarmTable = new Oid("1.3.6.1.2.1.33.1.6.2");
            /// <summary>
            /// Column of the alarm table whose rows hold an alarm-type identifier as their value;
            /// it is also the root that each walk step must stay under.
            /// </summary>
            public static Oid UpsAlarmDescr = new Oid("1.3.6.1.2.1.33.1.6.2.1.2");

            /// <summary>
            /// These are matched by equality against row values of UpsAlarmDescr, each one turning
            /// on the upsMib flag of the same name.
            /// </summary>
            public static Oid UpsAlarmBatteryBad = new Oid("1.3.6.1.2.1.33.1.6.3.1");
            public static Oid UpsAlarmLowBattery = new Oid("1.3.6.1.2.1.33.1.6.3.3");
            public static Oid UpsAlarmDepletedBattery = new Oid("1.3.6.1.2.1.33.1.6.3.4");
            public static Oid UpsAlarmTempBad = new Oid("1.3.6.1.2.1.33.1.6.3.5");
            public static Oid UpsAlarmInputBad = new Oid("1.3.6.1.2.1.33.1.6.3.6");
            public static Oid UpsAlarmChargerFailed = new Oid("1.3.6.1.2.1.33.1.6.3.13");

        }
    }
}
