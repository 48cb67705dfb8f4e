// A plain stand-in for the game's windows and widgets, not the game: widgets draw lines of text
// on Host's screen and take the input Host queued for the next frame.
using System.Collections.Generic;
using RimWorldStub;
using UnityEngine;

namespace Verse
{
    public abstract class Window
    {
        public bool forcePause;
        public bool doCloseButton;
        public bool doCloseX;
        public bool absorbInputAroundWindow;
        public bool closeOnClickedOutside;

        public virtual Vector2 InitialSize
        {
            get { return new Vector2(500f, 500f); }
        }

        public virtual void PreClose()
        {
        }

        public abstract void DoWindowContents(Rect inRect);

        public void Close()
        {
            PreClose();
            Find.WindowStack.Windows.Remove(this);
        }
    }

    public class WindowStack
    {
        public readonly List<Window> Windows = new List<Window>();

        public void Add(Window window)
        {
            Windows.Add(window);
        }
    }

    /// <summary>
    /// The game's mod settings page: draws the mod's settings and saves them when it closes.
    /// </summary>
    public class Dialog_ModSettings : Window
    {
        private readonly Mod mod;

        public Dialog_ModSettings(Mod mod)
        {
            this.mod = mod;
        }

        public override void DoWindowContents(Rect inRect)
        {
            mod.DoSettingsWindowContents(inRect);
        }

        public override void PreClose()
        {
            mod.WriteSettings();
        }
    }

    public enum GameFont { Tiny, Small, Medium }

    public static class Text
    {
        public static GameFont Font { get; set; }
        public static TextAnchor Anchor { get; set; }
    }

    public static class Widgets
    {
        public static void Label(Rect rect, string label)
        {
            Host.Screen.AppendLine(label);
        }

        public static void DrawMenuSection(Rect rect)
        {
            Host.Screen.AppendLine("--------");
        }

        /// <summary>
        /// True only for the button whose label Host.Click queued.
        /// </summary>
        public static bool ButtonText(Rect rect, string label)
        {
            Host.Screen.AppendLine("[ " + label + " ]");
            if (Host.Clicked != label)
            {
                return false;
            }

            Host.Clicked = null;
            return true;
        }

        public static string TextField(Rect rect, string text)
        {
            int number = ++Host.FieldCount;
            string typed;
            if (Host.Typed.TryGetValue(number, out typed))
            {
                text = typed;
            }

            Host.Screen.AppendLine("field #" + number + ": [" + text + "]");
            return text;
        }

        /// <summary>
        /// Leaves the line open, so the label drawn next stands beside the box.
        /// </summary>
        public static void Checkbox(Vector2 topLeft, ref bool checkOn)
        {
            int number = ++Host.BoxCount;
            if (Host.Toggled.Contains(number))
            {
                checkOn = !checkOn;
            }

            Host.Screen.Append("box #" + number + (checkOn ? " [x] " : " [ ] "));
        }
    }

    public class Listing_Standard
    {
        private Rect area;
        private float curY;

        public void Begin(Rect rect)
        {
            area = rect;
            curY = rect.y;
        }

        public void Label(string label)
        {
            Widgets.Label(GetRect(24f), label);
        }

        public void Gap(float gapHeight)
        {
            curY += gapHeight;
        }

        public Rect GetRect(float height)
        {
            Rect rect = new Rect(area.x, curY, area.width, height);
            curY += height;
            return rect;
        }

        public void End()
        {
        }
    }
}
