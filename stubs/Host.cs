// Not part of the game: the stand-in's control surface for the host program (the example or the
// tests). It loads a mod folder as the game would, runs frames and queues input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Verse;

namespace RimWorldStub
{
    public static class Host
    {
        public static string SettingsFolder;
        public static Action<string> Report = text => { };
        public static readonly List<Assembly> Assemblies = new List<Assembly>();
        internal static readonly Dictionary<string, string> Keyed = new Dictionary<string, string>();

        internal static readonly StringBuilder Screen = new StringBuilder();
        internal static string Clicked;
        internal static readonly Dictionary<int, string> Typed = new Dictionary<int, string>();
        internal static readonly HashSet<int> Toggled = new HashSet<int>();
        internal static int FieldCount, BoxCount;

        /// <summary>
        /// Loads the folder's English keyed strings, defs and assemblies, and creates each Mod
        /// subclass with a content pack rooted there.
        /// </summary>
        public static List<Mod> LoadMod(string root)
        {
            Find.WindowStack = new WindowStack();
            Keyed.Clear();
            foreach (string file in XmlFiles(Path.Combine(root, "Languages", "English", "Keyed")))
            {
                foreach (XmlElement entry in Elements(file))
                {
                    Keyed[entry.Name] = entry.InnerText;
                }
            }

            Assemblies.Clear();
            foreach (string file in Directory.GetFiles(Path.Combine(root, "Assemblies"), "*.dll"))
            {
                Assemblies.Add(Assembly.Load(AssemblyName.GetAssemblyName(file)));
            }

            foreach (string file in XmlFiles(Path.Combine(root, "Defs")))
            {
                foreach (XmlElement entry in Elements(file))
                {
                    LoadDef(entry);
                }
            }

            return Assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(Mod)) && !t.IsAbstract)
                .Select(t => (Mod)Activator.CreateInstance(t, new ModContentPack(root)))
                .ToList();
        }

        /// <summary>
        /// Sets a def's string and Type fields from its child elements; others are ignored.
        /// </summary>
        private static void LoadDef(XmlElement entry)
        {
            Type type = typeof(Def).Assembly.GetType("Verse." + entry.Name);
            if (type == null)
            {
                return;
            }

            object def = Activator.CreateInstance(type);
            foreach (XmlElement child in entry.ChildNodes.OfType<XmlElement>())
            {
                FieldInfo field = type.GetField(child.Name);
                if (field != null && field.FieldType == typeof(string))
                {
                    field.SetValue(def, child.InnerText);
                }
                else if (field != null && field.FieldType == typeof(Type))
                {
                    field.SetValue(def, Assemblies.Select(a => a.GetType(child.InnerText)).First(t => t != null));
                }
            }

            typeof(DefDatabase<>).MakeGenericType(type).GetMethod("Add").Invoke(null, new[] { def });
        }

        private static IEnumerable<string> XmlFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories) : new string[0];
        }

        private static IEnumerable<XmlElement> Elements(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc.DocumentElement.ChildNodes.OfType<XmlElement>();
        }

        /// <summary>
        /// Runs one frame: the game update, then every open window drawn at its size. Returns the
        /// screen, and drops the input that was queued for this frame.
        /// </summary>
        public static string Frame()
        {
            if (Current.Game != null)
            {
                Current.Game.UpdatePlay();
            }

            Screen.Clear();
            FieldCount = BoxCount = 0;
            foreach (Window window in Find.WindowStack.Windows.ToList())
            {
                Screen.AppendLine("=== " + window.GetType().Name + " ===");
                window.DoWindowContents(new UnityEngine.Rect(0f, 0f, window.InitialSize.x, window.InitialSize.y));
            }

            Clicked = null;
            Typed.Clear();
            Toggled.Clear();
            return Screen.ToString();
        }

        public static void Click(string label)
        {
            Clicked = label;
        }

        public static void Type(int field, string text)
        {
            Typed[field] = text;
        }

        public static void Toggle(int box)
        {
            Toggled.Add(box);
        }
    }
}
