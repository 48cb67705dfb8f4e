/*
 * Runs a real-time alarm inside RimWorld. The main tab panel and the mod settings page edit one
 * shared settings object, and the panel's start button has RimAlarmManager compute an end time,
 * either from a minute count or from the next time the clock reaches a chosen hour and minute.
 * RimAlarmGameComponent passes each game update to RimAlarmManager.Update, which compares the
 * system clock with that end time. When the end time is reached, the manager pauses the game, may
 * play a sound and opens Dialog_RimAlarmRinging, then stops checking until that dialog closes.
 * Accept only closes the dialog, while snooze rearms the manager for a set number of minutes.
 * Alarm state lives in static fields of RimAlarmManager, not in saved game data.
 */
using System;
using System.IO;
using UnityEngine;
using Verse;
using Verse.Sound;
using RimWorld;

namespace RimAlarm
{
    /// <summary>
    /// RimWorld creates this Mod subclass at startup with the mod's content pack. It publishes the
    /// pack and the loaded settings through static fields, so the static manager and UI classes can
    /// reach them without an instance.
    /// </summary>
    public class RimAlarmMod : Mod
    {
        /// <summary>
        /// Shared settings object read and edited by RimAlarmManager, RimAlarmUI and the ringing
        /// dialog. The first two store a fresh default instance here if it is still null.
        /// </summary>
        public static RimAlarmSettings Settings;
        /// <summary>
        /// Kept so CustomAlarmSoundFileExists can find the mod's root folder on disk.
        /// </summary>
        public static ModContentPack ContentPack;

        public RimAlarmMod(ModContentPack content) : base(content)
        {
            ContentPack = content;
            // GetSettings loads the saved values, or defaults if none are saved, and ties them to
            // this mod so they are written back when settings are saved.
            Settings = GetSettings<RimAlarmSettings>();
        }

        /// <summary>
        /// A non-empty name makes the mod appear in the game's mod settings list, which then calls
        /// DoSettingsWindowContents.
        /// </summary>
        public override string SettingsCategory()
        {
            return "RimAlarm";
        }

        public override void DoSettingsWindowContents(Rect inRect)
        {
            RimAlarmUI.DrawSettings(inRect);
        }
    }

    /// <summary>
    /// Holds both the alarm setup and user preferences. The panel edits these fields directly, and
    /// StartFromSettings reads them once when an alarm starts.
    /// </summary>
    public class RimAlarmSettings : ModSettings
    {
        public bool playSound = true;
        /// <summary>
        /// Countdown length in minutes, kept between 1 and 1440 by the UI field and by
        /// StartFromSettings.
        /// </summary>
        public int alarmMinutes = 60;

        // Exact time mode.
        public bool useExactTime = false;
        /// <summary>
        /// Local clock time used when useExactTime is on, with hour 0-23 and minute 0-59.
        /// </summary>
        public int targetHour = 22;
        public int targetMinute = 0;

        // Snooze duration.
        public int snoozeMinutes = 10;

        public string customMessage = "I have something to do.";

        /// <summary>
        /// Each key's default equals the field's initializer, so a missing key on load gives the
        /// same value as a fresh install.
        /// </summary>
        public override void ExposeData()
        {
            Scribe_Values.Look(ref playSound, "playSound", true);
            Scribe_Values.Look(ref alarmMinutes, "alarmMinutes", 60);
            Scribe_Values.Look(ref useExactTime, "useExactTime", false);
            Scribe_Values.Look(ref targetHour, "targetHour", 22);
            Scribe_Values.Look(ref targetMinute, "targetMinute", 0);
            Scribe_Values.Look(ref snoozeMinutes, "snoozeMinutes", 10);
            Scribe_Values.Look(ref customMessage, "customMessage", "I have something to do.");
        }
    }

    /// <summary>
    /// The constructor taking a Game is the form the game uses to create game components. The
    /// component's only job is to drive the alarm's clock check.
    /// </summary>
    public class RimAlarmGameComponent : GameComponent
    {
        public RimAlarmGameComponent(Game game)
        {
        }

