// The example's scenes: what Unity's scene files would hold, built in code from what each scene's
// scripts look up. Art and sound are blank objects named after the field that holds them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Register maps scene names to these builders and must run before the first load, as Program does;
/// each builder only creates objects and sets their fields.
/// </summary>
public static class Scenes {
	// Assets shared by the scenes: the title switches their textures with the language.
	static Material spriteMaterial1 = Named<Material>("spriteMaterial1");
	static Material spriteMaterial2 = Named<Material>("spriteMaterial2");
	static Material gameMaterial = Named<Material>("gameMaterial");

	public static void Register() {
		Engine.scenes["intro"] = Intro;
		Engine.scenes["title"] = Title;
		Engine.scenes["game"] = Game;
		Engine.scenes["toolkit"] = Toolkit;
	}

	static void Intro() {
		AddCamera();
		GameObject logo = Obj("Logo", 0, 0, 0);
		Quad(logo, 4, 2, null);
		Fill(logo.AddComponent<intro>());
	}

	static void Title() {
		AddCamera();
		title t = Obj("Title", 0, 0, 0).AddComponent<title>();
		t.spriteMaterial1 = spriteMaterial1;
		t.spriteMaterial2 = spriteMaterial2;
		t.gameMaterial = gameMaterial;
		// The materials are set before Fill, which fills only null fields, so they are kept rather
		// than replaced by blanks.
		Fill(t);
		Doors();
		Button("Start", 0, 0.8f);
		Button("Hiscore", 0, 0);
		Button("Exit", 0, -0.8f);
		GameObject pointer = Obj("Pointer", 0, 0, 0);
		pointer.AddComponent<TouchControl>().boxScale = new Vector3(0.05f, 0.05f, 1);
		Fill(pointer.AddComponent<Pointer>());
	}

	static void Game() {
		AddCamera();
		// 6.67 x 5 units is the camera's whole view: orthographicSize 2.5 gives 5 units of height,
		// and the 800 x 600 screen gives an aspect of 1.33, so the view is 6.67 units wide.
		Quad(Obj("Background", 0, 0, 1), 6.67f, 5, gameMaterial);
		GameObject m = Obj("Main", 0, 0, 0);
		Main main = m.AddComponent<Main>();
		m.AddComponent<TouchControl>().boxScale = new Vector3(0.05f, 0.05f, 1);
		m.AddComponent<AudioSource>();
		main.stonePrefab = Prefab(SpriteObject("Stone", 0, 0, 7, 180, 180, null));
		main.spritePrefab = Prefab(SpriteObject("Label", 0, 0, 16, 480, 120, spriteMaterial1));
		GameObject particle = Obj("Particles", 0, 0, 0);
		particle.AddComponent<ParticleEmitter>();
		main.particlePrefab = Prefab(particle);
		// Four blank clips, named countdownAudio1 to countdownAudio4; Fill leaves arrays alone,
		// since an array type is not a UnityEngine.Object.
		main.countdownAudio = Enumerable.Range(1, 4).Select(i => Named<AudioClip>("countdownAudio" + i)).ToArray();
		Fill(main);
		Fill(Obj("Pointer", 0, 0, 0).AddComponent<Pointer>());
		Button("Pause", 0.72f, 0, -6);
		Button("Back", -2.4f, -1.4f);
		Button("Sort", -2.4f, -2.0f);
		Emitter("Sand", -2.4f, 2.2f);
		Emitter("SortSand", -2.4f, 1.2f);
		Emitter("Particle", 0.72f, 0);
		GameObject sand = Obj("SandCollider", -2.4f, 0.8f, 0);
		sand.transform.localScale = new Vector3(1, 0.5f, 1);
		sand.AddComponent<BoxCollider>();
		sand.AddComponent<sandCollider>();
		// TimeSprite is parented after it is built, and the parent setter keeps localPosition, so
		// its zero offset becomes relative to Time and it sits at -2.4, 1.7, -1.
		SpriteObject("TimeSprite", 0, 0, 1, 180, 60, spriteMaterial2).transform.parent = Obj("Time", -2.4f, 1.7f, -1, "Time").transform;
		Obj("Music", 0, 0, 0, "Music").AddComponent<AudioSource>();
		Quad(Obj("Bar", -3.1f, 0.3f, -1, "Bar"), 0.2f, 2, null);
		// Score, Counter and Level stack at y 0.2, -0.2 and -0.6, each tagged with its own name.
		foreach (string tag in new[] { "Score", "Counter", "Level" })
			Obj(tag, -2.4f, tag == "Score" ? 0.2f : tag == "Counter" ? -0.2f : -0.6f, -1, tag).AddComponent<TextMesh>();
		Obj("FirstStone", -1.09f, 1.67f, 0, "FirstStone");
		Doors();
		GameObject spark = Obj("Spark", 0, 0, 0);
		Quad(spark, 0.4f, 0.4f, null);
		spark.AddComponent<Spark>();
		GameObject light = Obj("Light", 0, 0, -2);
		light.AddComponent<Light>();
		light.AddComponent<RandomBlinkLight>();
	}

