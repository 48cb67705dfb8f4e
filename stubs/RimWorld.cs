// A plain stand-in for the RimWorld namespace types the mod uses, not the game.
using UnityEngine;
using Verse;

namespace RimWorld
{
    public abstract class MainTabWindow : Window
    {
        public virtual Vector2 RequestedTabSize
        {
            get { return new Vector2(1010f, 640f); }
        }

        public override Vector2 InitialSize
        {
            get { return RequestedTabSize; }
        }
    }

    public static class MessageTypeDefOf
    {
        public static MessageTypeDef PositiveEvent = new MessageTypeDef { defName = "PositiveEvent" };
        public static MessageTypeDef NeutralEvent = new MessageTypeDef { defName = "NeutralEvent" };
    }
}
