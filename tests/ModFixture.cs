using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RimAlarm;
using RimWorldStub;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RimAlarm.Tests
{
    /// <summary>
    /// Loads the repository's mod folder into the stand-in as the game would, with a fresh
    /// settings folder and the mod's static state reset, and collects the messages and sounds.
    /// </summary>
    public abstract class ModFixture : IDisposable
    {
        protected static readonly string ModRoot = FindModRoot();
        protected readonly string SettingsFolder = Path.Combine(Path.GetTempPath(), "RimAlarmTests", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Reports = new List<string>();
        protected Mod Mod;

        protected ModFixture()
        {
            foreach (string name in new[] { "alarmActive", "alarmWindowOpen", "activeMessage", "alarmStartedAt", "alarmEndsAt" })
            {
                FieldInfo field = Field(typeof(RimAlarmManager), name);
                field.SetValue(null, name == "activeMessage" ? string.Empty : Activator.CreateInstance(field.FieldType));
            }

            foreach (string name in new[] { "durationBuffer", "hourBuffer", "minuteBuffer", "snoozeBuffer" })
            {
                Field(typeof(RimAlarmUI), name).SetValue(null, null);
            }

            Host.SettingsFolder = SettingsFolder;
            Host.Report = Reports.Add;
            DefDatabase<SoundDef>.Clear();
            Load();
        }

        /// <summary>
        /// Loads the mod folder and starts a game, as at a game start; called again it is a restart.
        /// </summary>
        protected void Load()
        {
            Mod = Host.LoadMod(ModRoot).Single();
            new Game();
        }

        protected static void OpenTab()
        {
            Find.WindowStack.Add(DefDatabase<MainButtonDef>.GetNamedSilentFail("RimAlarm").TabWindow);
        }

        /// <summary>
        /// Starts an alarm, moves its end time into the past and runs a frame, so it rings.
        /// </summary>
        protected static string Ring()
        {
            RimAlarmManager.StartFromSettings();
            Field(typeof(RimAlarmManager), "alarmEndsAt").SetValue(null, DateTime.Now.AddMinutes(-1));
            return Host.Frame();
        }

        protected static FieldInfo Field(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        private static string FindModRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "RimAlarmMod.cs")))
            {
                dir = Path.GetDirectoryName(dir);
            }

            return dir;
        }

        public void Dispose()
        {
            if (Directory.Exists(SettingsFolder))
            {
                Directory.Delete(SettingsFolder, true);
            }
        }
    }
}
