// The example start: does the game's part for the mod (loads the mod folder, creates the Mod and a
// Game, runs frames) and takes the player's input as typed commands, one a line.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using RimWorldStub;
using Verse;

namespace RimAlarm.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The argument after "--settings" names the settings folder. Without that flag,
            // settings go to a RimAlarm folder under the user's application data.
            int at = Array.IndexOf(args, "--settings");
            Host.SettingsFolder = at >= 0
                ? args[at + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RimAlarm");
            // The mod folder is the first argument left once the "--settings" pair is taken out.
            // For example, "mods/RimAlarm --settings tmp" gives "mods/RimAlarm". With no such
            // argument, the folder is found by FindModRoot.
            string root = args.Where((arg, i) => at < 0 || (i != at && i != at + 1)).FirstOrDefault() ?? FindModRoot();
            Host.Report = Console.WriteLine;

            // Of the Mod subclasses created, this takes the first that returns a non-empty
            // settings category. That mod is the one the "settings" command's dialog draws.
            Mod mod = Host.LoadMod(Path.GetFullPath(root)).First(m => !string.IsNullOrEmpty(m.SettingsCategory()));
            // The game's own sounds that the mod falls back to.
            foreach (string name in new[] { "LetterArrive_BadUrgent", "LetterArrive_Good", "LetterArrive", "MessageAlert", "Click", "Tick_High" })
            {
                DefDatabase<SoundDef>.Add(new SoundDef { defName = name });
            }

            // The Game constructor makes itself Current.Game and creates the game components found
            // in Host.Assemblies, so it has to run after LoadMod has filled them.
            new Game();
            Console.WriteLine("commands: tab, settings, type N TEXT, toggle N, click LABEL, close, frame, wait SECONDS, quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting into at most three parts keeps the spaces in the text of "type N
                // TEXT". For example, "type 2 feed the cat" gives "type", "2" and "feed the cat".
                string[] words = line.Trim().Split(new[] { ' ' }, 3);
                switch (words[0])
                {
                    case "tab":
                        // TabWindow caches its instance, so each "tab" command gets the same
                        // window, and the check keeps it from being stacked twice.
                        Window tab = DefDatabase<MainButtonDef>.AllDefs.First(d => d.tabWindowClass != null).TabWindow;
                        if (!Find.WindowStack.Windows.Contains(tab))
                        {
                            Find.WindowStack.Add(tab);
                        }

                        break;
                    case "settings":
                        Find.WindowStack.Add(new Dialog_ModSettings(mod));
                        break;
                    case "type":
                        Host.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : string.Empty);
                        // "type", "toggle" and "click" only queue input and skip the frames below.
                        // The input takes effect at the next command that runs frames, such as
                        // "frame".
                        continue;
                    case "toggle":
                        Host.Toggle(int.Parse(words[1]));
                        continue;
                    case "click":
                        // The label is everything after the command word, so labels with spaces,
                        // such as "Start alarm", reach Host.Click whole.
                        Host.Click(line.Trim().Substring(5).Trim());
                        continue;
                    case "close":
                        // Close calls the window's PreClose first, so closing the mod settings
                        // dialog writes the settings file.
                        Find.WindowStack.Windows.LastOrDefault()?.Close();
                        break;
                    case "frame":
                        break;
                    case "wait":
                        // Frames run about every 100 ms until the time is up, so game component
                        // updates happen in real time. The two frames after the switch then still
                        // run.
                        DateTime until = DateTime.Now.AddSeconds(double.Parse(words[1]));
                        while (DateTime.Now < until)
                        {
                            Host.Frame();
                            Thread.Sleep(100);
                        }

                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        continue;
                }

                // The queued input acts in the first frame; the next one shows its result.
                Host.Frame();
                // The screen printed is the one drawn after the queued input has acted.
                Console.Write(Host.Frame());
                Console.WriteLine("speed: " + Find.TickManager.CurTimeSpeed);
            }
        }

        /// <summary>
        /// Walks up the parent folders of the program's folder until one contains an About folder,
        /// and takes that one as the mod root.
        /// </summary>
        private static string FindModRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "About")))
            {
                dir = Path.GetDirectoryName(dir);
            }

            return dir;
        }
    }
}
