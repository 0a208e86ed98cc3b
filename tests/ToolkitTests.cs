using System.Linq;
using UnityEngine;
using Xunit;

public class ToolkitTests {
	static float Width(Mesh mesh) { return mesh.vertices.Max(v => v.x) - mesh.vertices.Min(v => v.x); }
	static double[] Bounds(Mesh mesh) {
		Vector3[] v = mesh.vertices;
		// Rounding to four places keeps float noise out of the exact comparisons.
		return new[] { v.Min(p => p.x), v.Min(p => p.y), v.Max(p => p.x), v.Max(p => p.y) }.Select(f => System.Math.Round(f, 4)).ToArray();
	}

	// The animation's frames shown, one each 0.2 s step, from the middle of its first step.
	static int[] Frames(SpriteData data, int steps) {
		// Starting half a step in samples each frame away from its change-over.
		Play.Do("wait 0.1");
		return Enumerable.Range(0, steps).Select(i => {
			int frame = data.frameNumber;
			Play.Do("wait 0.2");
			return frame;
		}).ToArray();
	}

	[Fact]
	public void SpriteDataShowsEachFrameSizedAroundItsPivotWithItsCollider() {
		Play.Load("toolkit");
		GameObject o = new GameObject("Frames");
		MeshFilter filter = o.AddComponent<MeshFilter>();
		MeshRenderer renderer = o.AddComponent<MeshRenderer>();
		MeshCollider collider = o.AddComponent<MeshCollider>();
		SpriteData data = o.AddComponent<SpriteData>();
		// At 120 pixels a unit, frame 0 is 1 × 2 about its centre, giving -0.5, -1 to 0.5, 1.
		// Frame 1's handle at 0,1 puts 2 × 1 right of and below the pivot.
		data.Allocate(2);
		data.sFrames[0].width = 120;
		data.sFrames[0].height = 240;
		data.sFrames[0].handle = new Vector3(0.5f, 0.5f, 0);
		data.sFrames[1].width = 240;
		data.sFrames[1].height = 120;
		data.sFrames[1].handle = new Vector3(0, 1, 0);
		data.sFrames[1].uv = new[] { 0.5f, 0, 0.5f, 1 };
		data.sFrames[1].colliderVertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0) };
		data.sFrames[1].colliderTriangles = new[] { 0, 1, 2 };
		Play.Do("wait 0.03");
		Assert.Equal(new[] { -0.5, -1, 0.5, 1 }, Bounds(filter.sharedMesh));
		// A frame without collider vertices leaves the collider mesh empty.
		Assert.Null(collider.sharedMesh);
		data.frameNumber = 1;
		Play.Do("wait 0.03");
		Assert.Equal(new[] { 0.0, -1, 2, 0 }, Bounds(filter.sharedMesh));
		Assert.Equal(new[] { 0.5f, 1 }, new[] { filter.sharedMesh.uv.Min(v => v.x), filter.sharedMesh.uv.Max(v => v.x) });
		Assert.Equal(data.sFrames[1].colliderVertices, collider.sharedMesh.vertices);
		data.Hide();
		Assert.False(renderer.enabled);
		data.Show();
		Assert.True(renderer.enabled);
		GameObject empty = new GameObject("NoFrames");
		empty.AddComponent<MeshFilter>();
		empty.AddComponent<MeshRenderer>();
		empty.AddComponent<SpriteData>();
		Play.Do("wait 0.03");
		// A SpriteData without frames builds no mesh.
		Assert.Null(empty.GetComponent<MeshFilter>().sharedMesh);
	}

	[Fact]
	public void TheToolkitsAnimationLoopsItsFramesEachRepeatedAsSet() {
		Play.Load("toolkit");
		SpriteData data = Play.Named("Animated").GetComponent<SpriteData>();
		// Frame 1 is listed twice in the set, so it shows for two steps each loop.
		Assert.Equal(new[] { 0, 1, 1, 2, 3, 0, 1, 1, 2, 3 }, Frames(data, 10));
		Assert.True(data.isPlaying);
	}

	[Fact]
	public void AnimationsStepOnceOrPingPongAndStopWhenTheirTimeIsUp() {
		Play.Load("toolkit");
		SpriteData data = Play.Named("Animated").GetComponent<SpriteData>();
		Assert.Equal(-1, data.Find("none"));
		// Play accepts an index from Find or a name; playing again restarts at frame 0.
		data.Play(data.Find("pingpong"));
		Assert.Equal(new[] { 0, 1, 1, 2, 3, 2, 1, 1, 0, 1, 1, 2, 3 }, Frames(data, 13));
		data.Play("pingpong");
		Assert.Equal(new[] { 0, 1, 1, 2, 3, 2 }, Frames(data, 6));
		data.Play("once");
		// A one-shot animation holds its last frame.
		Assert.Equal(new[] { 0, 1, 1, 2, 3, 3, 3 }, Frames(data, 7));
		// The extra second keeps it playing 2 s on, but it has stopped by 2.7 s, still on frame 3.
		data.AddDuration(1);
		Play.Do("wait 2");
		Assert.True(data.isPlaying);
		Play.Do("wait 0.7");
		Assert.False(data.isPlaying);
		Assert.Equal(3, data.frameNumber);
	}

	[Fact]
	public void TileGridFollowsItsSizeAndDeformationWhichKeepsEachModesSettings() {
		Play.Load("toolkit");
		Play.Do("wait 0.03");
		Tile tile = Play.Find<Tile>();
		MeshFilter filter = tile.GetComponent<MeshFilter>();
		// 12 vertices and 12 triangles make the default grid, 100 / 120 wide and centred on 0.
		Assert.Equal(12, filter.sharedMesh.vertices.Length);
		Assert.Equal(36, filter.sharedMesh.triangles.Length);
		Assert.Equal(100 / 120f, Width(filter.sharedMesh), 4);
		Assert.Equal(0, filter.sharedMesh.vertices.Min(v => v.x) + filter.sharedMesh.vertices.Max(v => v.x), 4);
		Vector3[] before = filter.sharedMesh.vertices;
		Play.Do("wait 0.03");
		// While deforming, the vertices move every frame.
		Assert.NotEqual(before, filter.sharedMesh.vertices);
		tile.GetComponent<RippleSettings>().amplitude = 0.5f;
		Play.Do("wait 0.03");
		// Each mode keeps its own settings component. Switching back restores ripple's amplitude
		// of 0.5.
		tile.deformation = DFXMode.Disturb;
		Play.Do("wait 0.03");
		Assert.Null(tile.GetComponent<RippleSettings>());
		Assert.NotNull(tile.GetComponent<DisturbSettings>());
		tile.deformation = DFXMode.Ripple;
		Play.Do("wait 0.03");
		Assert.Equal(0.5f, tile.GetComponent<RippleSettings>().amplitude);
		Assert.Equal(2, tile.sBackup.pointer);
		tile.width = 5;
		tile.deformation = DFXMode.None;
		Play.Do("wait 0.03", "wait 0.03");
		Assert.Equal(18, filter.sharedMesh.vertices.Length);
		Assert.Equal(new[] { -0.4167, -0.4167, 0.4167, 0.4167 }, Bounds(filter.sharedMesh));
		// Width 5 splits 5/6 into five columns of 1/6, giving 6 × 3 = 18 vertices at x = (k - 0.5)
		// / 6.
		Assert.All(filter.sharedMesh.vertices, v => Assert.Equal(System.Math.Round(v.x * 6 + 0.5), v.x * 6 + 0.5, 3));
	}

	[Fact]
	public void SpriteIsAPlaneSeenFromBothSidesRebuiltWithItsSize() {
		Play.Load("toolkit");
		Play.Do("wait 0.03");
		Sprite sprite = Play.Find<Sprite>();
		Mesh mesh = sprite.GetComponent<MeshFilter>().sharedMesh;
		// A 5 × 5 grid gives 16 cells. These make 32 triangles facing each way, so the plane shows
		// from both sides.
		Assert.Equal(25, mesh.vertices.Length);
		Assert.Equal(100 / 120f, Width(mesh), 4);
		int[] t = mesh.triangles;
		float[] facing = Enumerable.Range(0, t.Length / 3).Select(i => {
			Vector3 a = mesh.vertices[t[3 * i]], b = mesh.vertices[t[3 * i + 1]], c = mesh.vertices[t[3 * i + 2]];
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}).ToArray();
		Assert.Equal(32, facing.Count(f => f > 0));
		Assert.Equal(32, facing.Count(f => f < 0));
		Assert.NotNull(sprite.GetComponent<DisturbSettings>());
		sprite.width = 2;
		Play.Do("wait 0.03");
		// Width 2 leaves 3 × 5 = 15 vertices.
		Assert.Equal(15, sprite.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
	}

	[Fact]
	public void TextureEffectsScrollOrSwingKeepingEachModesValuesAndTheHandleStaysInside() {
		Play.Load("toolkit");
		Play.Do("wait 1");
		Tile tile = Play.Find<Tile>();
		Material material = tile.GetComponent<MeshRenderer>().sharedMaterial;
		float[] scroll = Enumerable.Range(0, 3).Select(i => { Play.Do("wait 0.5"); return material.mainTextureOffset.x; }).ToArray();
		// Scrolling moves the offset down at a steady rate.
		Assert.True(scroll[1] < scroll[0]);
		Assert.Equal(scroll[1] - scroll[0], scroll[2] - scroll[1], 3);
		TFX effect = tile.image.effect;
		effect.mode = TFXMode.Wave;
		Play.Do("wait 0.03");
		effect.x = 0.5f;
		effect.speed = 3;
		float[] wave = Enumerable.Range(0, 20).Select(i => { Play.Do("wait 0.1"); return material.mainTextureOffset.x; }).ToArray();
		// With x at 0.5 the offset swings over a span of about 1.
		Assert.InRange(wave.Max() - wave.Min(), 0.9f, 1);
		effect.mode = TFXMode.Scroll;
		Play.Do("wait 0.03");
		// Scroll mode comes back with its own values 1, 0, 1, and wave keeps 0.5, 0, 3.
		Assert.Equal(new[] { 1f, 0, 1 }, new[] { effect.x, effect.y, effect.speed });
		effect.mode = TFXMode.Wave;
		Play.Do("wait 0.03");
		Assert.Equal(new[] { 0.5f, 0, 3 }, new[] { effect.x, effect.y, effect.speed });
		tile.image.handle.x = 2;
		tile.image.handle.y = -1;
		Play.Do("wait 0.03");
		// The handle is clamped to the 0 to 1 range on each axis.
		Assert.Equal(new[] { 1f, 0 }, new[] { tile.image.handle.x, tile.image.handle.y });
	}
}
