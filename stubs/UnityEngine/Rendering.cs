// Stand-in for the Unity engine (headless): renderers, meshes, materials, textures, sprites, camera, light, line renderer and particle system as plain data holders (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Mesh : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, while Unity's Shader.Find returns null when no shader
		/// by that name is loaded.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True only for properties set on this material, unlike Unity, which answers from the
		/// shader's declared properties whether or not they were set.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(name); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out var v) ? (Color)v : default(Color); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return props.TryGetValue(name, out var v) ? (float)v : 0f; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out var v) ? (Texture)v : null; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");
		public TextureFormat format { get; private set; }
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
		public void SetPixels(Color[] colors) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		/// <summary>
		/// Pixel writes, ReadPixels and Apply are ignored, and every texture encodes to the same
		/// fixed bytes; Unity encodes the texture's own pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return (byte[])blankPng.Clone(); }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public bool enabled = true;
		public int sortingOrder;
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { sharedMaterials = new[] { value }; } }
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					if (shared.Length == 0) shared = new Material[1];
					for (int i = 0; i < shared.Length; i++) shared[i] = shared[i] == null ? new Material() : new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}
		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();
		public SkinQuality quality;
		public Mesh sharedMesh { get; set; }
		public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
		public float GetBlendShapeWeight(int index) { return blendShapeWeights.TryGetValue(index, out var v) ? v : 0f; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Returns the shared mesh itself, so edits through it reach every filter sharing that
		/// mesh; Unity's mesh getter copies the shared mesh on first access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public sealed class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public int particleCount { get; private set; }
		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop(bool withChildren = true) { isPlaying = false; }
		public void Clear(bool withChildren = true) { particleCount = 0; }
		/// <summary>
		/// The count only grows until Clear, since no particles age or die here, unlike Unity's
		/// simulation.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	// Orthographic mapping around the camera's position, ignoring its rotation: orthographicSize world units from the centre to the top of the screen.
	public sealed class Camera : Behaviour
	{
		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main { get { var all = FindObjectsOfType<Camera>(); return Array.Find(all, c => c.CompareTag("MainCamera")) ?? (all.Length > 0 ? all[0] : null); } }
		public bool orthographic = true;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)Screen.width / Screen.height;
		float scale => Screen.height / (2f * orthographicSize);
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * scale + Screen.width * 0.5f, (p.y - c.y) * scale + Screen.height * 0.5f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3((s.x - Screen.width * 0.5f) / scale + c.x, (s.y - Screen.height * 0.5f) / scale + c.y, c.z + s.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
		public void Render() { }
	}
}