	// The toolkit's short example: a rippling, scrolling Tile, a disturbed Sprite and an animation.
	static void Toolkit() {
		AddCamera();
		GameObject tile = Obj("Tile", -1.5f, 1, 0);
		tile.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		tile.AddComponent<MeshRenderer>().sharedMaterial = Art("Scroll");
		Tile t = tile.AddComponent<Tile>();
		t.width = 3;
		t.height = 2;
		t.deformation = DFXMode.Ripple;
		t.image.effect.mode = TFXMode.Scroll;
		t.image.effect.sBackup[3] = 1;
		GameObject sprite = Obj("Sprite", 1.5f, 1, 0);
		sprite.AddComponent<MeshFilter>();
		sprite.AddComponent<MeshRenderer>();
		sprite.AddComponent<Sprite>().deformation = DFXMode.Disturb;
		SpriteData data = SpriteObject("Animated", 0, -1, 4, 120, 120, null).GetComponent<SpriteData>();
		data.animations = new[] { Animation("loop", AnimationMode.Loop), Animation("once", AnimationMode.Once), Animation("pingpong", AnimationMode.PingPong) };
		foreach (AnimationData a in data.animations) {
			a.tFrames = data.sFrames;
			a.Initialize();
		}
		data.Play("loop");
	}

	static AnimationData Animation(string name, AnimationMode mode) {
		AnimationData a = new AnimationData { name = name, duration = mode == AnimationMode.Loop ? 1000 : 3, frameStep = 0.2f, mode = mode };
		a.frames = Enumerable.Range(0, 4).Select(i => new FrameDataExtended { frame = i, repeat = i == 1 ? 2 : 1 }).ToArray();
		return a;
	}

	static void AddCamera() {
		Obj("Camera", 0, 0, -10).AddComponent<Camera>();
	}

	/// <summary>
	/// The position goes into localPosition, which equals the world position while the object has
	/// no parent; the default tag matches a new GameObject's.
	/// </summary>
	static GameObject Obj(string name, float x, float y, float z, string tag = "Untagged") {
		GameObject o = new GameObject(name);
		o.tag = tag;
		o.transform.localPosition = new Vector3(x, y, z);
		return o;
	}

	static GameObject Prefab(GameObject o) {
		Engine.Prefab(o);
		return o;
	}

	static T Named<T>(string name) where T : UnityEngine.Object, new() {
		T t = new T();
		t.name = name;
		return t;
	}

