/*
 * Drives AlviTixService against the agent run by the shared UpsStandIn fixture. Each test writes
 * UPS state, calls Poll, and then reads back ServiceStatus, UpsMib or the stored settings. Every
 * test instance gets its own settings file copied by the fixture, so passwords and settings
 * written by one test stay out of the others. The agent and its state file are shared by every
 * test in the collection.
 */
using System.Net;
using Xunit;

namespace AlviTix.Tests
{
    /// <summary>
    /// Joining the "Ups" collection hands the constructor the single UpsStandIn instance. xUnit
    /// also runs tests in one collection one after another, so these never overlap with
    /// MainFormTests, which writes the same state file.
    /// </summary>
    [Collection("Ups")]
    public class AlviTixServiceTests
    {
        readonly UpsStandIn ups;
        readonly string settingsFile;
        readonly AlviTixService alviTix;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a fresh service on
        /// a fresh settings file.
        /// </summary>
        public AlviTixServiceTests(UpsStandIn ups)
        {
            this.ups = ups;
            settingsFile = ups.NewSettingsFile();
            alviTix = new AlviTixService(settingsFile);
        }

        // Polls with the UPS and OS shutdowns off, to see the decision alone.
        ServiceStatus Poll(string state, bool enableCommLostShdn = false)
        {
            // "" is accepted as the config password only while none has been set. Reapplying the
            // settings on each call also overrides anything the test set earlier.
            alviTix.SetShutdownSettings(new ShutdownSettings { enableUpsShdn = false, enableWinShdn = false, enableOverTempShdn = true, enableCommLostShdn = enableCommLostShdn }, "");
            ups.SetState(state);
            alviTix.Poll();
            return alviTix.GetServiceStatus();
        }

        [Fact]
        public void StatusAndMibFollowTheUps()
        {
            // Every state string begins with a comma because SetState splices it in after the last
            // member of the base state.json; sysName is not set here, so it comes from that base.
            ServiceStatus serviceStatus = Poll(",\"upsChargeLevel\": 9, \"upsAmbTemperature\": 61, \"upsBattlemodeLease\": 600");
            Assert.Equal(UpsState.OK, serviceStatus.upsState);
            Assert.False(serviceStatus.CommProblem);
            UpsMib upsMib = alviTix.GetUpsMib();
            Assert.Equal("UPS-1", upsMib.sysName);
            Assert.Equal(UpsMib.UpsChargeLevel.Between75and84, upsMib.upsChargeLevel);
            Assert.Equal(61, upsMib.upsAmbTemperature);
            Assert.Equal(600, upsMib.upsBattlemodeLease);
        }

        [Fact]
        public void BattCriticalShutsDownAndReturningInputAbortsTheUpsShutdown()
        {
            // Only the custom shutdown program is switched on. The shutdown command is run with
            // the fixture's stubs first on PATH, and the test reads what lands in SHUTDOWN_LOG.
            alviTix.SetShutdownSettings(new ShutdownSettings { enableCustomShdnProg = true }, "");
            ups.SetState(",\"upsInput\": 2, \"upsChargeLevel\": 3");
            alviTix.Poll();
            Assert.Equal(ShdnReason.BattCritical, alviTix.GetServiceStatus().shdnReason);
            Assert.Contains("shutdown /s /t 10", ups.ShutdownLog());
            // The UPS shutdown delay is checked after a second poll, and it reads 120, the default
            // upsShdnDelay.
            alviTix.Poll();
            Assert.Equal(120, alviTix.GetUpsMib().upsShutdownDelay);

            // The empty string restores the base state. Two polls later the UPS delay reads 0, but
            // the service still reports ShuttingDown until ResetShdn clears it.
            ups.SetState("");
            alviTix.Poll();
            alviTix.Poll();
            Assert.Equal(0, alviTix.GetUpsMib().upsShutdownDelay);
            Assert.True(alviTix.GetServiceStatus().ShuttingDown);
            alviTix.ResetShdn();
            Assert.False(alviTix.GetServiceStatus().ShuttingDown);
        }

