// A plain stand-in for the Unity engine: immediate-mode GUI. Each control a frame draws is
// recorded for the host's gui command; a button answers the frame's click.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), box = new GUIStyle { alignment = TextAnchor.MiddleCenter }, button = new GUIStyle();
    }

    public class Event
    {
        public KeyCode keyCode;
        /// <summary>
        /// Each read gives a new Event holding only the key pressed this frame; Unity's
        /// Event.current is the event being processed, with its type, mouse position and modifiers.
        /// </summary>
        public static Event current { get { return new Event { keyCode = Input.pressed }; } }
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        static readonly Stack<Rect> clips = new Stack<Rect>();

        static Rect Place(Rect r)
        {
            Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
            return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
        }

        static void Record(string kind, Rect r, string what)
        {
            Host.drawn.Add(kind + " " + Place(r) + " " + (what ?? "(none)").Replace("\n", "\\n"));
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            Record("Texture", position, image == null ? null : image.name);
        }

        public static void Label(Rect position, string text) { Record("Label", position, text); }
        public static void Box(Rect position, string text) { Record("Box", position, text); }
        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

        /// <summary>True when the frame's click falls inside; the click is then used up.</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", position, text);
            Rect r = Place(position);
            if (Host.click is Vector2 c && r.Contains(c) && (clips.Count == 0 || clips.Peek().Contains(c)))
            {
                Host.click = null;
                return true;
            }
            return false;
        }

        public static string TextField(Rect position, string text)
        {
            text += Host.typed;
            Host.typed = string.Empty;
            Record("TextField", position, text);
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Record("ScrollView", position, string.Empty);
            clips.Push(Place(position));
            Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
            offsets.Push(new Vector2(o.x + position.x - scrollPosition.x, o.y + position.y - scrollPosition.y));
            // The scroll position comes back unchanged, whereas Unity returns it as moved by the
            // user's dragging or scrolling.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            offsets.Pop();
            clips.Pop();
        }
    }
}