	// Blank art and sound for the component's empty fields, named after the field.
	static void Fill(Component c) {
		// Reads the component's public fields and fills the null ones whose type is a
		// UnityEngine.Object; GameObject is left out because it has no parameterless constructor,
		// and a new one would also join the scene's objects.
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(GameObject)) {
				UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
				blank.name = f.Name;
				f.SetValue(c, blank);
			}
	}

	// A quad of blank art, w x h units around the object's origin.
	static MeshRenderer Quad(GameObject o, float w, float h, Material material) {
		// Corners go bottom left, bottom right, top left, top right; w 4 and h 2 give x from -2 to
		// 2 and y from -1 to 1, and the two triangles share the edge from index 2 to index 1.
		Mesh mesh = Named<Mesh>("Quad");
		mesh.vertices = new[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0), new Vector3(w / 2, h / 2, 0) };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		o.AddComponent<MeshFilter>().sharedMesh = mesh;
		MeshRenderer r = o.AddComponent<MeshRenderer>();
		// With no material, the art is named after the object, so show prints the object's name as
		// its texture.
		r.sharedMaterial = material ?? Art(o.name);
		return r;
	}

	// A material showing a blank texture of that name.
	static Material Art(string name) {
		Material m = Named<Material>(name);
		m.mainTexture = Named<Texture>(name);
		return m;
	}

	// A root with a SpriteData of frames (w x h pixels, side by side in the texture) and a child
	// that shows them.
	static GameObject SpriteObject(string name, float x, float y, int frames, int w, int h, Material material) {
		GameObject root = Obj(name, x, y, 0);
		SpriteData sprite = root.AddComponent<SpriteData>();
		// The loop reads sFrames 0 to frames - 1, so Allocate must run first.
		sprite.Allocate(frames);
		for (int i = 0; i < frames; i++) {
			FrameData f = sprite.sFrames[i];
			f.name = name + i;
			f.width = w;
			f.height = h;
			f.handle = new Vector3(0.5f, 0.5f, 0);
			// The first and third values step across the texture: with 4 frames, frame 2 gets 0.5
			// and 0.25.
			f.uv = new float[] { (float)i / frames, 0, 1f / frames, 1 };
		}
		GameObject graphics = Obj("Graphics", 0, 0, 0);
		// Graphics is parented after creation with a zero localPosition, so it sits on the root's
		// origin.
		graphics.transform.parent = root.transform;
		graphics.AddComponent<MeshFilter>();
		graphics.AddComponent<MeshRenderer>().sharedMaterial = material ?? Art(name);
		return root;
	}

	static void Emitter(string tag, float x, float y) {
		Obj(tag, x, y, 0, tag).AddComponent<ParticleEmitter>().emit = false;
	}

	static void Doors() {
		foreach (string side in new[] { "DoorLeft", "DoorRight" }) {
			// Each panel is 3.4 units wide and centred 1.7 from the middle, so the pair covers x
			// from -3.4 to 3.4, wider than the 6.67-unit view; the panels keep that offset under
			// their door root at z -5.
			GameObject panel = Obj(side + "Panel", side == "DoorLeft" ? -1.7f : 1.7f, 0, 0);
			Quad(panel, 3.4f, 5, null);
			panel.transform.parent = Obj(side, 0, 0, -5, side).transform;
		}
		Obj("DoorAudio", 0, 0, 0, "DoorAudio").AddComponent<AudioSource>();
	}

	// A 3D button: the root with its art ("Button") and glow ("Overlay"), and a trigger box that
	// the pointer's boxes touch.
	static void Button(string tag, float x, float y, float z = 0) {
		Transform root = Obj(tag, x, y, z, tag).transform;
		foreach (string part in new[] { "Button", "Overlay" }) {
			GameObject o = Obj(part, 0, 0, 0);
			// Art is named tag plus part, for example StartButton and StartOverlay.
			Quad(o, 1.6f, 0.5f, Art(tag + part));
			o.transform.parent = root;
		}
		GameObject box = Obj("Box", 0, 0, 0);
		box.transform.parent = root;
		// The box is scaled to the 1.6 x 0.5 art, so the trigger matches what is shown.
		box.transform.localScale = new Vector3(1.6f, 0.5f, 1);
		box.AddComponent<BoxCollider>().isTrigger = true;
		Fill(box.AddComponent<ButtonControl>());
	}
}
