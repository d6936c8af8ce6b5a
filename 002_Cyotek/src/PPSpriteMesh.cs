using UnityEngine;

/// <summary>
/// Factory class for making sprite meshes. Mostly just a way to track how many meshes are in
/// existence.
/// </summary>
public static class PPSpriteMeshFactory
{
	/// <summary>
	/// Gets the number of meshes allocated.
	/// </summary>
	/// <value>The number of loaded meshes.</value>
	public static int loadedMeshes { get; private set; }
	
	/// <summary>
	/// Debug hook for mesh allocations. Only compiled in when the DEBUG_MESH_ALLOCATIONS define
	/// is specified.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_MESH_ALLOCATIONS")]
	public static void DumpMeshes()
	{
	}
	
	/// <summary>
	/// Creates a mesh to display a sprite using the given area, scale, shift and UV coordinates.
	/// </summary>
	public static PPSpriteMesh Acquire(Rect spriteArea, Vector2 scale, Vector2 offset, Rect uvArea, Component owner)
	{
		loadedMeshes++;
		return new PPSpriteMesh(spriteArea, scale, offset, uvArea, new Color32(255, 255, 255, 255));
	}
	
	/// <summary>
	/// Releases a sprite mesh. The sprite mesh must not be used after it is released.
	/// </summary>
	public static void Release(PPSpriteMesh mesh)
	{
		if (mesh == null)
		{
			return;
		}
		
		loadedMeshes--;
		mesh.Dispose();
	}
}

/// <summary>
/// Class describing a sprite mesh. Holds a mesh with appropriate UVs, vertices and colors to
/// display a sprite.
/// </summary>
public class PPSpriteMesh : System.IDisposable
{
	/// <summary>
	/// Constructor. Initializes the sprite mesh to display a sprite using the given area, scale
	/// shift and UV coordinates, in the specified color.
	/// </summary>
	public PPSpriteMesh(Rect spriteArea, Vector2 scale, Vector2 shift, Rect uvArea, Color32 color)
	{
		Mesh = new Mesh();
		Mesh.vertices = Vertices = new Vector3[4]
		{
			new Vector3(scale.x * spriteArea.xMin + shift.x, scale.y * spriteArea.yMax + shift.y, 0f),
			new Vector3(scale.x * spriteArea.xMin + shift.x, scale.y * spriteArea.yMin + shift.y, 0f),
			new Vector3(scale.x * spriteArea.xMax + shift.x, scale.y * spriteArea.yMin + shift.y, 0f),
			new Vector3(scale.x * spriteArea.xMax + shift.x, scale.y * spriteArea.yMax + shift.y, 0f)
		};
		Mesh.uv = UVs = new Vector2[4]
		{
			new Vector2(uvArea.xMin, uvArea.yMax),
			new Vector2(uvArea.xMin, uvArea.yMin),
			new Vector2(uvArea.xMax, uvArea.yMin),
			new Vector2(uvArea.xMax, uvArea.yMax)
		};
		Mesh.triangles = new int[6]{0, 2, 1, 0, 3, 2};
		Mesh.normals = new Vector3[4]
		{
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 0f, 1f)
		};
		Mesh.colors32 = Colors = new Color32[4]{ color, color, color, color };
		Mesh.hideFlags = HideFlags.HideAndDontSave;
		Mesh.MarkDynamic();
		Mesh.Optimize();
	}
	
	/// <summary>
	/// Gets an array of mesh vertices.
	/// </summary>
	/// <value>Array of vertices.</value>
	public Vector3[] Vertices { get; private set; }
	
	/// <summary>
	/// Gets an array of mesh colors.
	/// </summary>
	/// <value>Array of colors.</value>
	public Color32[] Colors { get; private set; }
	
	/// <summary>
	/// Gets an array of mesh UV coordinates.
	/// </summary>
	/// <value>Array of UVs.</value>
	public Vector2[] UVs { get; private set; }
	
	/// <summary>
	/// Gets the sprite mesh.
	/// </summary>
	/// <value>The mesh itself as a Mesh.</value>
	public Mesh Mesh { get; private set; }
	
	/// <summary>
	/// Adjusts the sprite mesh to display a sprite using the specified area, scale, shift and
	/// UV coordinates.
	/// </summary>
	public void Adjust(Rect spriteArea, Vector2 scale, Vector2 shift, Rect uvArea)
	{
		Vertices[0].Set(scale.x * spriteArea.xMin + shift.x, scale.y * spriteArea.yMax + shift.y, 0f);
		Vertices[1].Set(scale.x * spriteArea.xMin + shift.x, scale.y * spriteArea.yMin + shift.y, 0f);
		Vertices[2].Set(scale.x * spriteArea.xMax + shift.x, scale.y * spriteArea.yMin + shift.y, 0f);
		Vertices[3].Set(scale.x * spriteArea.xMax + shift.x, scale.y * spriteArea.yMax + shift.y, 0f);
		UVs[0].Set(uvArea.xMin, uvArea.yMax);
		UVs[1].Set(uvArea.xMin, uvArea.yMin);
		UVs[2].Set(uvArea.xMax, uvArea.yMin);
		UVs[3].Set(uvArea.xMax, uvArea.yMax);
		Mesh.vertices = Vertices;
		Mesh.uv = UVs;
		Mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Releases the resources allocated to this sprite mesh. Call this function after you're
	/// finished with the mesh to ensure its resources are released.
	/// </summary>
	public void Dispose()
	{
		Vertices = null;
		Colors = null;
		UVs = null;

		if (Mesh != null)
		{
			Object.DestroyImmediate(Mesh);
			Mesh = null;
		}
	}
}

/// <summary>
/// Attribute class for a sprite property. This is mostly used to provide an in-editor sprite
/// picker.
/// </summary>
public class PPSpritePropertyAttribute : PropertyAttribute
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public PPSpritePropertyAttribute()
		: base()
	{
	}

	/// <summary>
	/// Constructor. Sets the source field for the sprite picker to the given value.
	/// </summary>
	public PPSpritePropertyAttribute(string source)
		: this()
	{
		this.source = source;
	}

	/// <summary>
	/// Gets or sets the source.
	/// </summary>
	/// <remarks>
	/// The source for a sprite picker can be the name of an atlas field, an enumerated range field
	/// (descended from PPEnumeratedRange) or a direct string reference to a specific atlas. Once the
	/// atlas is identified, the in-editor picker presents a list of atlas sprites.
	/// </remarks>
	public string source { get; set; }
}
