/*
 * Saves the game to the first "Save" slot, then shows a localized full-screen image scaled to the
 * orthographic camera. Once textures finish loading and the loader is hidden, it polls
 * ground-layer touches every frame; the first touch-down opens a web page and then loads the main
 * menu. The texture handle obtained in Start is released in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class DemoEndScreen : MonoBehaviour
{
	public PPBackgroundArea background;
	public Camera camera;

	/// <summary>
	/// Set by RequestTexture in Start and released in OnDestroy, so it stays null if the object is
	/// destroyed before the request runs.
	/// </summary>
	private object textureHandle;
	
	private IEnumerator Start ()
	{
		GlobalSingletonBehaviour<GameData.SaveManager>.current.Save( GameData.SaveManager.MakeSlotName( "Save", 0 ), null );
		GlobalSingletonBehaviour<GameData.SaveManager>.current.ReloadSlotData();
		
		string path = "DemoData/";
		string suffix = string.Empty;
		var ts = PPTextureStorage.AppImages;
		
		var loader = Loader.FinishLoading();
		
		GlobalSingletonBehaviour<PPSoundManager>.current.PlayMusic( "Music/Theme", true );
		
		var tex = GlobalSingletonBehaviour<PPTextureManager>.current.RequestTexture
		  ( path + "full_" + RalteNex.Localization.GetLocaleCode( RalteNex.Localization.currentLocale ) + suffix, ts, null, out textureHandle );

		tex.wrapMode = TextureWrapMode.Clamp;
		background.texture = tex;
		
		float ref_height = 1f;
		// The texture is cropped to the camera's aspect relative to a fixed reference aspect,
		// keeping the full height and centring horizontally: if ref_aspect is 0.5, the UV rect is
		// x 0.25, width 0.5.
		float ref_aspect = camera.aspect / 1.7760416f;
		background.uvArea = new Rect( 0.5f * ( 1f - ref_aspect ), 0.5f * ( 1f - ref_height ), ref_aspect, ref_height );
		// World size matches the camera's visible area: height 2 × orthographicSize, width that
		// times aspect.
		background.size = new Vector2( 2f * camera.orthographicSize * camera.aspect, 2f * camera.orthographicSize );
		// ddx is UV width per world unit, so growing size by one unit on each side and UV by ddx
		// on each side keeps the texel scale. For example, UV width 1 and size.x 10 give ddx 0.1,
		// UV x −0.1 with width 1.2, and size.x 12.
		float ddx = background.uvArea.width / background.size.x;
		background.uvArea.x -= ddx; background.uvArea.width += ddx * 2f; background.size.x += 2f;
		float ddy = background.uvArea.height / background.size.y;
		background.uvArea.y -= ddy; background.uvArea.height += ddy * 2f; background.size.y += 2f;
		background.enabled = true;
		
		// The loader is hidden only after the texture manager reports no pending loads.
		while ( GlobalSingletonBehaviour<PPTextureManager>.current.isLoading )
		{
			yield return null;
		}

		yield return loader.Hide();
		yield return null;

		while ( true )
		{
			PPTouchLayer.TouchesCollection layerTouches =
				AutoSingletonBehaviour<PPTouchManager>.current.groundLayer.Touches;
			int idx;
			
			// The first Down touch found in any frame ends the coroutine; other states are
			// ignored.
			for( idx = 0; idx < layerTouches.Count; ++idx )
			{
				if( layerTouches[idx].State == PPTouchState.Down )
				{
					RalteNex.PlatformUtilities.OpenUrl("http://www.studio.example/");
					
					// One frame passes between opening the page and starting the level load.
					yield return null;
					Loader.LoadLevel( "mainmenu" );
					yield break;
				}
			}
			
			yield return null;
		}
	}
	
	void OnDestroy()
	{
		if( textureHandle != null )
		{
			GlobalSingletonBehaviour<PPTextureManager>.current.ReleaseTexture(textureHandle,true,null);
		}
	}
}
