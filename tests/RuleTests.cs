/*
 * Checks the mod's smaller rules on top of ModFixture: how remaining time is formatted, how the
 * settings page reads a number field, which sound a ringing alarm chooses, and that the keyed
 * strings file holds every key the source translates. Inputs go through the same queued host input
 * and frames as the other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RimWorldStub;
using Verse;
using Xunit;

namespace RimAlarm.Tests
{
    public class RuleTests : ModFixture
    {
        [Theory]
        [InlineData(3 * 3600 + 5 * 60 + 12, "3h 05m")]
        [InlineData(65, "1m 05s")]
        [InlineData(12.4, "12s")]
        [InlineData(26 * 3600, "26h 00m")]
        [InlineData(-5, "0s")]
        public void FormatTimeSpanShowsTwoLargestUnits(double seconds, string expected)
        {
            Assert.Equal(expected, RimAlarmManager.FormatTimeSpan(TimeSpan.FromSeconds(seconds)));
        }

        [Theory]
        [InlineData("500", 120)]
        [InlineData("0", 1)]
        [InlineData("abc", 10)]
        [InlineData("", 10)]
        public void IntFieldClampsNumbersAndIgnoresOtherText(string typed, int expected)
        {
            Find.WindowStack.Add(new Dialog_ModSettings(Mod));
            Host.Type(1, typed);
            Host.Frame();

            Assert.Equal(expected, RimAlarmMod.Settings.snoozeMinutes);
        }

        [Fact]
        public void SoundIsCustomOnlyWithItsFile_ElseFirstFallback_NoneWhenOff()
        {
            DefDatabase<SoundDef>.Add(new SoundDef { defName = "Tick_High" });
            DefDatabase<SoundDef>.Add(new SoundDef { defName = "MessageAlert" });
            RimAlarmMod.Settings.playSound = false;
            Ring();
            Assert.DoesNotContain(Reports, r => r.StartsWith("sound: "));

            RimAlarmMod.Settings.playSound = true;
            // The earlier ringing dialog is removed without Close so that the next ring starts
            // with no window open.
            Find.WindowStack.Windows.Clear();
            Ring();
            Assert.Equal("sound: MessageAlert", Reports.Last());

            string sounds = Directory.CreateDirectory(Path.Combine(SettingsFolder, "Sounds", "RimAlarm")).FullName;
            File.WriteAllText(Path.Combine(sounds, "RimAlarm_Alarm.ogg"), string.Empty);
            // A content pack rooted at the settings folder makes
            // Sounds/RimAlarm/RimAlarm_Alarm.ogg exist under the mod root, so the custom sound is
            // chosen over the fallbacks.
            RimAlarmMod.ContentPack = new ModContentPack(SettingsFolder);
            Find.WindowStack.Windows.Clear();
            Ring();
            Assert.Equal("sound: RimAlarm_Alarm", Reports.Last());
        }

        [Fact]
        public void EveryKeyTheSourceTranslatesIsInTheKeyedFile()
        {
            string source = File.ReadAllText(Path.Combine(ModRoot, "src", "RimAlarmMod.cs"));
            // Only literals starting with RimAlarm_ that are directly followed by .Translate are
            // found. The count of 24 has to change whenever such a key is added or removed.
            string[] keys = Regex.Matches(source, "\"(RimAlarm_\\w+)\"\\.Translate").Select(m => m.Groups[1].Value).Distinct().ToArray();

            Assert.Equal(24, keys.Length);
            // Translate gives the key back when the keyed file lacks it, so a different result
            // proves the key is present. The two arguments fill {0} and {1}.
            Assert.All(keys, key => Assert.NotEqual(key, key.Translate("a", "b").ToString()));
        }
    }
}
