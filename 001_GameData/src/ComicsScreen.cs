/*
 * Base for comic cutscenes. Subclasses build full-screen frames from texture bundles, crossfade
 * between them with SwitchFrame and show text through chat objects instantiated from prototypes.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public abstract class ComicsScreen : MonoBehaviour {
	
	public ChatBase chatPrototype;
	
	PPBackgroundArea _currentFrame;
	
	protected PPBackgroundArea CreateFrame(PPTextureBundle tex, float z) {
		var obj = new GameObject("Image");
		obj.transform.position = new Vector3(0, 0, z);
		obj.transform.parent = transform;
		
		var cam = AutoSingletonBehaviour<PPGraphicsCore>.current.camera;
		var scale = 1f;
		// Fraction of the texture width shown. Above 1 it is capped and the height is cropped
		// instead: aspect 2 gives about 1.126, so scale becomes about 0.888 and the vertical UV
		// offset about 0.056.
		var uvWidth = cam.aspect * 768 / 1364;
		if (uvWidth > 1f) {
			scale /= uvWidth;
			uvWidth = 1f;
		}
		
		var bg = obj.AddComponent<PPBackgroundArea>();
		bg.textureBundle = tex;
		bg.uvArea = new Rect(0.5f * (1f - uvWidth), 0.5f * (1f - scale), uvWidth, scale);
		bg.size = new Vector2(2 * cam.orthographicSize * cam.aspect, 2 * cam.orthographicSize);
		bg.RequireUnload();
		return bg;
	}
	
	protected ChatBase OpenChat() {
		return OpenChat(chatPrototype);
	}
	protected ChatBase OpenChat(ChatBase prototype) {
		return (ChatBase)Instantiate(prototype, new Vector3(0, 0, 50), Quaternion.identity);
	}
	
	protected YieldInstruction SwitchFrame(PPTextureBundle newFrameTex) {
		return StartCoroutine(SwitchFrameCoroutine(newFrameTex));
	}
	
	IEnumerator SwitchFrameCoroutine(PPTextureBundle newFrameTex) {
		var newFrame = CreateFrame(newFrameTex, 100);
		newFrame.opacity = 0f;
		
		// The new frame stays transparent for at least one frame and until texture loading ends;
		// the first frame ever shown appears at once.
		yield return null;
		while (PPTextureManager.current.isLoading) {
			yield return null;
		}
		
		if (_currentFrame == null) {
			newFrame.opacity = 1f;
			_currentFrame = newFrame;
			yield break;
		}
		
		// The old frame moves 10 further along z while the new one fades in over one second; the
		// old frame is then destroyed.
		_currentFrame.transform.Translate(0, 0, 10);
		
		const float duration = 1f;
		while (newFrame.opacity != 1f) {
			yield return null;
			newFrame.opacity += Time.deltaTime / duration;
		}
		
		Destroy(_currentFrame.gameObject);
		_currentFrame = newFrame;
	}
	
	protected virtual void OnDestroy() {
		PPTextureManager.current.IncrementBatch();
	}
	
}
