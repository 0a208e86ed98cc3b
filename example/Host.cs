// The example's loop and commands: frames at a fixed 1/30 s, the input set for each frame, and
// `show`, what the renderer would draw, in pixels from the bottom left of the 800 x 600 screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host {
	public const float Step = 1 / 30f;

	/// <summary>
	/// Loads the scene, then runs one command per input line until the input ends or Engine.quit is
	/// set.
	/// </summary>
	public static void Run(string scene, TextReader input, TextWriter output) {
		Engine.Load(scene);
		output.WriteLine("scene " + scene);
		string line;
		while (!Engine.quit && (line = input.ReadLine()) != null) Do(line, output);
	}

	public static void Do(string line, TextWriter output) {
		// Words are split on single spaces, so arguments need exactly one space between them.
		string[] word = line.Trim().Split(' ');
		switch (word[0]) {
			case "wait":
				// Seconds become whole frames, rounded: wait 1 runs 30 frames and wait 0.01 runs
				// none; the loop stops early once quit is set.
				for (int i = (int)Math.Round(Number(word[1]) / Step); i > 0 && !Engine.quit; i--) Frame(output);
				return;
			case "click":
			case "move":
				Input.mousePosition = new Vector3(Number(word[1]), Number(word[2]), 0);
				Input.mouseDown = word[0] == "click";
				break;
			case "key":
				Input.keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), word[1]);
				break;
			case "type":
				// Everything after the command word is typed, with inner spaces kept; a literal \b
				// becomes a backspace character, which GUI.TextField takes as deleting the last
				// character.
				Input.inputString = line.Trim().Substring(4).TrimStart().Replace("\\b", "\b");
				break;
			case "show":
				Show(output);
				return;
			default:
				output.WriteLine("unknown command: " + line);
				return;
		}
		// Each input command runs exactly one frame with its input set; wait, show and unknown
		// commands return before this.
		Frame(output);
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static void Frame(TextWriter output) {
		// Comparing the scene name before and after the frame prints a line only when that frame
		// loaded another scene.
		string scene = Application.loadedLevelName;
		Engine.Frame(Step);
		if (scene != Application.loadedLevelName) output.WriteLine("scene " + Application.loadedLevelName);
	}

	static void Show(TextWriter output) {
		output.WriteLine("scene " + Application.loadedLevelName);
		Camera camera = Camera.main;
		foreach (GameObject o in Engine.Objects) {
			Vector3 at = camera.WorldToScreenPoint(o.transform.position);
			string where = Path(o.transform) + Format(" at {0:0},{1:0}", at.x, at.y);
			MeshRenderer r = o.GetComponent<MeshRenderer>();
			if (r && r.enabled) output.WriteLine("renderer " + where + Format(" alpha {0:0.00}", r.sharedMaterial ? r.sharedMaterial.color.a : 1)
				+ " texture " + (r.sharedMaterial && r.sharedMaterial.mainTexture ? r.sharedMaterial.mainTexture.name : "-") + Frame(o) + Mesh(o, camera));
			TextMesh text = o.GetComponent<TextMesh>();
			if (text) output.WriteLine("text " + where + " \"" + text.text + "\"");
			Light light = o.GetComponent<Light>();
			if (light) output.WriteLine("light " + where + (light.enabled ? " on" : " off"));
		}
		foreach (GUI.Item i in GUI.drawn) {
			// Skips items lying wholly off screen; an item that starts on the screen's last row is
			// skipped too.
			if (i.rect.x >= Screen.width || i.rect.y >= Screen.height - 1 || i.rect.x + i.rect.width <= 0 || i.rect.y + i.rect.height <= 0) continue;
			// GUI rectangles count y from the top, so the printed centre flips y: a rect at 100,
			// 50 sized 200 x 40 on a 600-high screen prints at 200,530.
			output.WriteLine("gui " + i.kind + " \"" + i.text.Replace("\n", "\\n") + "\"" + Format(" at {0:0},{1:0}", i.rect.x + i.rect.width / 2, Screen.height - i.rect.y - i.rect.height / 2));
		}
		output.WriteLine("end");
	}

	static string Format(string format, params object[] values) { return string.Format(CultureInfo.InvariantCulture, format, values); }

	/// <summary>
	/// Joins names from the root down with slashes, for example Time/TimeSprite.
	/// </summary>
	static string Path(Transform t) { return (t.parent ? Path(t.parent) + "/" : "") + t.name; }

	static string Frame(GameObject o) {
		// Walks up from the object, so a Graphics child reports the frame of the SpriteData on its
		// root.
		for (Transform t = o.transform; t; t = t.parent) {
			SpriteData sprite = t.GetComponent<SpriteData>();
			if (sprite) return " frame " + sprite.frameNumber;
		}
		return "";
	}

	// The mesh's vertex count and its bounds on screen.
	static string Mesh(GameObject o, Camera camera) {
		MeshFilter filter = o.GetComponent<MeshFilter>();
		if (!filter || !filter.sharedMesh || filter.sharedMesh.vertices.Length == 0) return " mesh none";
		// Each vertex is placed by the object's position and lossy scale only, with rotation left
		// out, and then mapped to pixels.
		Vector3[] points = filter.sharedMesh.vertices.Select(v => camera.WorldToScreenPoint(o.transform.position + Vector3.Scale(o.transform.lossyScale, v))).ToArray();
		return Format(" mesh {0} from {1:0},{2:0} to {3:0},{4:0}", points.Length, points.Min(p => p.x), points.Min(p => p.y), points.Max(p => p.x), points.Max(p => p.y));
	}
}
