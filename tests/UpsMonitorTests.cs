using System.Net;
using AlviTix;
using Xunit;

namespace AlviTix.Tests
{
    [Collection("Ups")]
    public class UpsMonitorTests
    {
        const string TempBad = "\"1.3.6.1.2.1.33.1.6.3.5\"", LowBattery = "\"1.3.6.1.2.1.33.1.6.3.3\"", InputBad = "\"1.3.6.1.2.1.33.1.6.3.6\"";
        readonly UpsStandIn ups;
        readonly UpsMonitor upsMonitor = new UpsMonitor();

        public UpsMonitorTests(UpsStandIn ups)
        {
            this.ups = ups;
            upsMonitor.upsCom = new SnmpCom(new CommSettings { ip = IPAddress.Parse("127.0.0.1") });
        }

        [Fact]
        public void ReadsSystemInfoStateAndAlarms()
        {
            ups.SetState(",\"upsInput\": 2, \"upsChargeLevel\": 3, \"upsAmbTemperature\": 61, \"upsBattlemodeLease\": 600, \"alarms\": [" + TempBad + "," + LowBattery + "]");
            upsMonitor.GetSystemInfo();
            upsMonitor.GetBasicSystemState();
            upsMonitor.GetUpsAlarms();

            UpsMib upsMib = upsMonitor.upsMib;
            Assert.Equal("UPS-1", upsMib.sysName);
            Assert.Equal("Server room", upsMib.sysLocation);
            Assert.Equal(UpsMib.UpsInput.Fail, upsMib.upsInput);
            Assert.Equal(UpsMib.UpsChargeLevel.Between15and24, upsMib.upsChargeLevel);
            Assert.Equal(61, upsMib.upsAmbTemperature);
            Assert.Equal(600, upsMib.upsBattlemodeLease);
            Assert.True(upsMib.upsAlarmTempBad && upsMib.upsAlarmLowBattery);
            Assert.False(upsMib.upsAlarmInputBad || upsMib.upsAlarmBatteryBad);
        }

        [Fact]
        public void AlarmsFollowTheTableFromOneReadToTheNext()
        {
            ups.SetState(",\"alarms\": [" + TempBad + "," + LowBattery + "," + InputBad + "]");
            upsMonitor.GetUpsAlarms();
            Assert.True(upsMonitor.upsMib.upsAlarmTempBad && upsMonitor.upsMib.upsAlarmLowBattery && upsMonitor.upsMib.upsAlarmInputBad);

            ups.SetState(",\"alarms\": [" + InputBad + "]");
            upsMonitor.GetUpsAlarms();
            Assert.True(upsMonitor.upsMib.upsAlarmInputBad);
            Assert.False(upsMonitor.upsMib.upsAlarmTempBad || upsMonitor.upsMib.upsAlarmLowBattery);

            ups.SetState("");
            upsMonitor.GetUpsAlarms();
            Assert.False(upsMonitor.upsMib.upsAlarmInputBad);
        }

        [Fact]
        public void ShutdownCommandAndAbortReachTheUps()
        {
            upsMonitor.SetDelayedShutdownCmd(300);
            upsMonitor.GetBasicSystemState();
            Assert.Equal(300, upsMonitor.upsMib.upsShutdownDelay);

            upsMonitor.AbortShdn();
            upsMonitor.GetBasicSystemState();
            Assert.Equal(0, upsMonitor.upsMib.upsShutdownDelay);
        }

        [Theory]
        [InlineData("127.0.0.2", "m359", SnmpErrorCode.NoResponce)]
        [InlineData("127.0.0.1", "nobody", SnmpErrorCode.WrongUserOrPassword)]
        public void CommunicationErrors(string ip, string userName, SnmpErrorCode errorCode)
        {
            upsMonitor.upsCom = new SnmpCom(new CommSettings { ip = IPAddress.Parse(ip), userName = userName });
            Assert.Equal(errorCode, Assert.Throws<SnmpComException>(() => upsMonitor.GetBasicSystemState()).ErrorCode);
        }
    }
}
