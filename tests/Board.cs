using System.Linq;
using System.Reflection;
using UnityEngine;

// The game's board, played as a player would: the stones by row and column.
public static class Board {
	// From the title to the board of level 1, once the countdown is over.
	public static Main Start() {
		Play.Load("title");
		Play.Do("wait 0.03");
		Main.score = 0;
		Main.level = 1;
		Engine.Load("game");
		Play.Until(() => !Play.Button("Back").hide, 10);
		return Play.Find<Main>();
	}

	public static Vector3 At(int row, int col) { return new Vector3(-1.09f + col * 0.517f, 1.67f - row * 0.476f, 0); }

	public static void Click(int row, int col) {
		Vector3 p = Camera.main.WorldToScreenPoint(At(row, col));
		Play.Click(p.x, p.y);
	}

	// The stone shown at a place, once the stones have come to rest.
	public static SpriteData Stone(int row, int col) {
		return Engine.Objects.Where(o => o.transform.parent && o.transform.parent.name == "Stones").Select(o => o.GetComponent<SpriteData>())
			.FirstOrDefault(s => s.Visible() && Distance(s.transform.position, At(row, col)) < 0.01f);
	}

	static float Distance(Vector3 a, Vector3 b) { return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y); }

	// Lays out a board with no pair anywhere (kinds 0 to 4), then the kinds given as (row, col, kind).
	public static void Arrange(params int[] stones) {
		for (int n = 0; n < 64; n++) Play.Named("Stone" + (n + 1)).GetComponent<SpriteData>().frameNumber = (2 * (n / 8) + n % 8) % 5;
		for (int i = 0; i < stones.Length; i += 3) Play.Named("Stone" + (stones[i] * 8 + stones[i + 1] + 1)).GetComponent<SpriteData>().frameNumber = stones[i + 2];
		Play.Do("wait 0.03");
	}

	// The frames of the points labels shown now.
	public static int[] Labels() {
		return Engine.Objects.Where(o => o.name == "Label(Clone)").Select(o => o.GetComponent<SpriteData>().frameNumber).ToArray();
	}

	public static int Counter() { return int.Parse(Play.Text("Counter")); }

	public static void SetCounter(Main main, int value) {
		typeof(Main).GetField("counter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, value);
	}
}
