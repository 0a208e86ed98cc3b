// Stand-in for the Unity engine (not Unity itself): the built-in components and assets that the
// scripts use. They hold their state; nothing is drawn or played. Art and sound are blank objects.
namespace UnityEngine {
	public class Texture : Object { }
	public class AudioClip : Object { }

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Material() { }
		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void Clear() {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }
	public class GUIStyle {
		public TextAnchor alignment;
	}
	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle();
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		bool ownMaterial;
		// The renderer's own copy of its material, made at the first use.
		public Material material {
			get {
				if (!ownMaterial) sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material();
				ownMaterial = true;
				return sharedMaterial;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Collider : Component {
		public bool isTrigger;
	}
	public class BoxCollider : Collider { }
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
	}
	public class Rigidbody : Component {
		public bool useGravity = true;
		public bool isKinematic;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying;
		public void Play() { isPlaying = clip; }
		public void Stop() { isPlaying = false; }
	}
	public class Light : Behaviour { }
	public class TextMesh : Component {
		public string text = "";
	}
	public class ParticleEmitter : Component {
		public bool emit = true;
	}

	// One orthographic camera, 5 units high, looking along z.
	public class Camera : Behaviour {
		/// <summary>
		/// Unity gives a new camera an orthographicSize of 5 and a perspective projection.
		/// </summary>
		public float orthographicSize = 2.5f;
		/// <summary>
		/// Any Camera is taken here; Unity's Camera.main returns only an enabled camera tagged
		/// MainCamera, so the untagged cameras the example scenes add would give null there.
		/// </summary>
		public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
		public float aspect { get { return Screen.width / (float)Screen.height; } }
		float unitsToPixels { get { return Screen.height / (2 * orthographicSize); } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width * 0.5f) / unitsToPixels, c.y + (p.y - Screen.height * 0.5f) / unitsToPixels, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(Screen.width * 0.5f + (p.x - c.x) * unitsToPixels, Screen.height * 0.5f + (p.y - c.y) * unitsToPixels, p.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
	}
}
