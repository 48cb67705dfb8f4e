using System;
using System.Linq;
using System.Text.RegularExpressions;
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
            // These are the defaults, since the new settings folder has no file yet.
            Assert.True(settings.playSound);
            Assert.Equal(60, settings.alarmMinutes);
            Assert.Equal("I have something to do.", settings.customMessage);

            settings.playSound = false;
            settings.useExactTime = true;
            settings.targetHour = 7;
            settings.customMessage = "Feed the cat";
            Mod.WriteSettings();
            Load();

            // Load creates a new Mod, so a different settings object proves the values were read
            // back from the file.
            Assert.NotSame(settings, RimAlarmMod.Settings);
            Assert.False(RimAlarmMod.Settings.playSound);
            Assert.True(RimAlarmMod.Settings.useExactTime);
            Assert.Equal(7, RimAlarmMod.Settings.targetHour);
            // Snooze was never changed, so it comes back as its default of 10.
            Assert.Equal(10, RimAlarmMod.Settings.snoozeMinutes);
            Assert.Equal("Feed the cat", RimAlarmMod.Settings.customMessage);
        }

        [Fact]
        public void SettingsPageChangesSoundAndSnooze_AndClosingKeepsThem()
        {
            Find.WindowStack.Add(new Dialog_ModSettings(Mod));
            // On the settings page, box 1 is the sound switch and field 1 the snooze minutes.
            // Close runs PreClose, which writes them before Load reads them back.
            Host.Toggle(1);
            Host.Type(1, "25");
            Host.Frame();
            Find.WindowStack.Windows.Single().Close();
            Load();

            Assert.False(RimAlarmMod.Settings.playSound);
            Assert.Equal(25, RimAlarmMod.Settings.snoozeMinutes);
        }

        [Fact]
        public void MainTabOpensFromMainButtonDefAndShowsNoAlarm()
        {
            OpenTab();

            string screen = Host.Frame();

            Assert.Contains("=== MainTabWindow_RimAlarm ===", screen);
            Assert.Contains("No alarm is set.", screen);
        }

        [Fact]
        public void StartWithMinutesArmsAlarmAndReportsSummary()
        {
            StartFiveMinutesFromTab();

            // The summary is the only report. The remaining time reads 4m 59s or 5m 00s depending
            // on whether a second passed before it was formatted.
            Assert.Matches("^message: Alarm set: (4m 59s|5m 00s) left, rings at " + RimAlarmManager.AlarmEndsAt.ToString("HH:mm") + "$", Reports.Single());
        }

        [Fact]
        public void ExactTimeEndsLaterTodayOrTomorrowWhenReached()
        {
            OpenTab();
            // Toggling box 1 on the tab selects exact time. After that, fields 2 and 3 take the
            // hour and the minute, as StartAt uses them.
            Host.Toggle(1);
            Host.Frame();

            DateTime soon = DateTime.Now.AddMinutes(2);
            StartAt(soon);
            // The end falls at the start of the typed minute. For example, typing 14:32 at
            // 14:30:40 ends at 14:32:00, between 1 and 2 minutes away.
            Assert.Equal(soon.ToString("HH:mm:00"), RimAlarmManager.AlarmEndsAt.ToString("HH:mm:ss"));
            Assert.InRange((RimAlarmManager.AlarmEndsAt - DateTime.Now).TotalMinutes, 1, 2);

            // The current hour and minute have already been reached, so the alarm ends at that
            // minute tomorrow. For example, at 14:30:40 it ends 23h 59m 20s away, about 23.989
            // hours.
            StartAt(DateTime.Now);
            Assert.InRange((RimAlarmManager.AlarmEndsAt - DateTime.Now).TotalHours, 23.98, 24);
        }

        private static void StartAt(DateTime time)
        {
            Host.Type(2, time.ToString("HH"));
            Host.Type(3, time.ToString("mm"));
            Host.Click("Start alarm");
            Host.Frame();
        }

        [Fact]
        public void CancelEndsTheAlarm()
        {
            RimAlarmManager.StartFromSettings();
            OpenTab();
            Host.Click("Cancel alarm");
            Host.Frame();

            Assert.False(RimAlarmManager.AlarmActive);
            Assert.Equal("message: Alarm cancelled.", Reports.Last());
        }

        [Fact]
        public void DueAlarmPausesPlaysSoundAndOpensOneRingingDialog()
        {
            // ModFixture clears the sound defs, so MessageAlert is registered here for the ringing
            // alarm to play.
            DefDatabase<SoundDef>.Add(new SoundDef { defName = "MessageAlert" });

            string screen = Ring();
            // The frame in Ring opens the dialog. A further frame must still leave exactly one
            // ringing dialog.
            Host.Frame();

            Assert.Equal(TimeSpeed.Paused, Find.TickManager.CurTimeSpeed);
            Assert.Equal("sound: MessageAlert", Reports.Last());
            Assert.Single(Find.WindowStack.Windows.OfType<Dialog_RimAlarmRinging>());
            Assert.Contains("I have something to do.", screen);
            Assert.Contains("Time since it was set: ", screen);
        }

        [Fact]
        public void RingingDialogAcceptEndsAlarm_SnoozeRearmsIt()
        {
            Ring();
            Host.Click("Accept");
            Host.Frame();
            Host.Frame();

            Assert.Empty(Find.WindowStack.Windows);
            Assert.False(RimAlarmManager.AlarmActive);

            Ring();
            // The label carries the default snooze of 10 minutes, so the alarm is rearmed to end
            // about 600 seconds from now.
            Host.Click("Snooze (10 min)");
            Host.Frame();

            Assert.Empty(Find.WindowStack.Windows);
            Assert.True(RimAlarmManager.AlarmActive);
            Assert.InRange((RimAlarmManager.AlarmEndsAt - DateTime.Now).TotalSeconds, 598, 600);
        }

        [Fact]
        public void StartWhileAlarmRunsReplacesIt()
        {
            // An alarm is already armed from the settings, so the five-minute start from the tab
            // has to replace it, ending about 300 seconds away.
            RimAlarmManager.StartFromSettings();

            StartFiveMinutesFromTab();
        }

        private static void StartFiveMinutesFromTab()
        {
            OpenTab();
            Host.Type(2, "5");
            Host.Click("Start alarm");
            Host.Frame();

            Assert.True(RimAlarmManager.AlarmActive);
            // The range allows up to two seconds between the start and this check.
            Assert.InRange((RimAlarmManager.AlarmEndsAt - DateTime.Now).TotalSeconds, 298, 300);
        }
    }
}
