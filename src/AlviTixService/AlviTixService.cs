/*
 * Runs the UPS monitoring service. It loads its settings from an XML file written by
 * DataContractSerializer, polls the UPS over SNMP every two seconds on a background thread,
 * derives a UPS state and a shutdown reason from the readings and thresholds, and starts a
 * shutdown once per episode. The same object serves every WCF client, so the poll thread and
 * client calls share settings, serviceStatus and upsMonitor. After construction, every access to
 * these goes through the sync lock. The setters require the config password and save the whole
 * settings object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace AlviTix
{
    // What the service keeps in its settings file across restarts.
    [DataContract]
    public class AlviTixSettings
    {
        [DataMember]
        public ShutdownSettings shdnSettings = new ShutdownSettings();

        [DataMember]
        public CommSettings commSettings = new CommSettings();

        [DataMember]
        public string configPassword = String.Empty;
    }

    /// <summary>
    /// One object serves every WCF call, which ServiceHost needs when Program hands it an existing
    /// instance. Client calls still run alongside the poll thread, so shared state is guarded by
    /// sync.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AlviTixService : IAlviTix
    {
        readonly string settingsFile;
        readonly object sync = new object();
        readonly UpsMonitor upsMonitor = new UpsMonitor();
        readonly ServiceStatus serviceStatus = new ServiceStatus();
        AlviTixSettings settings = new AlviTixSettings();
        /// <summary>
        /// False makes the next successful Poll read the UPS system information again. It is
        /// cleared after a communication error and after new communication settings.
        /// </summary>
        bool systemInfoRead;
        /// <summary>
        /// True once this service has sent the delayed UPS shutdown, so a countdown it started is
        /// not taken for one from another station. Only ResetShdn clears it.
        /// </summary>
        bool upsShdnCommanded;
        /// <summary>
        /// Volatile because Stop writes it from the service control thread while the poll thread
        /// reads it.
        /// </summary>
        volatile bool polling;

        public AlviTixService(string settingsFile)
        {
            this.settingsFile = settingsFile;
            // Without a settings file the defaults stay. A file that cannot be deserialized throws
            // here, and the service does not start.
            if (File.Exists(settingsFile))
            {
                using (FileStream stream = File.OpenRead(settingsFile))
                {
                    settings = (AlviTixSettings)new DataContractSerializer(typeof(AlviTixSettings)).ReadObject(stream);
                }
            }
            // Created after loading so the SNMP client uses the stored communication settings.
            upsMonitor.upsCom = new SnmpCom(settings.commSettings);
        }

        public void Start()
        {
            polling = true;
            // The loop checks polling once per cycle, so after Stop the thread ends once the
            // current Poll and its 2 s pause are over. As a background thread it does not keep the
            // process alive.
            new Thread(() =>
            {
                while (polling)
                {
                    Poll();
                    Thread.Sleep(2000);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            polling = false;
        }

        /// <summary>
        /// Each cycle reads the UPS, then derives the state and shutdown reason even when the reads
        /// failed, so a communication loss can itself trigger a shutdown.
        /// </summary>
        public void Poll()
        {
            lock (sync)
            {
                UpsMib upsMib = upsMonitor.upsMib;
                ShutdownSettings shdnSettings = settings.shdnSettings;
                try
                {
                    // System information is read once per connection; a later failure clears the
                    // flag so it is fetched again.
                    if (!systemInfoRead)
                    {
                        upsMonitor.GetSystemInfo();
                        systemInfoRead = true;
                    }
                    upsMonitor.GetBasicSystemState();
                    upsMonitor.GetUpsAlarms();
                    // Error fields are cleared only after all reads succeed, so they stay set
                    // while the UPS is unreachable.
                    serviceStatus.CommProblem = false;
                    serviceStatus.shortErrorDescription = String.Empty;
                    serviceStatus.longErrorDescription = String.Empty;
                    // With the option on, a shutdown in progress is aborted on the UPS once its
                    // input is Ok and its shutdown delay is still counting. The service itself
                    // stays in ShuttingDown.
                    if (serviceStatus.ShuttingDown && shdnSettings.abortUpsShdn && upsMib.upsInput == UpsMib.UpsInput.Ok && upsMib.upsShutdownDelay > 0)
                    {
                        upsMonitor.AbortShdn();
                    }
                }
                catch (SnmpComException e)
                {
                    systemInfoRead = false;
                    serviceStatus.CommProblem = true;
                    serviceStatus.shortErrorDescription = e.ErrorCode.ToString();
                    serviceStatus.longErrorDescription = e.Message;
                    // The MIB is reset and the local re-read, so the decisions below use what
                    // ResetMib left in upsMonitor.upsMib, not readings from before the failure.
                    upsMonitor.ResetMib();
                    upsMib = upsMonitor.upsMib;
                }

                // Example with shdnChargeTh 20 and warningChargeTh 40: a communication problem
                // gives NotDetected. Input other than Fail gives OK, or OK_BattCritical at 15.
                // Input Fail gives OnBatt at 50, LowBatt at 30 and BattCritical at 15.
                int charge = upsMib.ChargeLevelToMinInt();
                if (serviceStatus.CommProblem)
                {
                    serviceStatus.upsState = UpsState.NotDetected;
                }
                else if (upsMib.upsInput != UpsMib.UpsInput.Fail)
                {
                    serviceStatus.upsState = charge < shdnSettings.shdnChargeTh ? UpsState.OK_BattCritical : UpsState.OK;
                }
                else
                {
                    serviceStatus.upsState = charge < shdnSettings.shdnChargeTh ? UpsState.BattCritical
                        : charge < shdnSettings.warningChargeTh ? UpsState.LowBatt : UpsState.OnBatt;
                }

                // The reasons are tried in this order, and the first that holds wins.
                // Over-temperature counts only when upsBattlemodeLease is 0. A counting UPS
                // shutdown delay that this service did not command is taken as a shutdown from
                // another station.
                ShdnReason shdnReason = serviceStatus.upsState == UpsState.BattCritical ? ShdnReason.BattCritical
                    : serviceStatus.CommProblem && shdnSettings.enableCommLostShdn ? ShdnReason.CommLost
                    : upsMib.upsAlarmTempBad && shdnSettings.enableOverTempShdn && upsMib.upsBattlemodeLease == 0 ? ShdnReason.OverTemp
                    : upsMib.upsShutdownDelay > 0 && !upsShdnCommanded ? ShdnReason.FromOtherStation
                    : ShdnReason.Non;
                // ShuttingDown latches, so Shutdown runs once per episode although Poll repeats
                // every 2 s, until ResetShdn clears it.
                if (!serviceStatus.ShuttingDown && shdnReason != ShdnReason.Non)
                {
                    Shutdown(shdnReason);
                }
            }
        }

        /// <summary>
        /// Runs with the sync lock held by Poll. It marks the status first, so a failing step below
        /// still leaves the service latched.
        /// </summary>
        void Shutdown(ShdnReason shdnReason)
        {
            ShutdownSettings shdnSettings = settings.shdnSettings;
            serviceStatus.ShuttingDown = true;
            serviceStatus.shdnReason = shdnReason;
            // The UPS is not commanded when it is already counting down for another station or
            // cannot be reached.
            if (shdnSettings.enableUpsShdn && shdnReason != ShdnReason.FromOtherStation && shdnReason != ShdnReason.CommLost)
            {
                try
                {
                    upsMonitor.SetDelayedShutdownCmd(shdnSettings.upsShdnDelay);
                    upsShdnCommanded = true;
                }
                catch (SnmpComException e)
                {
                    // A failed UPS command does not stop the steps below. Its message lasts until
                    // the next successful Poll clears it.
                    serviceStatus.longErrorDescription = e.Message;
                }
            }
            if (shdnSettings.enableCustomShdnProg)
            {
                StartProgram(shdnSettings.customShdnProgram, "");
            }
            if (shdnSettings.enableWinShdn)
            {
                // Windows shutdown with a delay in seconds: winShdnDelay 60 gives "/s /t 60".
                StartProgram("shutdown", "/s /t " + shdnSettings.winShdnDelay);
            }
        }

        /// <summary>
        /// A launch failure of the two caught kinds only leaves a message, so a failing custom
        /// program does not keep the OS shutdown from starting. Other exceptions propagate to the
        /// caller.
        /// </summary>
        void StartProgram(string fileName, string arguments)
        {
            try
            {
                Process.Start(fileName, arguments);
            }
            catch (Exception e) when (e is Win32Exception || e is InvalidOperationException)
            {
                serviceStatus.longErrorDescription = fileName + ": " + e.Message;
            }
        }

        void SaveSettings()
        {
            // File.Create does not create folders, so the folder of the full path is created
            // first. The file is then overwritten with all settings.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settingsFile)));
            using (FileStream stream = File.Create(settingsFile))
            {
                new DataContractSerializer(typeof(AlviTixSettings)).WriteObject(stream, settings);
            }
        }

        public ServiceStatus GetServiceStatus()
        {
            // Read under the lock so the result is not taken in the middle of a Poll.
            lock (sync) return serviceStatus.GetCopy();
        }

        public UpsMib GetUpsMib()
        {
            lock (sync) return upsMonitor.upsMib.GetCopy();
        }

        /// <summary>
        /// Replaces the shutdown settings with the object received and saves them; the next Poll
        /// uses them. If saving throws, the new settings are already active in memory.
        /// </summary>
        public bool SetShutdownSettings(ShutdownSettings shdnSettings, string configPassword)
        {
            lock (sync)
            {
                if (!CheckConfigPassword(configPassword))
                {
                    return false;
                }
                settings.shdnSettings = shdnSettings;
                SaveSettings();
                return true;
            }
        }

        public ShutdownSettings GetShutdownSettings()
        {
            lock (sync) return settings.shdnSettings.GetCopy();
        }

        /// <summary>
        /// A new SnmpCom starts without discovery state. Together with the MIB reset and
        /// systemInfoRead set to false, the next Poll reads everything again with the new settings.
        /// </summary>
        public bool SetCommunicationSettings(CommSettings commSettings, string configPassword)
        {
            lock (sync)
            {
                if (!CheckConfigPassword(configPassword))
                {
                    return false;
                }
                settings.commSettings = commSettings;
                upsMonitor.upsCom = new SnmpCom(commSettings);
                upsMonitor.ResetMib();
                systemInfoRead = false;
                SaveSettings();
                return true;
            }
        }

        public CommSettings GetCommunicationSettings()
        {
            lock (sync) return settings.commSettings.GetCopy();
        }

        /// <summary>
        /// Also called from inside other locked methods; the lock is reentrant for the same thread,
        /// so this does not block.
        /// </summary>
        public bool CheckConfigPassword(string configPassword)
        {
            lock (sync) return configPassword == settings.configPassword;
        }

        /// <summary>
        /// Once the current password matches, any new value is accepted and saved at once.
        /// </summary>
        public bool ChangeConfigPassword(string configPassword, string NewConfigPassword)
        {
            lock (sync)
            {
                if (configPassword != settings.configPassword)
                {
                    return false;
                }
                settings.configPassword = NewConfigPassword;
                SaveSettings();
                return true;
            }
        }

        /// <summary>
        /// Only clears the latch. A started OS or UPS shutdown is not cancelled, and if a reason
        /// still holds, the next Poll starts a shutdown again.
        /// </summary>
        public void ResetShdn()
        {
            lock (sync)
            {
                serviceStatus.ShuttingDown = false;
                serviceStatus.shdnReason = ShdnReason.Non;
                upsShdnCommanded = false;
            }
        }

        public string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
