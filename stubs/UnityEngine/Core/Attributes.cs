// Stand-in for the Unity engine (UnityEngine): script attributes, HideFlags and the GUILayout calls of debug screens, drawn as lines of text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped here; Unity keeps it to place the script in the editor's Add
        /// Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public sealed class GUILayoutOption
    {
    }

    // Immediate-mode GUI: each OnGUI pass writes its controls as lines of text (Host.GUILines); a button
    // is pressed or a field typed in by Host.PressButton / Host.TypeGUIText for the next pass.
    public class GUILayout
    {
        static readonly GUILayoutOption option = new GUILayoutOption();
        internal static List<string> lines = new List<string>();
        static List<string> drawing = new List<string>();
        internal static string pressed, typed;
        static bool horizontal;

        internal static void BeginPass() { drawing = new List<string>(); }
        internal static void EndPass() { lines = drawing; pressed = null; typed = null; }

        static void Add(string text)
        {
            if (horizontal && drawing.Count > 0) drawing[drawing.Count - 1] = (drawing[drawing.Count - 1] + " " + text.Trim()).TrimStart();
            else drawing.Add(text);
        }

        public static void Label(string text, params GUILayoutOption[] options) { Add(text); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Add("[" + text.Trim() + "]");
            if (pressed == null || !text.Trim().StartsWith(pressed)) return false;
            pressed = null;
            return true;
        }

        /// <summary>
        /// The value always comes back unchanged, so a toggle never flips here; Unity's
        /// GUILayout.Toggle returns the flipped value when it is clicked.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { Add((value ? "[x] " : "[ ] ") + text); return value; }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            if (typed != null) { text = typed; typed = null; }
            Add("<" + text + ">");
            return text;
        }

        /// <summary>
        /// Space, scroll views and the width and height options have no effect here, and
        /// BeginScrollView hands back the position it was given; in Unity they shape the layout and
        /// the scrolling.
        /// </summary>
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { drawing.Add(""); horizontal = true; }
        public static void EndHorizontal() { horizontal = false; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption MinWidth(float minWidth) { return option; }
        public static GUILayoutOption MaxWidth(float maxWidth) { return option; }
        public static GUILayoutOption MinHeight(float minHeight) { return option; }
        public static GUILayoutOption MaxHeight(float maxHeight) { return option; }
    }
}
