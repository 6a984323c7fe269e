// Stand-in for the engine's rendering types: renderers, materials, textures, meshes, text and GUI.
// They keep their values for the game to read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// A shader is always made here whatever the name, while Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		[NonSerialized] internal byte[] m_vBytes;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> m_vColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_vTextures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_vColors = new Dictionary<string, Color>(source.m_vColors);
			m_vTextures = new Dictionary<string, Texture>(source.m_vTextures);
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color GetColor(string name) { Color c; return m_vColors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetColor(string name, Color c) { m_vColors[name] = c; }
		public Texture GetTexture(string name) { Texture t; return m_vTextures.TryGetValue(name, out t) ? t : null; }
		public void SetTexture(string name, Texture t) { m_vTextures[name] = t; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material m_Instance;

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Diffuse"));
					sharedMaterial = m_Instance;
				}
				return m_Instance;
			}
			set { m_Instance = value; sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public int subMeshCount = 1;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		/// <summary>
		/// The submesh argument is ignored and every call replaces the one triangle list, unlike
		/// Unity, which keeps a list per submesh.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool m_bOwnMesh;

		/// <summary>The filter's own mesh, copied from the shared one on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_bOwnMesh)
				{
					Mesh m = new Mesh();
					if (sharedMesh != null)
					{
						// Normals are not copied to the filter's own mesh here, unlike Unity,
						// which duplicates the whole mesh.
						m.vertices = (Vector3[])sharedMesh.vertices.Clone();
						m.uv = (Vector2[])sharedMesh.uv.Clone();
						m.colors = (Color[])sharedMesh.colors.Clone();
						m.triangles = (int[])sharedMesh.triangles.Clone();
					}
					sharedMesh = m;
					m_bOwnMesh = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; m_bOwnMesh = true; }
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { Engine.GuiLabels.Add(text); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
