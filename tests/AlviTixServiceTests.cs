using System.Net;
using AlviTix;
using Xunit;

namespace AlviTix.Tests
{
    [Collection("Ups")]
    public class AlviTixServiceTests
    {
        const string TempBad = "\"1.3.6.1.2.1.33.1.6.3.5\"";
        readonly UpsStandIn ups;
        readonly string settingsFile;
        readonly AlviTixService alviTix;

        public AlviTixServiceTests(UpsStandIn ups)
        {
            this.ups = ups;
            settingsFile = ups.NewSettingsFile();
            alviTix = new AlviTixService(settingsFile);
        }

        // Polls with the UPS shutdown command and the OS shutdown off, to see the decision alone.
        ServiceStatus Poll(string state, bool enableCommLostShdn = false)
        {
            alviTix.SetShutdownSettings(new ShutdownSettings { enableUpsShdn = false, enableWinShdn = false, enableOverTempShdn = true, enableCommLostShdn = enableCommLostShdn });
            ups.SetState(state);
            alviTix.Poll();
            return alviTix.GetServiceStatus();
        }

        [Fact]
        public void StatusAndMibFollowTheUps()
        {
            ups.SetState("");
            alviTix.Poll();
            Assert.False(alviTix.GetServiceStatus().CommProblem);
            Assert.Equal(UpsState.OK, alviTix.GetServiceStatus().upsState);
            Assert.Equal("UPS-1", alviTix.GetUpsMib().sysName);

            alviTix.SetCommunicationSettings(new CommSettings { ip = IPAddress.Parse("127.0.0.2") });
            alviTix.Poll();
            ServiceStatus serviceStatus = alviTix.GetServiceStatus();
            Assert.True(serviceStatus.CommProblem);
            Assert.Equal(UpsState.NotDetected, serviceStatus.upsState);
            Assert.Equal("NoResponce", serviceStatus.shortErrorDescription);
            Assert.Equal("", alviTix.GetUpsMib().sysName);
            Assert.False(serviceStatus.ShuttingDown);
        }

        [Fact]
        public void BattCriticalShutsDownAndReturningInputAbortsTheUpsShutdown()
        {
            ups.SetState(",\"upsInput\": 2, \"upsChargeLevel\": 3");
            alviTix.Poll();
            Assert.True(alviTix.GetServiceStatus().ShuttingDown);
            Assert.Equal(ShdnReason.BattCritical, alviTix.GetServiceStatus().shdnReason);
            Assert.Contains("shutdown /s /t 10", ups.ShutdownLog());
            alviTix.Poll();
            Assert.Equal(120, alviTix.GetUpsMib().upsShutdownDelay);

            ups.SetState("");
            alviTix.Poll();
            alviTix.Poll();
            Assert.Equal(0, alviTix.GetUpsMib().upsShutdownDelay);
            Assert.True(alviTix.GetServiceStatus().ShuttingDown);

            alviTix.ResetShdn();
            Assert.False(alviTix.GetServiceStatus().ShuttingDown);
            Assert.Equal(ShdnReason.Non, alviTix.GetServiceStatus().shdnReason);
        }

        [Fact]
        public void SettingsAndConfigPasswordAreKeptAcrossRestarts()
        {
            Assert.True(alviTix.ChangeConfigPassword("", "secret"));
            Assert.False(alviTix.ChangeConfigPassword("wrong", "other"));
            alviTix.SetShutdownSettings(new ShutdownSettings { upsShdnDelay = 300 });
            CommSettings commSettings = alviTix.GetCommunicationSettings();
            commSettings.userName = "operator";
            alviTix.SetCommunicationSettings(commSettings);

            AlviTixService restarted = new AlviTixService(settingsFile);
            Assert.True(restarted.CheckConfigPassword("secret"));
            Assert.False(restarted.CheckConfigPassword("other"));
            Assert.Equal(300u, restarted.GetShutdownSettings().upsShdnDelay);
            Assert.Equal("operator", restarted.GetCommunicationSettings().userName);
            Assert.Equal(IPAddress.Parse("127.0.0.1"), restarted.GetCommunicationSettings().ip);
        }

        [Theory]
        [InlineData(1, 11, UpsState.OK)]
        [InlineData(1, 3, UpsState.OK_BattCritical)]
        [InlineData(2, 11, UpsState.OnBatt)]
        [InlineData(2, 6, UpsState.LowBatt)]
        [InlineData(2, 3, UpsState.BattCritical)]
        public void StateFollowsInputAndChargeThresholds(int upsInput, int upsChargeLevel, UpsState upsState)
        {
            Assert.Equal(upsState, Poll(",\"upsInput\": " + upsInput + ", \"upsChargeLevel\": " + upsChargeLevel).upsState);
        }

        [Theory]
        [InlineData(0, ShdnReason.OverTemp)]
        [InlineData(600, ShdnReason.Non)]
        public void OverTempShutsDownUnlessBattleMode(int upsBattlemodeLease, ShdnReason shdnReason)
        {
            ServiceStatus serviceStatus = Poll(",\"alarms\": [" + TempBad + "], \"upsBattlemodeLease\": " + upsBattlemodeLease);
            Assert.Equal(shdnReason, serviceStatus.shdnReason);
            Assert.Equal(shdnReason != ShdnReason.Non, serviceStatus.ShuttingDown);
        }

        [Theory]
        [InlineData(true, ShdnReason.CommLost)]
        [InlineData(false, ShdnReason.Non)]
        public void CommLostShutsDownWhenEnabled(bool enableCommLostShdn, ShdnReason shdnReason)
        {
            alviTix.SetCommunicationSettings(new CommSettings { ip = IPAddress.Parse("127.0.0.2") });
            Assert.Equal(shdnReason, Poll("", enableCommLostShdn).shdnReason);
        }

        [Fact]
        public void UpsShutdownFromOtherStationShutsDown()
        {
            UpsMonitor otherStation = new UpsMonitor();
            otherStation.upsCom = new SnmpCom(alviTix.GetCommunicationSettings());
            otherStation.SetDelayedShutdownCmd(60);
            try
            {
                Assert.Equal(ShdnReason.FromOtherStation, Poll("").shdnReason);
            }
            finally
            {
                otherStation.AbortShdn();
            }
        }
    }
}
