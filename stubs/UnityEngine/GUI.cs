// Stand-in for the Unity engine (not Unity itself): the immediate GUI. Nothing is drawn: what a
// frame's OnGUI calls would draw is kept in GUI.drawn (screen rectangles from the top left), a
// button is pressed by a mouse press inside it, a text field takes the typed text.
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		public class Item {
			public string kind, text;
			public Rect rect;
		}
		public static List<Item> drawn = new List<Item>();
		public static int depth;
		public static GUISkin skin;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static Stack<Vector2> groups = new Stack<Vector2>();
		// Where the innermost group starts on screen.
		static Vector2 Offset { get { return groups.Count > 0 ? groups.Peek() : new Vector2(0, 0); } }

		public static void BeginGroup(Rect position) { BeginGroup(position, ""); }
		public static void BeginGroup(Rect position, string text) {
			groups.Push(new Vector2(Offset.x + position.x, Offset.y + position.y));
		}
		public static void EndGroup() { groups.Pop(); }

		public static void Box(Rect position, string text) { Draw("box", text, position); }
		public static void Label(Rect position, string text) { Draw("label", text, position); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("label", text, position); }
		public static void DrawTexture(Rect position, Texture image) { Draw("texture", image ? image.name : "", position); }
		public static bool Button(Rect position, string text) {
			Rect r = Draw("button", text, position);
			return Input.mouseDown && r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
		public static string TextField(Rect position, string text) {
			foreach (char c in Input.inputString)
				text = c != '\b' ? text + c : text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
			Draw("field", text, position);
			return text;
		}

		static Rect Draw(string kind, string text, Rect position) {
			Vector3 p = matrix.MultiplyPoint(new Vector3(Offset.x + position.x, Offset.y + position.y, 0));
			Rect r = new Rect(p.x, p.y, position.width * matrix.scale.x, position.height * matrix.scale.y);
			drawn.Add(new Item { kind = kind, text = text, rect = r });
			return r;
		}
	}
}
