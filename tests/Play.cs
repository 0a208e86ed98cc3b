using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scenes in process through its own commands (Host.Do).
public static class Play {
	static Play() { Scenes.Register(); }

	/// <summary>
	/// Tests run one at a time and share PlayerPrefs, Time.timeScale and Engine.quit, so each scene
	/// load starts from this state.
	/// </summary>
	public static void Reset() {
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Engine.quit = false;
	}

	public static void Load(string scene) {
		Reset();
		Engine.Load(scene);
	}

	public static void Do(params string[] commands) {
		// Command output is discarded; Show keeps it.
		foreach (string c in commands) Host.Do(c, TextWriter.Null);
	}

	public static string Show() {
		StringWriter w = new StringWriter();
		Host.Do("show", w);
		return w.ToString();
	}

	// Runs frames until done() holds, for seconds at the most; tells whether it holds.
	public static bool Until(Func<bool> done, float seconds) {
		// The cast truncates, so less than one Host.Step allows no waits. done() is checked once
		// more after the last frame.
		for (int i = (int)(seconds / Host.Step); i > 0 && !done(); i--) Do("wait 0.03");
		return done();
	}

	public static GameObject Named(string name) { return Engine.Objects.FirstOrDefault(o => o.name == name); }
	public static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
	public static ButtonControl Button(string tag) { return GameObject.FindWithTag(tag).transform.GetComponentInChildren<ButtonControl>(); }
	public static float Alpha(GameObject o) { return o.transform.GetComponentInChildren<MeshRenderer>().sharedMaterial.color.a; }
	public static string Text(string tag) { return GameObject.FindWithTag(tag).GetComponent<TextMesh>().text; }

	/// <summary>
	/// The invariant culture keeps "." as the decimal point in any locale.
	/// </summary>
	public static void Click(float x, float y) { Do(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", x, y)); }
	// A click on a button's art, where `show` tells it is.
	public static void Click(string tag) {
		// Only x and y of the screen point are used.
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.FindWithTag(tag).transform.position);
		Click(p.x, p.y);
	}
}