        /// <summary>
        /// This runs on frame updates rather than game ticks, so the alarm still fires while the
        /// game is paused.
        /// </summary>
        public override void GameComponentUpdate()
        {
            RimAlarmManager.Update();
        }
    }

    public class MainTabWindow_RimAlarm : MainTabWindow
    {
        public override Vector2 RequestedTabSize
        {
            get { return new Vector2(520f, 520f); }
        }

        public override void DoWindowContents(Rect inRect)
        {
            RimAlarmUI.DrawAlarmPanel(inRect);
        }
    }

    /// <summary>
    /// Keeps a single alarm in static fields and times it by the system clock. StartFromSettings or
    /// Snooze arm it, Update fires it, and CancelAlarm or the ringing dialog end it.
    /// </summary>
    public static class RimAlarmManager
    {
        /// <summary>
        /// alarmActive and alarmWindowOpen form a small state machine: armed is active and not
        /// open, ringing is inactive and open, and idle is both false. Update checks the clock only
        /// in the armed state.
        /// </summary>
        private static bool alarmActive = false;
        private static string activeMessage = string.Empty;
        private static bool alarmWindowOpen = false;

        /// <summary>
        /// Set on each start and snooze and never cleared, so ElapsedTime measures from the latest
        /// start or snooze, even after the alarm has rung or been cancelled.
        /// </summary>
        private static DateTime alarmStartedAt;
        private static DateTime alarmEndsAt;

        public static bool AlarmActive
        {
            get { return alarmActive; }
        }

        public static DateTime AlarmEndsAt
        {
            get { return alarmEndsAt; }
        }

        /// <summary>
        /// Drops to zero once the end time passes, so a due alarm shows 0s until Update fires it.
        /// </summary>
        public static TimeSpan RemainingTime
        {
            get
            {
                if (!alarmActive)
                {
                    return TimeSpan.Zero;
                }

                TimeSpan span = alarmEndsAt - DateTime.Now;
                return span.TotalSeconds > 0 ? span : TimeSpan.Zero;
            }
        }

        public static TimeSpan ElapsedTime
        {
            get
            {
                // default(DateTime) means no alarm has been started this session.
                if (alarmStartedAt == default(DateTime))
                {
                    return TimeSpan.Zero;
                }

                TimeSpan span = DateTime.Now - alarmStartedAt;
                return span.TotalSeconds > 0 ? span : TimeSpan.Zero;
            }
        }

        public static void StartFromSettings()
        {
            RimAlarmSettings settings = GetSettings();

            // Clamping writes back into the settings object, so out-of-range saved or typed values
            // are corrected in place before use.
            settings.alarmMinutes = Clamp(settings.alarmMinutes, 1, 1440);
            settings.targetHour = Clamp(settings.targetHour, 0, 23);
            settings.targetMinute = Clamp(settings.targetMinute, 0, 59);
            settings.snoozeMinutes = Clamp(settings.snoozeMinutes, 1, 120);

            alarmStartedAt = DateTime.Now;
            // The message is captured now, so later edits to the text field do not change what
            // this alarm shows when it rings.
            activeMessage = string.IsNullOrEmpty(settings.customMessage) ? "RimAlarm" : settings.customMessage;

            if (settings.useExactTime)
            {
                DateTime now = DateTime.Now;
                // Builds today's date at the chosen hour and minute, with zero seconds.
                DateTime target = new DateTime(
                    now.Year,
                    now.Month,
                    now.Day,
                    settings.targetHour,
                    settings.targetMinute,
                    0
                );

                // A time already reached today means the next day. At 22:30 a 22:00 target becomes
                // 22:00 tomorrow, while at 21:00 it stays today. A target equal to now also rolls
                // over, so the alarm never ends at the moment it starts.
                if (target <= now)
                {
                    target = target.AddDays(1);
                }

                alarmEndsAt = target;
            }
            else
            {
                // Example: at 14:10 with alarmMinutes 60, the alarm ends at 15:10.
                alarmEndsAt = DateTime.Now.AddMinutes(settings.alarmMinutes);
            }

            alarmActive = true;
            alarmWindowOpen = false;

            // The summary is built after alarmActive is set; otherwise it would report no active
            // alarm.
            Messages.Message("RimAlarm_AlarmActivated".Translate(GetAlarmSummary()), MessageTypeDefOf.PositiveEvent, false);
        }

