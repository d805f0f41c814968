/*
 * Defines the WCF data contracts and the service contract shared by the AlviTix service and its
 * clients: service status, UPS readings, shutdown settings and SNMP communication settings.
 * Clients read these objects through IAlviTix, and each settings write or password change carries
 * the configuration password. Each data class offers GetCopy, a shallow MemberwiseClone. UpsMib
 * turns its banded charge and load enums into display strings by arithmetic on their numeric
 * values. ShutdownSettings clamps its thresholds and delays inside its property setters, so values
 * stay in range whether they are set in code or read from a message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace AlviTix
{
    public enum SnmpErrorCode
    {
        NoError,
        UnexpectedError,
        NoResponce,
        WrongUserOrPassword,
        DiscoveryFail,
        GetFail,
        SetFail,
        ResponceCheckFail
    }

    /// <summary>
    /// The numeric order of these members matters: MainForm picks its tray icon by indexing a
    /// six-element array with (int)upsState, so adding or reordering members must be mirrored
    /// there.
    /// </summary>
    public enum UpsState
    {
        NotDetected,
        OK,
        OK_BattCritical,
        OnBatt,
        LowBatt,
        BattCritical
    }

    /// <summary>
    /// Non means no reason; MainForm shows the reason only while ShuttingDown is set.
    /// </summary>
    public enum ShdnReason
    {
        Non,
        BattCritical,
        CommLost,
        FromOtherStation,
        OverTemp
    }

    [DataContract]
    public class ServiceStatus
    {
        /// <summary>
        /// Starts true for an object built in code; MainForm appends the two error descriptions to
        /// its status text only while this is true.
        /// </summary>
        [DataMember]
        public bool CommProblem = true;

        [DataMember]
        public UpsState upsState;

        [DataMember]
        public bool ShuttingDown;

        [DataMember]
        public ShdnReason shdnReason;

        [DataMember]
        public string shortErrorDescription = String.Empty;

        [DataMember]
        public string longErrorDescription = String.Empty;

        /// <summary>
        /// MemberwiseClone gives an independent copy here because every field is a value type or an
        /// immutable string.
        /// </summary>
        public ServiceStatus GetCopy()
        {
            return (ServiceStatus)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// MainForm treats a true result from the Set operations as applied and false as not applied,
    /// and ResetShdn is the only state-changing operation that takes no password.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(UpsState))]
    public interface IAlviTix
    {
        [OperationContract]
        ServiceStatus GetServiceStatus();

        [OperationContract]
        UpsMib GetUpsMib();

        [OperationContract]
        bool SetShutdownSettings(ShutdownSettings settings, string configPassword);

        [OperationContract]
        ShutdownSettings GetShutdownSettings();

        [OperationContract]
        bool SetCommunicationSettings(CommSettings settings, string configPassword);

        [OperationContract]
        CommSettings GetCommunicationSettings();

        [OperationContract]
        bool CheckConfigPassword(string configPassword);

        [OperationContract]
        bool ChangeConfigPassword(string configPassword, string NewConfigPassword);

        [OperationContract]
        void ResetShdn();

        [OperationContract]
        string GetVersion();
    }

    
    /// <summary>
    /// These readings are what MainForm renders into its status label: the alarm flags, the banded
    /// levels, the temperature and the SNMP system strings.
    /// </summary>
    [DataContract]
    public class UpsMib
    {
        // UPS MIB data
        [DataMember]
        public UpsInput upsInput;

        [DataMember]
        public UpsChargeLevel upsChargeLevel;

        [DataMember]
        public UpsLoadLevel upsLoadLevel;

        [DataMember]
        public UpsOutputStatus upsOutputStatus;

        [DataMember]
        public int upsShutdownDelay;

        [DataMember]
        public int upsBattlemodeLease;

        [DataMember]
        public string sysContact = String.Empty;

        [DataMember]
        public string sysName = String.Empty;

        [DataMember]
        public string sysLocation = String.Empty;

        [DataMember]
        public bool upsAlarmBatteryBad;

        [DataMember]
        public bool upsAlarmLowBattery;

        [DataMember]
        public bool upsAlarmDepletedBattery;

        [DataMember]
        public bool upsAlarmTempBad;

        [DataMember]
        public bool upsAlarmInputBad;

        [DataMember]
        public bool upsAlarmChargerFailed;

        [DataMember]
        public int upsAmbTemperature = -40;

        public enum UpsInput
        {
            Unknown,
            Ok,
            Fail
        }

        /// <summary>
        /// After Unknown and Below5, the members cover 10-point bands in ascending order, and
        /// ChargeLevelToMinInt derives a band's lower bound from its numeric value, so the order
        /// must not change.
        /// </summary>
        public enum UpsChargeLevel
        {
            Unknown,
            Below5,
            Between5and14,
            Between15and24,
            Between25and34,
            Between35and44,
            Between45and54,
            Between55and64,
            Between65and74,
            Between75and84,
            Between85and94,
            Over94
        }

        /// <summary>
        /// LoadLevelString computes its text from these numeric values in the same way, so the band
        /// order must not change.
        /// </summary>
        public enum UpsLoadLevel
        {
            Unknown,
            Below5,
            Between5and14,
            Between15and24,
            Between25and34,
            Between35and44,
            Between45and54,
            Between55and64,
            Between65and74,
            Between75and84,
            Between85and94,
            Between95and104,
            Between105and114,
            Between115and124,
            Between125and134,
            Over134
        }

        public enum UpsOutputStatus
        {
            Unknown,
            Normal,
            OnBattery,
            OutFail,
            Other
        }

        /// <summary>
        /// Maps a band to its lower bound: -1 for Unknown, 0 for Below5, otherwise (value - 1) * 10
        /// - 5. For example Between5and14 has value 2, giving 1 * 10 - 5 = 5, and Over94 has value
        /// 11, giving 95.
        /// </summary>
        public static int ChargeLevelToMinInt(UpsChargeLevel chargeLevel)
        {
            int charge = (int)chargeLevel;
            if (chargeLevel == UpsChargeLevel.Unknown)
            {
                return -1;
            }
            else if (chargeLevel == UpsChargeLevel.Below5)
            {
                return 0;
            }
            else
            {
                return (charge - 1) * 10 - 5;
            }
        }

        public int ChargeLevelToMinInt()
        {
            return ChargeLevelToMinInt(upsChargeLevel);
        }

        /// <summary>
        /// The middle bands print their lower bound plus 5: Between5and14 gives 5 + 5 = "10%", and
        /// Between85and94 gives 85 + 5 = "90%". Unknown, Below5 and Over94 get fixed strings
        /// instead.
        /// </summary>
        public string ChargeLevelString()
        {
            if (upsChargeLevel == UpsChargeLevel.Unknown)
            {
                return "Unknown";
            }
            else if (upsChargeLevel == UpsChargeLevel.Below5)
            {
                return "<5%";
            }
            else if (upsChargeLevel == UpsChargeLevel.Over94)
            {
                return ">95%";
            }
            else
            {
                return ((this.ChargeLevelToMinInt() + 5).ToString() + "%");
            }
        }

        /// <summary>
        /// The middle bands print (value - 1) * 10 directly, with no lower-bound step:
        /// Between5and14 (2) gives "10%", and Between125and134 (14) gives "130%".
        /// </summary>
        public string LoadLevelString()
        {
            if (upsLoadLevel == UpsLoadLevel.Unknown)
            {
                return "Unknown";
            }
            else if (upsLoadLevel == UpsLoadLevel.Below5)
            {
                return "<5%";
            }
            else if (upsLoadLevel == UpsLoadLevel.Over134)
            {
                return ">134%";
            }
            else
            {
                int load = (int)upsLoadLevel;
                return (((load - 1) * 10).ToString() + "%");
            }
        }

        /// <summary>
        /// Shallow copy; all fields are enums, numbers, flags or strings, so the copy shares no
        /// mutable state.
        /// </summary>
        public UpsMib GetCopy()
        {
            return (UpsMib)this.MemberwiseClone();
        }
    }
    

    /// <summary>
    /// The data members are the properties, not the backing fields, so the clamping setters run
    /// both for values assigned in code and for values read from a message.
    /// </summary>
    [DataContract]
    public class ShutdownSettings
    {
        /// <summary>
        /// Default thresholds, 95 and 35, for an object built with new.
        /// </summary>
        private uint _warningChargeTh = 95;
        private uint _shdnChargeTh = 35;
        public const uint MinWinShdnDelay = 10; 
        public const uint MaxWinShdnDelay = 1200; 
        public const uint MinUpsShdnDelay = 60;
        public const uint MaxUpsShdnDelay = 65535; 

        [DataMember]
        public bool enableCustomShdnProg;

        [DataMember]
        public string customShdnProgram = "";

        [DataMember]
        public bool enableWinShdn = true;

        [DataMember]
        public bool enableUpsShdn = true;

        [DataMember]
        public bool enableCommLostShdn = false;

        [DataMember]
        public bool enableOverTempShdn = false;

        [DataMember]
        public bool abortUpsShdn = true;
        
        private uint _winShdnDelay = MinWinShdnDelay;
        [DataMember]
        public uint warningChargeTh 
        { 
            get
            { 
                return _warningChargeTh; 
            } 
            // Values above 100 become 100; any smaller uint is accepted as is, including 0.
            set 
            {
                if (value > 100)
                {
                    _warningChargeTh = 100;
                }
                else
                {
                    _warningChargeTh = value; 
                }
            } 
        }
        
        [DataMember]
        public uint shdnChargeTh
        {
            get
            {
                return _shdnChargeTh;
            }
            set
            {
                if (value > 100)
                {
                    _shdnChargeTh = 100;
                }
                else
                {
                    _shdnChargeTh = value;
                }
            }
        }
        

        [DataMember]
        public uint winShdnDelay
        {
            get
            {
                return _winShdnDelay;
            }
            // Out-of-range values are pulled to the nearest limit: 5 becomes 10 and 5000 becomes
            // 1200.
            set
            {
                if (value < MinWinShdnDelay)
                {
                    _winShdnDelay = MinWinShdnDelay;
                }
                else if (value > MaxWinShdnDelay)
                {
                    _winShdnDelay = MaxWinShdnDelay;
                }
                else
                {
                    _winShdnDelay = value;
                }
            }
        }

        /// <summary>
        /// Defaults to twice the minimum, 120.
        /// </summary>
        private uint _upsShdnDelay = MinUpsShdnDelay * 2;
        [DataMember]
        public uint upsShdnDelay
        {
            get
            {
                return _upsShdnDelay;
            }
            // Clamped the same way, against 60 and 65535; 65535 is also the largest 16-bit
            // unsigned value.
            set
            {
                if (value < MinUpsShdnDelay)
                {
                    _upsShdnDelay = MinUpsShdnDelay;
                }
                else if (value > MaxUpsShdnDelay)
                {
                    _upsShdnDelay = MaxUpsShdnDelay;
                }
                else
                {
                    _upsShdnDelay = value;
                }
            }
        }

        /// <summary>
        /// Copies the backing fields directly, so the setters do not run again on the copy.
        /// </summary>
        public ShutdownSettings GetCopy()
        {
            return (ShutdownSettings)this.MemberwiseClone();
        }
    }
    

    [DataContract]
    public class CommSettings
    {
        public enum SnmpAuthentication
        {
            Non,
            MD5
        }

        public enum SnmpPrivacy
        {
            Non,
            DES
        }

        [DataMember]
        public IPAddress ip = new IPAddress(new byte[] { 192, 168, 0, 19 });

        /// <summary>
        /// MainForm maps this and snmpPrivacy to one checkbox each: checked means MD5 or DES, and
        /// unchecked means Non.
        /// </summary>
        [DataMember]
        public SnmpAuthentication snmpAuthentication = SnmpAuthentication.MD5;

        [DataMember]
        public SnmpPrivacy snmpPrivacy = SnmpPrivacy.DES;

        [DataMember]
        public string userName = "m359";

        [DataMember]
        public string password = "<snmp-password>";

        /// <summary>
        /// Shallow copy: the copy shares the same IPAddress instance with the original, while the
        /// enums and strings need no deeper copy.
        /// </summary>
        public CommSettings GetCopy()
        {
            return (CommSettings)this.MemberwiseClone();
        }
    }
}
