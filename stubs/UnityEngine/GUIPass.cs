// The host's side of the IMGUI stand-in: the controls that the last OnGUI pass drew, numbered in drawing order, and
// the input queued for the next pass (a Button given any input returns true once, a TextField or TextArea returns
// the given text, a Toolbar returns the given index).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIPass
    {
        public sealed class Control
        {
            public int Number { get; internal set; }
            public int Row { get; internal set; }
            public string Kind { get; internal set; }
            public string Caption { get; internal set; }
            public string Value { get; internal set; }

            public override string ToString()
            {
                return string.Format("[{0}] {1}{2}{3}", Number, Kind, Caption == null ? "" : " " + Caption, Value == null ? "" : " = \"" + Value + "\"");
            }
        }

        private static List<Control> drawing = new List<Control>();
        private static Dictionary<int, string> pending = new Dictionary<int, string>();
        private static Dictionary<int, string> applying = new Dictionary<int, string>();
        private static int row;
        private static int rowDepth;

        public static IReadOnlyList<Control> Controls { get; private set; } = new List<Control>();

        /// <summary>Input for control <paramref name="number"/> of the next pass: the text typed, the toolbar index, or any text for a button.</summary>
        public static void Queue(int number, string text = "")
        {
            pending[number] = text ?? "";
        }

        internal static void Begin()
        {
            drawing = new List<Control>();
            applying = pending;
            pending = new Dictionary<int, string>();
            row = 0;
            rowDepth = 0;
        }

        internal static void End()
        {
            Controls = drawing;
            applying.Clear();
        }

        internal static string Record(string kind, string caption, string value)
        {
            var control = new Control { Number = drawing.Count, Row = rowDepth > 0 ? row : ++row, Kind = kind, Caption = caption, Value = value };
            drawing.Add(control);
            return applying.TryGetValue(control.Number, out string input) ? input : null;
        }

        internal static void BeginRow()
        {
            if (rowDepth++ == 0)
            {
                row++;
            }
        }

        internal static void EndRow()
        {
            rowDepth--;
        }
    }
}