        /// <summary>
        /// Returns the manager to idle. Only the panel's cancel button calls this.
        /// </summary>
        public static void CancelAlarm()
        {
            alarmActive = false;
            alarmWindowOpen = false;
            activeMessage = string.Empty;

            Messages.Message("RimAlarm_AlarmCancelled".Translate(), MessageTypeDefOf.NeutralEvent, false);
        }

        /// <summary>
        /// Rearms from now rather than from the old end time. The 1-120 range matches the snooze
        /// settings field, so 0 becomes 1 and 500 becomes 120.
        /// </summary>
        public static void Snooze(int minutes)
        {
            int clampedMinutes = Clamp(minutes, 1, 120);

            alarmStartedAt = DateTime.Now;
            alarmEndsAt = DateTime.Now.AddMinutes(clampedMinutes);
            alarmActive = true;
            alarmWindowOpen = false;

            Messages.Message("RimAlarm_AlarmSnoozed".Translate(clampedMinutes), MessageTypeDefOf.NeutralEvent, false);
        }

        /// <summary>
        /// Runs on each game update and returns early in every state except armed. The open-window
        /// flag keeps it from stacking more dialogs.
        /// </summary>
        public static void Update()
        {
            if (!alarmActive || alarmWindowOpen)
            {
                return;
            }

            if (DateTime.Now >= alarmEndsAt)
            {
                TriggerAlarm();
            }
        }

        /// <summary>
        /// Called from the dialog's PreClose so that, after a snooze, Update checks the clock
        /// again.
        /// </summary>
        public static void NotifyRingingWindowClosed()
        {
            alarmWindowOpen = false;
        }

        /// <summary>
        /// Feeds the remaining time and the 24-hour end time into the translation key, for example
        /// "1h 05m" and "15:10".
        /// </summary>
        public static string GetAlarmSummary()
        {
            if (!alarmActive)
            {
                return "RimAlarm_NoActiveAlarm".Translate();
            }

            return "RimAlarm_AlarmSummary".Translate(
                FormatTimeSpan(RemainingTime),
                alarmEndsAt.ToString("HH:mm")
            );
        }

        /// <summary>
        /// Shows the two largest units. 3h 5m 12s gives "3h 05m" and 90 seconds gives "1m 30s";
        /// under a minute gives rounded whole seconds, so 12.4 s gives "12s". Hours are not split
        /// into days, so 26 hours shows "26h", and negative spans give "0s".
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            if (span.TotalHours >= 1d)
            {
                return string.Format(
                    "{0:0}h {1:00}m",
                    Math.Floor(span.TotalHours),
                    span.Minutes
                );
            }

            if (span.TotalMinutes >= 1d)
            {
                return string.Format(
                    "{0:0}m {1:00}s",
                    Math.Floor(span.TotalMinutes),
                    span.Seconds
                );
            }

            return string.Format("{0:0}s", Math.Max(0d, span.TotalSeconds));
        }

        /// <summary>
        /// Moves from armed to ringing before opening the dialog, so the next Update call returns
        /// early instead of firing again.
        /// </summary>
        private static void TriggerAlarm()
        {
            alarmActive = false;
            alarmWindowOpen = true;

            PauseGame();
            PlayAlarmSound();

            Find.WindowStack.Add(new Dialog_RimAlarmRinging(activeMessage, ElapsedTime));
        }

