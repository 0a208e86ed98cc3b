using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	static Transform Door() { return GameObject.FindWithTag("DoorLeft").transform; }
	/// <summary>
	/// GUI.drawn lists what the GUI drew, so a box or label counts only if its exact text was
	/// drawn.
	/// </summary>
	static bool Drawn(string kind, string text) { return GUI.drawn.Any(i => i.kind == kind && i.text == text); }
	/// <summary>
	/// The `a &amp;&amp;` and `a.clip &amp;&amp;` checks use Unity's object-to-bool test, so
	/// objects without an AudioSource or clip are skipped.
	/// </summary>
	static bool Played(string clip) { return Engine.Objects.SelectMany(o => new[] { o.GetComponent<AudioSource>() }).Any(a => a && a.clip && a.clip.name == clip); }

	[Fact]
	public void IntroFadesTheTwoLogosInAndOutThenLoadsTheTitle() {
		Play.Load("intro");
		Material logo = Play.Named("Logo").GetComponent<MeshRenderer>().sharedMaterial;
		Play.Do("wait 0.4");
		Assert.Equal("Logo", logo.mainTexture.name);
		// The logo texture must change between 0.4 s and 0.7 s after the load.
		Assert.True(Play.Until(() => logo.mainTexture.name == "firstLogoTexture", 0.3f));
		Assert.True(Play.Until(() => logo.color.a > 0.98f, 8));
		Assert.True(Play.Until(() => logo.mainTexture.name == "secondLogoTexture", 4));
		Assert.True(Play.Until(() => logo.color.a > 0.98f, 8));
		Assert.True(Play.Until(() => logo.color.a == 0, 4));
		// The title must load between 1.9 s and 2.1 s after the second logo has faded out fully.
		Play.Do("wait 1.9");
		Assert.Equal("intro", Application.loadedLevelName);
		Play.Do("wait 0.2");
		Assert.Equal("title", Application.loadedLevelName);
	}

	[Fact]
	public void TitleSortsTheHighscoresThenOpensTheDoorsAndShowsTheButtons() {
		// Reset clears every saved score, so only slots 05 and 09 hold entries and the rest fall
		// back to "Player" with 0.
		Play.Reset();
		PlayerPrefs.SetString("TopName05", "Ann");
		PlayerPrefs.SetInt("TopScore05", 30);
		PlayerPrefs.SetString("TopName09", "Bob");
		PlayerPrefs.SetInt("TopScore09", 70);
		Engine.Load("title");
		// Entries are sorted by score, descending, whatever slot they were saved in: 70 from slot
		// 09 comes before 30 from slot 05.
		Assert.Equal(new[] { "Bob", "Ann", "Player" }, Main.entries.Cast<EntryData>().Take(3).Select(e => e.name));
		Assert.Equal(new[] { 70, 30, 0 }, Main.entries.Cast<EntryData>().Take(3).Select(e => e.score));
		// The doors hold shut for 1.9 s, then must stop exactly on -3.4, because the check
		// compares floats with ==.
		Play.Do("wait 1.9");
		Assert.Equal(0, Door().localPosition.x);
		Assert.True(Play.Until(() => Door().localPosition.x == -3.4f, 3));
		Assert.Equal("doorMoveSound", GameObject.FindWithTag("DoorAudio").GetComponent<AudioSource>().clip.name);
		Play.Do("wait 1");
		foreach (string tag in new[] { "Start", "Hiscore", "Exit" }) Assert.True(Play.Alpha(GameObject.FindWithTag(tag)) > 0.99f);
	}

	[Fact]
	public void ButtonsGlowUnderThePointerAndAClickPushesThenReleasesThem() {
		Play.Load("title");
		ButtonControl start = Play.Button("Start");
		// A click before the buttons have faded in must leave them untouched.
		Play.Click("Start");
		Play.Do("wait 0.5");
		Assert.Equal(ButtonStatus.None, start.status);
		// 400,300 lies over the Hiscore button, so its overlay glows and its hover sound plays.
		Play.Do("wait 4", "move 400 300", "wait 0.5");
		Assert.Contains(GUI.drawn, i => i.text == "pointerTexture" && i.rect.x == 400 && i.rect.y == 300);
		Assert.True(Play.Alpha(GameObject.FindWithTag("Hiscore").transform.Find("Overlay").gameObject) > 0.3f);
		AudioSource sound = Play.Button("Hiscore").GetComponent<AudioSource>();
		Assert.Equal("mouseOverSound", sound.clip.name);
		// With the sound stopped and the pointer held still, it must not start again.
		sound.Stop();
		Play.Do("wait 0.5");
		Assert.False(sound.isPlaying);
		Play.Click("Start");
		Play.Do("wait 0.07");
		// A push shows within 0.07 s, and the release follows within half a second.
		Assert.Equal(ButtonStatus.Pushed, start.status);
		Assert.True(Play.Until(() => start.status == ButtonStatus.Released, 0.5f));
	}

	[Fact]
	public void FlagsSwitchTheLanguageWhichIsKeptForTheNextStart() {
		Play.Load("title");
		Play.Do("wait 5");
		// 94,27 is where the German flag is clicked and 34,27 the English one; the choice is saved
		// under "Language".
		Play.Click(94, 27);
		Assert.Equal("GERMAN", PlayerPrefs.GetString("Language"));
		Assert.True(Drawn("box", "RANGLISTE"));
		// After a reload the saved language picks texture set 2; the English flag switches back to
		// set 1.
		Engine.Load("title");
		title t = Play.Find<title>();
		Assert.Equal("spriteTexture2", t.spriteMaterial1.mainTexture.name);
		Assert.Equal("gameTexture2", t.gameMaterial.mainTexture.name);
		Play.Do("wait 5");
		Play.Click(34, 27);
		Assert.Equal("spriteTexture1", t.spriteMaterial2.mainTexture.name);
		Assert.True(Drawn("box", "HIGHSCORE"));
	}

	[Fact]
	public void HiscoreSlidesTheTableInAndAClickSlidesItOut() {
		Play.Load("title");
		Play.Do("wait 5");
		Play.Click("Hiscore");
		Play.Do("wait 0.1");
		Assert.True(Play.Button("Start").hide);
		Play.Do("wait 2");
		string shown = Play.Show();
		Assert.Contains("gui box \"HIGHSCORE\"", shown);
		// Ranks are right-aligned to two places, so rank 1 carries two leading spaces and rank 10
		// none.
		Assert.Contains("gui label \"  1. Player\"", shown);
		Assert.Contains("gui label \"10. Player\"", shown);
		// A click anywhere slides the table out and brings the buttons back.
		Play.Click(400, 300);
		Play.Do("wait 3");
		Assert.DoesNotContain("HIGHSCORE", Play.Show());
		Assert.False(Play.Button("Start").hide);
	}

	[Fact]
	public void StartClosesTheDoorsAndLoadsTheBoardAtLevelOne() {
		Play.Load("title");
		Play.Do("wait 5");
		// Start resets score and level whatever they were before.
		Main.score = 7;
		Main.level = 3;
		Play.Click("Start");
		Play.Do("wait 0.5");
		Assert.Equal(0, Main.score);
		Assert.Equal(1, Main.level);
		Assert.True(Play.Until(() => Application.loadedLevelName == "game", 5));
		// One more frame is needed before the new board shows its level text.
		Play.Do("wait 0.03");
		Assert.Equal("1", Play.Text("Level"));
	}

	[Fact]
	public void ExitClosesTheDoorsAndQuits() {
		Play.Load("title");
		Play.Do("wait 5");
		Play.Click("Exit");
		// Quitting happens only once the doors are back at 0.
		Assert.True(Play.Until(() => Engine.quit, 5));
		Assert.Equal(0, Door().localPosition.x);
	}

	[Fact]
	public void BoardDealsSevenKindsCountsDownThenStartsTheSand() {
		Play.Load("title");
		Main.level = 1;
		Main.score = 0;
		Engine.Load("game");
		HashSet<int> labels = new HashSet<int>();
		// Labels come and go, so every frame's are collected until Back shows. Only 0 to 3 may
		// appear before play begins.
		Assert.True(Play.Until(() => { labels.UnionWith(Board.Labels()); return !Play.Button("Back").hide; }, 10));
		Assert.Equal(new[] { 0, 1, 2, 3 }, labels.OrderBy(f => f));
		Assert.True(Played("countdownAudio4"));
		// Level 1 starts with 20 moves on the counter.
		Assert.Equal("20", Play.Text("Counter"));
		Assert.Equal("0", Play.Text("Score"));
		Assert.Equal(-3.4f, Door().localPosition.x);
		Assert.True(GameObject.FindWithTag("Sand").GetComponent<ParticleEmitter>().emit);
		Assert.False(Play.Button("Sort").hide);
		int[,] kind = new int[8, 8];
		// Stone n sits at row n / 8, column n % 8. The deal uses kinds 0 to 6 and never leaves
		// three alike in a row or column.
		for (int n = 0; n < 64; n++) kind[n / 8, n % 8] = Board.Stone(n / 8, n % 8).frameNumber;
		Assert.InRange(kind.Cast<int>().Min(), 0, 6);
		Assert.InRange(kind.Cast<int>().Max(), 0, 6);
		for (int a = 0; a < 8; a++)
			for (int b = 2; b < 8; b++) {
				Assert.False(kind[a, b] == kind[a, b - 1] && kind[a, b] == kind[a, b - 2]);
				Assert.False(kind[b, a] == kind[b - 1, a] && kind[b, a] == kind[b - 2, a]);
			}
	}

	[Fact]
	public void ClicksSelectAStoneAndSwapANeighbourOnlyIntoALine() {
		Board.Start();
		// Arrange takes (row, column, kind) triples. Kind 5 is laid at 0,0, 0,1 and 1,2; kind 6 at
		// 0,5, 0,6 and 1,0.
		Board.Arrange(0, 0, 5, 0, 1, 5, 1, 2, 5, 0, 5, 6, 0, 6, 6, 1, 0, 6);
		Transform selection = Play.Named("StoneOverlay").transform.Find("Graphics");
		// A second click on a stone that is not a neighbour selects that stone instead.
		Board.Click(3, 3);
		Board.Click(5, 5);
		Assert.Equal(Board.At(5, 5).x, selection.position.x, 3);
		Board.Click(5, 6);
		Play.Do("wait 1");
		Assert.Equal(Board.At(5, 6).y, selection.position.y, 3);
		Assert.Equal(0, Board.Stone(5, 5).frameNumber);
		Assert.Equal(1, Board.Stone(5, 6).frameNumber);
		// A swap that makes no line costs no move.
		Assert.Equal(20, Board.Counter());
		Board.Click(1, 0);
		Board.Click(0, 7);
		Play.Do("wait 1");
		Assert.Equal(20, Board.Counter());
		// Moving 1,2 to 0,2 completes three of kind 5 in row 0. That scores 10, takes one move off
		// (20 to 19) and shows label 4.
		Board.Click(1, 2);
		Board.Click(0, 2);
		Assert.True(Play.Until(() => Main.score > 0, 3));
		Assert.Equal("10", Play.Text("Score"));
		Assert.Equal(19, Board.Counter());
		Assert.Contains(4, Board.Labels());
	}

	[Fact]
	public void MatchedStonesVanishTheOnesAboveFallAndNewLinesScoreByThemselves() {
		Board.Start();
		// Swapping 3,2 with 2,2 clears row 2, columns 0 to 2. The kind 6 at 1,0 then falls into
		// 2,0 above 3,0 and 4,0, so a second line scores by itself.
		Board.Arrange(2, 0, 5, 2, 1, 5, 3, 2, 5, 1, 0, 6, 3, 0, 6, 4, 0, 6);
		Board.Click(3, 2);
		Board.Click(2, 2);
		HashSet<int> labels = new HashSet<int>();
		Assert.True(Play.Until(() => { labels.UnionWith(Board.Labels()); return labels.Contains(7); }, 6));
		Assert.True(Main.score >= 20);
		Assert.True(Played("stoneMatchAuto"));
		Assert.Contains(Engine.Objects, o => o.name == "Particles(Clone)");
		Play.Do("move 0 0", "wait 4");
		// Once everything settles, every stone is back at scale 0.3.
		for (int n = 0; n < 64; n++) Assert.Equal(0.3f, Board.Stone(n / 8, n % 8).transform.localScale.x, 3);
		// five lines laid beside the one swapped in: six in one scan
		Board.Start();
		// i / 3 picks rows 2 to 6 and i % 3 columns 4 to 6. The kind alternates 5, 6, 5, 6, 5 by
		// row, so no column lines up. Six lines at 10 each make 60.
		Board.Arrange(Enumerable.Range(0, 15).SelectMany(i => new[] { 2 + i / 3, 4 + i % 3, 5 + i / 3 % 2 }).Concat(new[] { 0, 0, 5, 0, 1, 5, 1, 2, 5 }).ToArray());
		Board.Click(1, 2);
		Board.Click(0, 2);
		Assert.True(Play.Until(() => Main.score >= 60, 3));
	}

	[Fact]
	public void TheLastMoveShowsTheTimeBonusAndLoadsTheNextLevel() {
		Main main = Board.Start();
		// With one move left, this match ends the level.
		Board.SetCounter(main, 1);
		Board.Arrange(0, 0, 5, 0, 1, 5, 1, 2, 5);
		Board.Click(1, 2);
		Board.Click(0, 2);
		HashSet<int> labels = new HashSet<int>();
		// A destroyed Main tests false in Unity, so this waits until the level is left.
		Assert.True(Play.Until(() => { labels.UnionWith(Board.Labels()); return !main; }, 10));
		Assert.Superset(new HashSet<int> { 10, 13, 15 }, labels);
		Play.Do("wait 0.03");
		Assert.Equal("2", Play.Text("Level"));
		// Level 2 starts with 25 moves.
		Assert.Equal("25", Play.Text("Counter"));
		Assert.Equal(Main.score.ToString(), Play.Text("Score"));
		Assert.True(Main.score >= 10);
		Assert.Equal(-3.4f, Door().localPosition.x);
	}

	[Fact]
	public void SortPoursSandAndDealsTheBoardAgain() {
		Board.Start();
		Play.Do("move 0 0", "wait 5");
		int[] before = Enumerable.Range(0, 64).Select(n => Board.Stone(n / 8, n % 8).frameNumber).ToArray();
		Transform bar = GameObject.FindWithTag("Bar").transform;
		float filled = bar.localScale.y;
		Play.Click("Sort");
		Assert.True(Play.Until(() => GameObject.FindWithTag("SortSand").GetComponent<ParticleEmitter>().emit, 0.5f));
		Play.Do("wait 0.6");
		Assert.True(bar.localScale.y - filled > 0.01f);
		Play.Do("wait 3");
		int[] after = Enumerable.Range(0, 64).Select(n => Board.Stone(n / 8, n % 8).frameNumber).ToArray();
		Assert.NotEqual(before, after);
		for (int n = 0; n < 64; n++) Assert.Equal(0.3f, Board.Stone(n / 8, n % 8).transform.localScale.x, 3);
		for (int n = 0; n < 64; n++) {
			if (n % 8 > 1) Assert.False(after[n] == after[n - 1] && after[n] == after[n - 2]);
			if (n > 15) Assert.False(after[n] == after[n - 8] && after[n] == after[n - 16]);
		}
	}

	[Fact]
	public void PStopsTimeShowsThePauseSignAndStopsTouches() {
		Board.Start();
		Play.Do("key P", "wait 0.1");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Alpha(GameObject.FindWithTag("Pause")) > 0.99f);
		Assert.True(Play.Button("Back").hide);
		Assert.False(Play.Find<TouchControl>().enabled);
		float time = Time.time;
		Play.Do("wait 1");
		Assert.Equal(time, Time.time);
		Play.Do("key P", "wait 0.1");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Play.Alpha(GameObject.FindWithTag("Pause")) < 0.01f);
		Assert.False(Play.Button("Back").hide);
	}

	[Fact]
	public void BackClosesTheDoorsAndReturnsToTheTitle() {
		Board.Start();
		Play.Click("Back");
		Play.Do("wait 1");
		Assert.Equal("game", Application.loadedLevelName);
		Assert.True(Play.Until(() => Application.loadedLevelName == "title", 4));
	}

	[Fact]
	public void FullSandEndsTheGameAndAskedForANameTheScoreGoesIntoTheTopTen() {
		// The saved table holds 95, 85 and so on down to 5.
		Play.Reset();
		for (int i = 1; i <= 10; i++) {
			PlayerPrefs.SetString("TopName" + i.ToString("00"), "P" + i);
			PlayerPrefs.SetInt("TopScore" + i.ToString("00"), 105 - 10 * i);
		}
		Engine.Load("title");
		Main.level = 1;
		Main.score = 0;
		Engine.Load("game");
		Main main = Play.Find<Main>();
		Play.Until(() => !Play.Button("Back").hide, 10);
		Board.Arrange(0, 0, 5, 0, 1, 5, 1, 2, 5);
		Board.Click(1, 2);
		Board.Click(0, 2);
		// The sand takes up to 230 s to reach the warning, since no more moves are made.
		Assert.True(Play.Until(() => main.gameoverWarning, 230));
		Assert.Equal("warningSound", main.GetComponent<AudioSource>().clip.name);
		Assert.True(Play.Until(() => Drawn("field", "Player"), 20));
		Assert.Contains(8, Board.Labels());
		Assert.True(GameObject.FindWithTag("Particle").GetComponent<ParticleEmitter>().emit);
		GUI.Item enter = GUI.drawn.First(i => i.text == "Enter");
		// Six backspaces erase the default name "Player".
		Play.Do("type \\b\\b\\b\\b\\b\\bBo");
		// GUI rects count y from the top of the screen and clicks from the bottom, hence the flip.
		Play.Click(enter.rect.x + 5, Screen.height - enter.rect.y - 5);
		Play.Do("wait 0.1");
		// With only "Bo" typed, Enter leaves the name field up; after the third letter it goes on
		// to the title.
		Assert.True(Drawn("field", "Bo"));
		Play.Do("type b");
		Play.Click(enter.rect.x + 5, Screen.height - enter.rect.y - 5);
		Assert.True(Play.Until(() => Application.loadedLevelName == "title", 5));
		// The new score takes its rank and the lowest falls out. A score of 10 gives 95 … 25, 15,
		// 10, and 5 drops.
		int[] best = Enumerable.Range(1, 10).Select(i => 105 - 10 * i).Concat(new[] { Main.score }).OrderByDescending(s => s).Take(10).ToArray();
		Assert.Equal(best, Enumerable.Range(1, 10).Select(i => PlayerPrefs.GetInt("TopScore" + i.ToString("00"), -1)));
		Assert.Equal("Bob", PlayerPrefs.GetString("TopName" + (System.Array.IndexOf(best, Main.score) + 1).ToString("00")));
		Play.Do("wait 0.03");
		Assert.Contains(GUI.drawn, i => i.text.EndsWith(". Bob"));
	}

	[Fact]
	public void SparkGrowsSpinsAndFadesOnAStone() {
		Board.Start();
		Spark spark = Play.Find<Spark>();
		// The spark sits two levels below the "Stones" object.
		Assert.True(Play.Until(() => spark.transform.localScale.x > 0.05f, 3));
		Assert.Equal("Stones", spark.transform.parent.parent.name);
		float angle = spark.transform.eulerAngles.y;
		Play.Do("wait 0.1");
		Assert.NotEqual(angle, spark.transform.eulerAngles.y);
		Assert.True(Play.Until(() => !spark.enabled, 5));
		Assert.Equal(0, spark.transform.localScale.x);
	}

	[Fact]
	public void TheLightFlickers() {
		Board.Start();
		Light light = Play.Find<Light>();
		int on = 0;
		// Over 60 frames the light has to be seen both on and off.
		for (int i = 0; i < 60; i++) {
			Play.Do("wait 0.03");
			if (light.enabled) on++;
		}
		Assert.InRange(on, 1, 59);
	}

	[Fact]
	public void LinesOfThreeFourAndFiveScoreInBothDirections() {
		// Three in a line scores 10 with label 4, four 20 with label 5, and five 50 with label 6,
		// in rows and in columns alike.
		int[][] cases = {
			// the kinds laid (row, col, kind), the two clicks, the score and the points label
			new[] { 0, 0, 5, 0, 1, 5, 0, 3, 5, 1, 2, 5, /**/ 1, 2, 0, 2, 20, 5 },
			new[] { 0, 0, 5, 0, 1, 5, 0, 3, 5, 0, 4, 5, 1, 2, 5, /**/ 1, 2, 0, 2, 50, 6 },
			new[] { 0, 0, 5, 1, 0, 5, 2, 1, 5, /**/ 2, 1, 2, 0, 10, 4 },
			new[] { 0, 0, 5, 1, 0, 5, 3, 0, 5, 2, 1, 5, /**/ 2, 1, 2, 0, 20, 5 },
			new[] { 0, 0, 5, 1, 0, 5, 3, 0, 5, 4, 0, 5, 2, 1, 5, /**/ 2, 1, 2, 0, 50, 6 },
		};
		foreach (int[] c in cases) {
			Board.Start();
			Board.Arrange(c.Take(c.Length - 6).ToArray());
			int[] play = c.Skip(c.Length - 6).ToArray();
			Board.Click(play[0], play[1]);
			Board.Click(play[2], play[3]);
			Assert.True(Play.Until(() => Main.score > 0, 3));
			Assert.Equal(play[4], Main.score);
			Assert.Contains(play[5], Board.Labels());
		}
	}

	[Fact]
	public void StonesSharedByTwoLinesScoreOnceInOneMatch() {
		Board.Start();
		// Moving 0,3 into 0,2 makes a row and a column that share 0,2. That is 3 + 3 - 1 = 5
		// stones, scored once as 50 under a single label.
		Board.Arrange(0, 0, 5, 0, 1, 5, 1, 2, 5, 2, 2, 5, 0, 3, 5);
		Board.Click(0, 2);
		Board.Click(0, 3);
		Assert.True(Play.Until(() => Main.score > 0, 3));
		Assert.Equal(50, Main.score);
		Assert.Single(Board.Labels(), f => f >= 4 && f <= 6);
	}
}
