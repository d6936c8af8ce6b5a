/*
 * Measures loading a PNG from StreamingAssets into a texture. Start builds a 3 by 3 grid of
 * objects 200 units apart at z 50, and each one reads the file, decodes it, and logs elapsed time
 * and managed memory change. Each object then gets a 200 by 200 sprite mesh from
 * PPSpriteMeshFactory and a new material on the RalteNex/Sprite shader showing that texture, so
 * all nine load the same file separately.
 */
using UnityEngine;
using System.IO;

using RalteNex;

public class PngLoadTest : MonoBehaviour
{
	void Start()
	{
		foreach(float y in new float[] { -200f, 0f, 200f })
			foreach(float x in new float[] { -200f, 0f, 200f })
			{
				CreateGameObject(new Vector3(x, y, 50f));
			}
	}
	
	void CreateGameObject(Vector3 pos)
	{
		Debug.Log("+ object");
		
		GameObject go = new GameObject("Sprite", typeof(MeshRenderer), typeof(MeshFilter));
		go.transform.position = pos;
		
		string path = Path.Combine(Application.streamingAssetsPath, "textures/texture.png");
		
		Texture2D texture;
		
		long startMemory = System.GC.GetTotalMemory(false);
		float startTime = Time.realtimeSinceStartup;
		
		byte[] bytes = File.ReadAllBytes(path);
		
		Debug.Log("time to read: " + (Time.realtimeSinceStartup - startTime));

		// The 1 by 1 size is only a starting size; LoadImage resizes the texture to the PNG's own
		// dimensions.
		texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		texture.LoadImage(bytes);
		// Uploads without mipmaps and marks the texture no longer readable, which releases its
		// CPU-side pixel copy.
		texture.Apply(false, true);

		Debug.Log("time to load: " + (Time.realtimeSinceStartup - startTime));
		// Dividing by 1048576 turns bytes into megabytes; GetTotalMemory counts the managed heap
		// only, so the texture's native memory does not appear.
		Debug.Log("memory to process: " + (System.GC.GetTotalMemory(false) - startMemory) / 1048576f);
		// A forced collection before the next log shows how much managed memory was only
		// temporary.
		System.GC.Collect();
		Debug.Log("memory after collect: " + (System.GC.GetTotalMemory(false) - startMemory) / 1048576f);
		Debug.Log("time to process: " + (Time.realtimeSinceStartup - startTime));

		MeshFilter meshFilter = go.GetComponent<MeshFilter>();
		MeshRenderer meshRend = go.GetComponent<MeshRenderer>();
		
		PPSpriteMesh mesh = PPSpriteMeshFactory.Acquire(new Rect(-100f, -100f, 200f, 200f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Rect(0f, 0f, 1f, 1f), this);
		
		meshFilter.sharedMesh = mesh.Mesh;

		Material mat = new Material(Shader.Find("RalteNex/Sprite"));
		mat.mainTexture = texture;
		meshRend.sharedMaterial = mat;

		Debug.Log("time to process: " + (Time.realtimeSinceStartup - startTime));
		Debug.Log("- object");
	}

	static float ByteToFloat(byte b)
	{
		if(b == 0)
			return 0f;
		if(b == 255)
			return 1f;
		return b / 255f;
	}
	
	void Update()
	{
	}
}