        /// <summary>
        /// Does nothing when no game or tick manager exists.
        /// </summary>
        private static void PauseGame()
        {
            if (Current.Game != null && Find.TickManager != null)
            {
                Find.TickManager.CurTimeSpeed = TimeSpeed.Paused;
            }
        }

        private static void PlayAlarmSound()
        {
            RimAlarmSettings settings = GetSettings();
            if (!settings.playSound)
            {
                return;
            }

            // A custom RimAlarm_Alarm sound is used first if its file exists.
            // Otherwise, vanilla fallback sounds are used.
            SoundDef sound = null;

            // The custom def is looked up only when a .wav or .ogg file with the expected name
            // sits in the mod folder.
            if (CustomAlarmSoundFileExists())
            {
                sound = DefDatabase<SoundDef>.GetNamedSilentFail("RimAlarm_Alarm");
            }

            if (sound == null)
            {
                // Names are tried in order and the first defined one plays. If none exists, no
                // sound plays.
                sound = FindFirstExistingSoundDef(
                    "LetterArrive_BadUrgent",
                    "LetterArrive_Good",
                    "LetterArrive_Neutral",
                    "LetterArrive",
                    "MessageAlert",
                    "Click",
                    "Tick_High"
                );
            }

            if (sound != null)
            {
                // Plays once through the camera, so it is heard wherever the view is.
                sound.PlayOneShotOnCamera();
            }
        }

        /// <summary>
        /// GetNamedSilentFail returns null for unknown names without logging an error, so missing
        /// defs are simply skipped.
        /// </summary>
        private static SoundDef FindFirstExistingSoundDef(params string[] defNames)
        {
            for (int i = 0; i < defNames.Length; i++)
            {
                SoundDef candidate = DefDatabase<SoundDef>.GetNamedSilentFail(defNames[i]);
                if (candidate != null)
                {
                    return candidate;
                }
            }

            return null;
        }

        private static bool CustomAlarmSoundFileExists()
        {
            ModContentPack pack = RimAlarmMod.ContentPack;

            if (pack == null || string.IsNullOrEmpty(pack.RootDir))
            {
                return false;
            }

            // Checks <mod root>/Sounds/RimAlarm/RimAlarm_Alarm with either extension.
            string basePath = Path.Combine(pack.RootDir, "Sounds", "RimAlarm", "RimAlarm_Alarm");
            return File.Exists(basePath + ".wav") || File.Exists(basePath + ".ogg");
        }

        /// <summary>
        /// Falls back to a new default instance stored in RimAlarmMod.Settings, so later callers
        /// share that same object.
        /// </summary>
        private static RimAlarmSettings GetSettings()
        {
            if (RimAlarmMod.Settings == null)
            {
                RimAlarmMod.Settings = new RimAlarmSettings();
            }

            return RimAlarmMod.Settings;
        }

