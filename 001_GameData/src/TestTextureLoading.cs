/*
 * Shows a green 1 by 1 texture on the background from Awake; Start then loads texture.png from
 * StreamingAssets through WWW into that same texture, logging managed memory before and after.
 */
using UnityEngine;
using System.Collections;

public class TestTextureLoading : MonoBehaviour
{
	public PPBackground bg;
	
	Texture2D tex;
	
	void Awake()
	{
		tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		tex.SetPixel(0, 0, Color.green);
		tex.Apply();
		
		bg.texture = tex;
	}
	
	// Use this for initialization
	IEnumerator Start()
	{
		Debug.Log(System.GC.GetTotalMemory(false));
		
		string path = Application.streamingAssetsPath + "/texture.png";
		if(path.StartsWith("/"))
		{
			path = "file://" + path;
		}
		
		Debug.Log(path);
		
		WWW www = new WWW(path);
		yield return www;
		
		Debug.Log(www.size);
		
		www.LoadImageIntoTexture(tex);
		
		Debug.Log(System.GC.GetTotalMemory(false));
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
