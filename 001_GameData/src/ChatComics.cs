/*
 * Runs a portrait-less variant of the dialogue box. Every Speak call ignores its icon and side,
 * and shows text in a ChatMessageEmpty. SpeakAndWait reuses or replaces _currentMessage and then
 * starts WaitCoroutine. The first WaitCoroutine fades the box in, and every call cross-fades
 * messages, types the text, and waits for a touch or a timeout. Opening and closing change opacity
 * only, with no scaling or rolls.
 */
using System.Collections;
using UnityEngine;

public class ChatComics : ChatBase
{
	public ChatMessageEmpty chatMessagePrototype;
	public PPOpacityController opacityController;
	public float typeSpeed = 5f;
	public float startOffset;
	public PPSprite background;
	
	private PPTouchLayer _layer;
	private float _shiftY;
	private bool _isOpened;
	private ChatMessageBase _currentMessage;
	
	private void Awake()
	{
		_layer = GetComponent<TouchLayerArea>().Layer;
		_shiftY = startOffset;
		
		Camera refCamera = null;
		foreach (var cameraEntry in Camera.allCameras)
		{
			if ((cameraEntry.cullingMask & (1 << gameObject.layer)) != 0)
			{
				refCamera = cameraEntry;
				break;
			}
		}

		if (refCamera != null)
		{
			// The vertical shift matches Chat: startOffset minus how far the camera's orthographic
			// size exceeds the original size.
			_shiftY -= refCamera.orthographicSize - AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
		}

		transform.Translate(0, _shiftY, 0);
		opacityController.opacity = 0f;
	}
	
	/// <summary>
	/// Builds the single message type one unit nearer in z, chaining its opacity to the box.
	/// </summary>
	private ChatMessageBase BuildMessage(string message)
	{
		Vector3 position = transform.position;
		position.z -= 1f;
		
		var messageObject = (ChatMessageEmpty)Instantiate(chatMessagePrototype, position, Quaternion.identity);
		messageObject.transform.parent = transform;
		messageObject.opacityController.opacityController = opacityController;
		messageObject.Configure(message);
		return messageObject;
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakLeft(string icon, string text, float wait = 0f)
	{
		// The icon and side are dropped, so both speakers look the same.
		return SpeakEmpty(text, wait);
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakRight(string icon, string text, float wait = 0f)
	{
		return SpeakEmpty(text, wait);
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakEmpty(string text, float wait = 0f)
	{
		return SpeakAndWait(text, wait);
	}
	
	/// <summary>
	/// Closes the chat element with an animation.
	/// </summary>
	public override YieldInstruction Close()
	{
		if (!_isOpened)
		{
			Destroy(gameObject);
			return null;
		}
		else
		{
			return StartCoroutine(CloseCoroutine());
		}
	}
	
	private YieldInstruction SpeakAndWait(string message, float wait)
	{
		ChatMessageBase msg = null;

		if (_currentMessage != null)
		{
			// Reuse is always asked for as an empty-portrait, right-side message.
			if (_currentMessage.CanReuse(string.Empty, false))
			{
				msg = _currentMessage;
				msg.Reuse(message);
			}
			else
			{
				_currentMessage.transform.Translate(0f, 0f, 1f);
			}
		}

		if (msg == null)
		{
			msg = BuildMessage(message);
		}

		return StartCoroutine(WaitCoroutine(msg, wait));
	}
	
	private IEnumerator CloseCoroutine()
	{
		var time = 0f;
		while (time < 0.22f)
		{
			var t = time / 0.22f;
			opacityController.opacity = Mathf.Lerp(1f, 0f, t);
			yield return null;
			time += Time.deltaTime;
		}
		opacityController.opacity = 0f;

		Destroy(gameObject);
	}
	
	private IEnumerator WaitCoroutine(ChatMessageBase msg, float seconds)
	{
		// Waits one frame before checking the loaders, unlike Chat.
		yield return null;

		while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading || GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}

		if (!_isOpened)
		{
			_isOpened = true;

			var time = 0f;
			// The first open is a 0.25 s fade-in with no scale change.
			while (time < 0.25f)
			{
				var t = time / 0.25f;
				opacityController.opacity = Mathf.Lerp(0f, 1f, t);
				yield return null;
				time += Time.deltaTime;
			}

			opacityController.opacity = 1f;
		}
		
		// Cross-fades a newly built message over 0.2 s and destroys the old one. A reused message
		// skips this.
		if (msg != _currentMessage)
		{
			var hideOld = _currentMessage != null;
			var time = 0f;
			
			while (time < 0.2f)
			{
				var t = time / 0.2f;
				msg.opacityController.opacity = Mathf.Lerp(0f, 1f, t);
				if (hideOld)
				{
					_currentMessage.opacityController.opacity = Mathf.Lerp(1f, 0f, t);
				}

				yield return null;
				time += Time.deltaTime;
			}

			msg.opacityController.opacity = 1f;
			if (_currentMessage != null)
			{
				_currentMessage.opacityController.opacity = 0f;
				Destroy(_currentMessage.gameObject);
			}
		}
		
		_currentMessage = msg;
		
		yield return StartCoroutine(msg.TypeText(_layer, typeSpeed));
		
		msg.ShowFastForward();
		
		// Finishes one frame after a touch begins, or after the positive timeout runs out. A wait
		// of 0 waits for a touch only.
		while (true)
		{
			foreach (var touch in _layer.Touches)
			{
				if (touch.State == PPTouchState.Began)
				{
					yield return null;
					yield break;
				}
			}
			
			yield return null;
			
			if (seconds > 0f)
			{
				seconds -= Time.deltaTime;
				if (seconds <= 0f)
				{
					break;
				}
			}
		}
	}
}
