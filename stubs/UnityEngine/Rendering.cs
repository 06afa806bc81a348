// Stands in for Unity's meshes, renderers, materials, textures, sprites, text meshes, particles
// and audio: plain holders of data, as nothing is drawn or heard here.
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Texture : Object
	{
		public int width = 64;
		public int height = 64;
	}

	public class Sprite : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }

		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		public void SetColor(string propertyName, Color value)
		{
			color = value;
		}

		// there is no texture to draw with an offset
		public void SetTextureOffset(string propertyName, Vector2 value)
		{
		}
	}

	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		int[] meshTriangles = new int[0];
		Bounds meshBounds;

		public Vector2[] uv = new Vector2[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set { meshVertices = (Vector3[])value.Clone(); recalculate(); }
		}

		public int[] triangles
		{
			get { return (int[])meshTriangles.Clone(); }
			set { meshTriangles = (int[])value.Clone(); recalculate(); }
		}

		public Bounds bounds
		{
			get { return meshBounds; }
			set { meshBounds = value; }
		}

		public void Clear()
		{
			meshVertices = new Vector3[0];
			meshTriangles = new int[0];
			uv = new Vector2[0];
			meshBounds = new Bounds();
		}

		void recalculate()
		{
			if (meshVertices.Length == 0) { meshBounds = new Bounds(); return; }
			Vector3 lo = meshVertices[0], hi = meshVertices[0];
			foreach (var v in meshVertices)
			{
				lo.Set(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
				hi.Set(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
			}
			meshBounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material ownMaterial;

		/// <summary>
		/// The renderer's own material, made from the shared one when first asked for.
		/// </summary>
		public Material material
		{
			get
			{
				if (ownMaterial == null) ownMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
				return ownMaterial;
			}
			set { ownMaterial = value; }
		}

		/// <summary>
		/// The box round what is drawn, in the world: the mesh of the MeshFilter beside it, or the
		/// text of the TextMesh beside it.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = new Bounds();
				var filter = gameObject.GetComponent<MeshFilter>();
				var textMesh = gameObject.GetComponent<TextMesh>();
				if (filter != null && filter.sharedMesh != null) local = filter.sharedMesh.bounds;
				else if (textMesh != null) local = textMesh.localBounds();
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(s, local.center), Vector3.Scale(s, local.size));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public bool autodestruct;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public int fontSize = 16;
		public float characterSize = 1f;
		public Color color = Color.white;
		public FontStyle fontStyle;

		// a line of characters half as wide as they are high, a tenth of a unit high at size 1
		internal Bounds localBounds()
		{
			float height = characterSize * fontSize * 0.1f;
			float width = (text ?? string.Empty).Length * height * 0.5f;
			return new Bounds(new Vector3(width * 0.5f, -height * 0.5f, 0f), new Vector3(width, height, 0f));
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		// there is no sound to hear
		public void Play()
		{
		}
	}
}
