using RimAlarm;
using RimWorldStub;
using Verse;
using Xunit;

namespace RimAlarm.Tests
{
    public class JobTests : ModFixture
    {
        [Fact]
        public void SettingsWrittenComeBackAfterRestart_AndMissingFileGivesDefaults()
        {
            RimAlarmSettings settings = RimAlarmMod.Settings;
            Assert.True(settings.playSound);
            Assert.Equal(60, settings.alarmMinutes);
            Assert.Equal("I have something to do.", settings.customMessage);

            settings.playSound = false;
            settings.useExactTime = true;
            settings.targetHour = 7;
            settings.customMessage = "Feed the cat";
            Mod.WriteSettings();
            Load();

            Assert.NotSame(settings, RimAlarmMod.Settings);
            Assert.False(RimAlarmMod.Settings.playSound);
            Assert.True(RimAlarmMod.Settings.useExactTime);
            Assert.Equal(7, RimAlarmMod.Settings.targetHour);
            Assert.Equal(10, RimAlarmMod.Settings.snoozeMinutes);
            Assert.Equal("Feed the cat", RimAlarmMod.Settings.customMessage);
        }

        [Fact]
        public void MainTabOpensFromMainButtonDefAndShowsNoAlarm()
        {
            Find.WindowStack.Add(DefDatabase<MainButtonDef>.GetNamedSilentFail("RimAlarm").TabWindow);

            string screen = Host.Frame();

            Assert.Contains("=== MainTabWindow_RimAlarm ===", screen);
            Assert.Contains("No alarm is set.", screen);
        }
    }
}
