// A plain stand-in for the Verse namespace types the mod uses, not the game: mods and their
// settings files, the game with its components, defs, keyed strings, messages and sounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using RimWorldStub;
using UnityEngine;

namespace Verse
{
    public class ModContentPack
    {
        public ModContentPack(string rootDir)
        {
            RootDir = rootDir;
        }

        public string RootDir { get; private set; }
    }

    public abstract class Mod
    {
        private ModSettings settings;

        /// <summary>
        /// The content pack is ignored here, while RimWorld's Mod keeps it and exposes it as
        /// Content.
        /// </summary>
        protected Mod(ModContentPack content)
        {
        }

        private string SettingsFile
        {
            // The file name here is built from the Mod's type name alone, in Host.SettingsFolder.
            // RimWorld also puts the mod's folder name into it and keeps the file in the game's
            // config folder.
            get { return Path.Combine(Host.SettingsFolder, "Mod_" + GetType().Name + ".xml"); }
        }

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (settings == null)
            {
                settings = new T();
                if (File.Exists(SettingsFile))
                {
                    Scribe_Values.Run(SettingsFile, false, settings);
                }
            }

            return (T)settings;
        }

        public void WriteSettings()
        {
            if (settings != null)
            {
                Directory.CreateDirectory(Host.SettingsFolder);
                Scribe_Values.Run(SettingsFile, true, settings);
            }
        }

        public virtual string SettingsCategory()
        {
            return "";
        }

        public virtual void DoSettingsWindowContents(Rect inRect)
        {
        }
    }

    public abstract class ModSettings
    {
        public virtual void ExposeData()
        {
        }
    }

    /// <summary>
    /// Reads or writes one settings file, a flat XML element with one child per label.
    /// </summary>
    public static class Scribe_Values
    {
        private static XmlElement node;
        private static bool saving;

        internal static void Run(string path, bool save, ModSettings settings)
        {
            XmlDocument doc = new XmlDocument();
            if (save)
            {
                doc.AppendChild(doc.CreateElement("SettingsBlock"));
            }
            else
            {
                doc.Load(path);
            }

            node = doc.DocumentElement;
            saving = save;
            settings.ExposeData();
            if (save)
            {
                doc.Save(path);
            }
        }

        public static void Look<T>(ref T value, string label, T defaultValue = default(T))
        {
            if (saving)
            {
                // Every value is written here, even one equal to its default. RimWorld's Look
                // skips writing a value equal to defaultValue unless it is forced to save.
                node.AppendChild(node.OwnerDocument.CreateElement(label)).InnerText =
                    Convert.ToString(value, CultureInfo.InvariantCulture);
                return;
            }

            XmlNode child = node[label];
            value = child == null ? defaultValue : (T)Convert.ChangeType(child.InnerText, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class Game
    {
        public TickManager tickManager = new TickManager();
        public List<GameComponent> components = new List<GameComponent>();

        /// <summary>
        /// Creates one of each GameComponent subclass in the loaded mod assemblies.
        /// </summary>
        public Game()
        {
            Current.Game = this;
            foreach (Type type in Host.Assemblies.SelectMany(a => a.GetTypes()))
            {
                if (type.IsSubclassOf(typeof(GameComponent)) && !type.IsAbstract)
                {
                    components.Add((GameComponent)Activator.CreateInstance(type, this));
                }
            }
        }

        public void UpdatePlay()
        {
            foreach (GameComponent component in components)
            {
                component.GameComponentUpdate();
            }
        }
    }

    public abstract class GameComponent
    {
        public virtual void GameComponentUpdate()
        {
        }
    }

    public static class Current
    {
        public static Game Game { get; set; }
    }

    public static class Find
    {
        public static WindowStack WindowStack { get; internal set; }

        public static TickManager TickManager
        {
            get { return Current.Game == null ? null : Current.Game.tickManager; }
        }
    }

    public enum TimeSpeed { Paused, Normal }

    public class TickManager
    {
        public TimeSpeed CurTimeSpeed = TimeSpeed.Normal;
    }

    public class Def
    {
        public string defName;
    }

    public class SoundDef : Def
    {
    }

    public class MessageTypeDef : Def
    {
    }

    public class MainButtonDef : Def
    {
        public Type tabWindowClass;
        private Window tabWindow;

        public Window TabWindow
        {
            get { return tabWindow ?? (tabWindow = (Window)Activator.CreateInstance(tabWindowClass)); }
        }
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defs = new List<T>();

        public static IEnumerable<T> AllDefs
        {
            get { return defs; }
        }

        /// <summary>
        /// A def with the same defName replaces the one held.
        /// </summary>
        public static void Add(T def)
        {
            defs.RemoveAll(d => d.defName == def.defName);
            defs.Add(def);
        }

        public static T GetNamedSilentFail(string defName)
        {
            return defs.FirstOrDefault(d => d.defName == defName);
        }

        public static void Clear()
        {
            defs.Clear();
        }
    }

    public static class Messages
    {
        public static void Message(string text, MessageTypeDef type, bool historical = true)
        {
            Host.Report("message: " + text);
        }
    }

    public struct TaggedString
    {
        private readonly string text;

        public TaggedString(string text)
        {
            this.text = text;
        }

        public static implicit operator string(TaggedString taggedString)
        {
            return taggedString.text;
        }

        public static implicit operator TaggedString(string text)
        {
            return new TaggedString(text);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Translator
    {
        /// <summary>
        /// Gives the keyed string with {0}, {1}... filled from args, or the key itself when unknown.
        /// </summary>
        public static TaggedString Translate(this string key, params object[] args)
        {
            string text;
            if (!Host.Keyed.TryGetValue(key, out text))
            {
                return key;
            }

            return string.Format(text, args);
        }
    }

    public static class GenUI
    {
        public static Rect ContractedBy(this Rect rect, float margin)
        {
            return new Rect(rect.x + margin, rect.y + margin, rect.width - 2f * margin, rect.height - 2f * margin);
        }
    }
}

namespace Verse.Sound
{
    /// <summary>
    /// There is no audio device here: playing a sound reports its defName.
    /// </summary>
    public static class SoundStarter
    {
        public static void PlayOneShotOnCamera(this SoundDef soundDef)
        {
            Host.Report("sound: " + soundDef.defName);
        }
    }
}