        /// <summary>
        /// Bounds are inclusive; every caller passes min &lt;= max.
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }

    /// <summary>
    /// Opened by TriggerAlarm. It can be closed only with its two buttons, and closing it tells the
    /// manager the ringing state is over.
    /// </summary>
    public class Dialog_RimAlarmRinging : Window
    {
        private readonly string message;
        private readonly TimeSpan elapsed;

        public Dialog_RimAlarmRinging(string message, TimeSpan elapsed)
        {
            this.message = message;
            this.elapsed = elapsed;

            // forcePause keeps the game paused while the dialog is open. Because there is no close
            // button, no X and no closing on an outside click, accept and snooze are the only ways
            // out, and input outside the window is blocked.
            forcePause = true;
            doCloseButton = false;
            doCloseX = false;
            absorbInputAroundWindow = true;
            closeOnClickedOutside = false;
        }

        public override Vector2 InitialSize
        {
            get { return new Vector2(540f, 310f); }
        }

        /// <summary>
        /// Both buttons close the dialog through here, which clears the manager's open flag.
        /// </summary>
        public override void PreClose()
        {
            base.PreClose();
            RimAlarmManager.NotifyRingingWindowClosed();
        }

        public override void DoWindowContents(Rect inRect)
        {
            // Text.Font and Text.Anchor are global text state, so the anchor is set back to
            // UpperLeft after each centered label.
            Text.Font = GameFont.Medium;
            Widgets.Label(
                new Rect(inRect.x, inRect.y, inRect.width, 36f),
                "RimAlarm_RingingTitle".Translate()
            );

            Text.Font = GameFont.Small;

            // Rows stack on a running y: a label at 50, the message box at 92, the elapsed line at
            // 180 and buttons at 228, ending 266 px below the top of inRect.
            float y = inRect.y + 50f;
            Widgets.Label(new Rect(inRect.x, y, inRect.width, 32f), "RimAlarm_YourAlarmRang".Translate());

            y += 42f;
            Rect messageRect = new Rect(inRect.x, y, inRect.width, 72f);
            Widgets.DrawMenuSection(messageRect);
            Text.Anchor = TextAnchor.MiddleCenter;
            Widgets.Label(messageRect.ContractedBy(8f), string.IsNullOrEmpty(message) ? "RimAlarm" : message);
            Text.Anchor = TextAnchor.UpperLeft;

            y += 88f;
            // Elapsed time is read live each frame, so the shown time keeps growing while the
            // dialog is open.
            Widgets.Label(
                new Rect(inRect.x, y, inRect.width, 28f),
                "RimAlarm_TimeSinceStarted".Translate(RimAlarmManager.FormatTimeSpan(RimAlarmManager.ElapsedTime))
            );

            y += 48f;

            // Two equal buttons with a 12 px gap; a 504 px wide area gives 246 px each.
            float buttonWidth = (inRect.width - 12f) / 2f;

            if (Widgets.ButtonText(
                new Rect(inRect.x, y, buttonWidth, 38f),
                "RimAlarm_Accept".Translate()
            ))
            {
                Close();
            }

            // Falls back to defaults (10 minutes) without storing them if settings were never
            // loaded.
            RimAlarmSettings settings = RimAlarmMod.Settings ?? new RimAlarmSettings();

            if (Widgets.ButtonText(
                new Rect(inRect.x + buttonWidth + 12f, y, buttonWidth, 38f),
                "RimAlarm_Snooze".Translate(settings.snoozeMinutes)
            ))
            {
                // Snooze rearms the manager before Close runs PreClose. Both only set
                // alarmWindowOpen to false, so the alarm stays armed.
                RimAlarmManager.Snooze(settings.snoozeMinutes);
                Close();
            }
        }
    }

    /// <summary>
    /// Draws both the mod settings page and the main tab panel. Both edit RimAlarmMod.Settings
    /// directly each frame and share the static text buffers, so the snooze field shows the same
    /// text in both places.
    /// </summary>
    public static class RimAlarmUI
    {
        /// <summary>
        /// Raw text of each number field, kept across frames so partial or invalid input stays
        /// visible while the bound int keeps its last valid value.
        /// </summary>
        private static string durationBuffer;
        private static string hourBuffer;
        private static string minuteBuffer;
        private static string snoozeBuffer;

        /// <summary>
        /// A short page with only sound and snooze; the alarm itself is set from the main tab
        /// panel.
        /// </summary>
        public static void DrawSettings(Rect inRect)
        {
            RimAlarmSettings settings = GetSettings();
            EnsureBuffers(settings);

            Listing_Standard listing = new Listing_Standard();
            listing.Begin(inRect);

            listing.Label("RimAlarm_SettingsInfo".Translate());
            listing.Gap(8f);

            Rect soundRect = listing.GetRect(28f);
            DrawLeftCheckbox(soundRect, "RimAlarm_PlaySound".Translate(), ref settings.playSound);

            listing.Gap(8f);
            listing.Label("RimAlarm_SnoozeMinutes".Translate());

            Rect snoozeRect = listing.GetRect(30f);
            DrawIntField(snoozeRect, ref snoozeBuffer, ref settings.snoozeMinutes, 1, 120);

            listing.Gap(8f);
            listing.Label("RimAlarm_SettingsHint".Translate());

            listing.End();
        }

        /// <summary>
        /// Lays widgets out top to bottom on a running y offset. The status block's height and the
        /// mode section decide where later rows go.
        /// </summary>
        public static void DrawAlarmPanel(Rect inRect)
        {
            RimAlarmSettings settings = GetSettings();
            EnsureBuffers(settings);

            Rect area = inRect.ContractedBy(8f);
            float y = area.y;

            Text.Font = GameFont.Medium;
            Widgets.Label(
                new Rect(area.x, y, area.width, 36f),
                "RimAlarm_Title".Translate()
            );

            Text.Font = GameFont.Small;
            y += 44f;

            // An active alarm shows a boxed summary that recomputes the remaining time every
            // frame.
            if (RimAlarmManager.AlarmActive)
            {
                Rect statusRect = new Rect(area.x, y, area.width, 72f);
                Widgets.DrawMenuSection(statusRect);
                Widgets.Label(
                    statusRect.ContractedBy(8f),
                    "RimAlarm_CurrentAlarm".Translate(RimAlarmManager.GetAlarmSummary())
                );
                y += 84f;
            }
            else
            {
                Widgets.Label(
                    new Rect(area.x, y, area.width, 28f),
                    "RimAlarm_NoActiveAlarm".Translate()
                );
                y += 38f;
            }

            Widgets.Label(
                new Rect(area.x, y, area.width, 28f),
                "RimAlarm_CustomMessage".Translate()
            );
            y += 28f;

            // Writes straight into settings and shows a null message as empty. StartFromSettings
            // later turns an empty message into "RimAlarm".
            settings.customMessage = Widgets.TextField(
                new Rect(area.x, y, area.width, 32f),
                settings.customMessage ?? string.Empty
            );

            y += 44f;

            DrawLeftCheckbox(
                new Rect(area.x, y, area.width, 28f),
                "RimAlarm_UseExactTime".Translate(),
                ref settings.useExactTime
            );

            y += 38f;

            // Only the chosen mode's fields are drawn, but both modes keep their values, and
            // StartFromSettings picks one by the flag.
            if (!settings.useExactTime)
            {
                Widgets.Label(
                    new Rect(area.x, y, area.width, 28f),
                    "RimAlarm_DurationMinutes".Translate()
                );

                y += 28f;

                DrawIntField(
                    new Rect(area.x, y, 160f, 32f),
                    ref durationBuffer,
                    ref settings.alarmMinutes,
                    1,
                    1440
                );

                Widgets.Label(
                    new Rect(area.x + 172f, y + 6f, area.width - 172f, 24f),
                    "RimAlarm_Max24Hours".Translate()
                );

                y += 48f;
            }
            else
            {
                Widgets.Label(
                    new Rect(area.x, y, area.width, 28f),
                    "RimAlarm_ExactTime".Translate()
                );

                y += 28f;

                DrawIntField(
                    new Rect(area.x, y, 70f, 32f),
                    ref hourBuffer,
                    ref settings.targetHour,
                    0,
                    23
                );

                Text.Anchor = TextAnchor.MiddleCenter;
                Widgets.Label(new Rect(area.x + 72f, y, 20f, 32f), ":");
                Text.Anchor = TextAnchor.UpperLeft;

                DrawIntField(
                    new Rect(area.x + 96f, y, 70f, 32f),
                    ref minuteBuffer,
                    ref settings.targetMinute,
                    0,
                    59
                );

                Widgets.Label(
                    new Rect(area.x + 180f, y + 6f, area.width - 180f, 24f),
                    "RimAlarm_ExactTimeHint".Translate()
                );

                y += 48f;
            }

            Widgets.Label(
                new Rect(area.x, y, area.width, 28f),
                "RimAlarm_SnoozeMinutes".Translate()
            );

            y += 28f;

            DrawIntField(
                new Rect(area.x, y, 160f, 32f),
                ref snoozeBuffer,
                ref settings.snoozeMinutes,
                1,
                120
            );

            y += 48f;

            DrawLeftCheckbox(
                new Rect(area.x, y, area.width, 28f),
                "RimAlarm_PlaySound".Translate(),
                ref settings.playSound
            );

            y += 48f;

            // While an alarm runs, start is still offered next to cancel. Pressing it replaces the
            // current alarm with a new one built from the current settings.
            if (RimAlarmManager.AlarmActive)
            {
                float buttonWidth = (area.width - 12f) / 2f;

                if (Widgets.ButtonText(
                    new Rect(area.x, y, buttonWidth, 38f),
                    "RimAlarm_StartAlarm".Translate()
                ))
                {
                    RimAlarmManager.StartFromSettings();
                }

                if (Widgets.ButtonText(
                    new Rect(area.x + buttonWidth + 12f, y, buttonWidth, 38f),
                    "RimAlarm_CancelAlarm".Translate()
                ))
                {
                    RimAlarmManager.CancelAlarm();
                }
            }
            else
            {
                if (Widgets.ButtonText(
                    new Rect(area.x, y, area.width, 38f),
                    "RimAlarm_StartAlarm".Translate()
                ))
                {
                    RimAlarmManager.StartFromSettings();
                }
            }
        }

        private static RimAlarmSettings GetSettings()
        {
            if (RimAlarmMod.Settings == null)
            {
                RimAlarmMod.Settings = new RimAlarmSettings();
            }

            return RimAlarmMod.Settings;
        }

        /// <summary>
        /// Buffers are filled from settings only while null. After the first draw they hold the
        /// user's text, and later changes to settings, such as clamping in StartFromSettings, do
        /// not update them.
        /// </summary>
        private static void EnsureBuffers(RimAlarmSettings settings)
        {
            if (durationBuffer == null)
            {
                durationBuffer = settings.alarmMinutes.ToString();
            }

            if (hourBuffer == null)
            {
                // Hour and minute are zero-padded, so 9 shows as "09".
                hourBuffer = settings.targetHour.ToString("00");
            }

            if (minuteBuffer == null)
            {
                minuteBuffer = settings.targetMinute.ToString("00");
            }

            if (snoozeBuffer == null)
            {
                snoozeBuffer = settings.snoozeMinutes.ToString();
            }
        }

        /// <summary>
        /// Draws the checkbox at the left edge, 2 px down, with the label starting 34 px to the
        /// right.
        /// </summary>
        private static void DrawLeftCheckbox(Rect rect, TaggedString label, ref bool checkOn)
        {
            Widgets.Checkbox(new Vector2(rect.x, rect.y + 2f), ref checkOn);
            Widgets.Label(
                new Rect(rect.x + 34f, rect.y, rect.width - 34f, rect.height),
                label
            );
        }

        /// <summary>
        /// Parses only when the text changed this frame. Text that is empty or not an integer
        /// leaves value unchanged.
        /// </summary>
        private static void DrawIntField(Rect rect, ref string buffer, ref int value, int min, int max)
        {
            string before = buffer;
            string after = Widgets.TextField(rect, buffer ?? string.Empty);

            if (after != before)
            {
                buffer = after;
                int parsed;
                if (int.TryParse(after, out parsed))
                {
                    // Typed values outside the range are clamped, but the buffer keeps the typed
                    // text: entering 200 for snooze stores 120 while the field still shows "200".
                    value = RimAlarmManager.Clamp(parsed, min, max);
                }
            }

            // Clamping every frame also corrects a value changed elsewhere, such as an
            // out-of-range number loaded from saved settings.
            value = RimAlarmManager.Clamp(value, min, max);
        }
    }
}