        [Fact]
        public void SettingsAndConfigPasswordAreKeptAcrossRestarts()
        {
            // This succeeds with "" as the current password because none is set yet; the next call
            // fails because "wrong" doesn't match.
            Assert.True(alviTix.ChangeConfigPassword("", "secret"));
            Assert.False(alviTix.ChangeConfigPassword("wrong", "other"));
            alviTix.SetShutdownSettings(new ShutdownSettings { upsShdnDelay = 300 }, "secret");
            alviTix.SetCommunicationSettings(new CommSettings { ip = IPAddress.Parse("127.0.0.2") }, "secret");
            Assert.False(alviTix.SetShutdownSettings(new ShutdownSettings(), ""));
            Assert.False(alviTix.SetCommunicationSettings(new CommSettings(), ""));

            // A second service on the same file must read back what the first one saved.
            AlviTixService restarted = new AlviTixService(settingsFile);
            Assert.True(restarted.CheckConfigPassword("secret"));
            Assert.Equal(300u, restarted.GetShutdownSettings().upsShdnDelay);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), restarted.GetCommunicationSettings().ip);
        }

        [Theory]
        [InlineData(1, 3, UpsState.OK_BattCritical)]
        [InlineData(2, 11, UpsState.OnBatt)]
        [InlineData(2, 6, UpsState.LowBatt)]
        public void StateFollowsInputAndChargeThresholds(int upsInput, int upsChargeLevel, UpsState upsState)
        {
            // With input 2, charge 11 gives OnBatt and charge 6 gives LowBatt, so the LowBatt
            // threshold lies above 6 and at or below 11.
            Assert.Equal(upsState, Poll(",\"upsInput\": " + upsInput + ", \"upsChargeLevel\": " + upsChargeLevel).upsState);
        }

        [Theory]
        [InlineData(0, ShdnReason.OverTemp)]
        [InlineData(600, ShdnReason.Non)]
        public void OverTempShutsDownUnlessBattleMode(int upsBattlemodeLease, ShdnReason shdnReason)
        {
            // The same alarm yields OverTemp with a lease of 0 but no shutdown with 600, since
            // Poll enables enableOverTempShdn.
            Assert.Equal(shdnReason, Poll(",\"alarms\": [\"1.3.6.1.2.1.33.1.6.3.5\"], \"upsBattlemodeLease\": " + upsBattlemodeLease).shdnReason);
        }

        [Theory]
        [InlineData("127.0.0.2", "m359", true, ShdnReason.CommLost, "NoResponce")]
        [InlineData("127.0.0.2", "m359", false, ShdnReason.Non, "NoResponce")]
        [InlineData("127.0.0.1", "nobody", false, ShdnReason.Non, "WrongUserOrPassword")]
        public void CommLostShutsDownWhenEnabled(string ip, string userName, bool enableCommLostShdn, ShdnReason shdnReason, string error)
        {
            alviTix.SetCommunicationSettings(new CommSettings { ip = IPAddress.Parse(ip), userName = userName }, "");
            ServiceStatus serviceStatus = Poll("", enableCommLostShdn);
            Assert.Equal(shdnReason, serviceStatus.shdnReason);
            Assert.Equal(UpsState.NotDetected, serviceStatus.upsState);
            Assert.Equal(error, serviceStatus.shortErrorDescription);
        }

        [Fact]
        public void AlarmsFollowTheUpsAlarmTableFromOnePollToTheNext()
        {
            Poll(",\"alarms\": [\"1.3.6.1.2.1.33.1.6.3.5\", \"1.3.6.1.2.1.33.1.6.3.3\", \"1.3.6.1.2.1.33.1.6.3.6\"]");
            Assert.True(alviTix.GetUpsMib().upsAlarmTempBad && alviTix.GetUpsMib().upsAlarmLowBattery && alviTix.GetUpsMib().upsAlarmInputBad);
            // The second poll keeps only the last of the three OIDs, and the two flags no longer
            // listed drop out. This shows the flags are rebuilt from each poll's alarm table and
            // not accumulated.
            Poll(",\"alarms\": [\"1.3.6.1.2.1.33.1.6.3.6\"]");
            Assert.True(alviTix.GetUpsMib().upsAlarmInputBad);
            Assert.False(alviTix.GetUpsMib().upsAlarmTempBad || alviTix.GetUpsMib().upsAlarmLowBattery);
        }

        [Fact]
        public void UpsShutdownFromOtherStationShutsDown()
        {
            // A separate UpsMonitor with the same communication settings sends a delayed shutdown
            // of 60 to the agent. The service's next poll reports FromOtherStation.
            UpsMonitor otherStation = new UpsMonitor();
            otherStation.upsCom = new SnmpCom(alviTix.GetCommunicationSettings());
            otherStation.SetDelayedShutdownCmd(60);
            Assert.Equal(ShdnReason.FromOtherStation, Poll("").shdnReason);
            // This cancels the command on the shared agent, which later tests in the collection
            // also poll.
            otherStation.AbortShdn();
        }
    }
}
