/*
 * Runs a two-sided dialogue box with portraits. Awake shifts the box for the camera's size, hides
 * it, and pre-crops the background so the two rolls sit near the centre. Each Speak call goes
 * through SpeakAndWait, which reuses the current message object when it can or builds a new one,
 * then starts WaitCoroutine. On the first call, WaitCoroutine fades the box in and unrolls the
 * background. On every call it cross-fades to the new message, types the text, and waits for a
 * touch or a timeout. _isOpened and _currentMessage carry state between calls, and Close fades the
 * box out and destroys it.
 */
using System.Collections;
using UnityEngine;

public class Chat : ChatBase
{
	public ChatMessage chatMessagePrototype;
	public ChatMessageEmpty chatMessageEmptyPrototype;
	public PPOpacityController opacityController;
	public float typeSpeed = 5f;
	public float startOffset;
	public float rollStartOffset;
	public int extraCrop;
	public PPCroppedSprite background;
	public Transform leftRoll;
	public Transform rightRoll;
	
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
			// Picks the first camera whose culling mask includes this object's layer; for example,
			// layer 5 needs bit 32 set.
			if ((cameraEntry.cullingMask & (1 << gameObject.layer)) != 0)
			{
				refCamera = cameraEntry;
				break;
			}
		}

		if (refCamera != null)
		{
			// The box moves by startOffset minus how far the camera's orthographic size exceeds
			// the original size. For example, startOffset 2, size 6 and original 5 give a shift of
			// 1.
			_shiftY -= refCamera.orthographicSize - AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
		}

		transform.Translate(0, _shiftY, 0);
		opacityController.opacity = 0f;

		var deltaLeft = leftRoll.localPosition;
		var deltaRight = rightRoll.localPosition;
		// Crops each side so only the span between the parked rolls shows. For example, leftRoll x
		// -100, rollStartOffset 10 and extraCrop 2 give a left crop of floor(100 - 10) + 2 = 92.
		background.crop.left = Mathf.FloorToInt(-deltaLeft.x - rollStartOffset) + extraCrop;
		background.crop.right = Mathf.FloorToInt(deltaRight.x - rollStartOffset) + extraCrop;
		background.Preload();
		
		// Parks both rolls at ±rollStartOffset. WaitCoroutine later moves them out by crop minus
		// extraCrop: -10 - (92 - 2) = -100, which is back where they were authored.
		deltaLeft.x = -rollStartOffset;
		deltaRight.x = rollStartOffset;
		leftRoll.localPosition = deltaLeft;
		rightRoll.localPosition = deltaRight;
	}
	
	/// <summary>
	/// Returns a ChatMessageEmpty when there is no portrait, otherwise a ChatMessage. Both are
	/// placed one unit nearer in z and parented here, and their opacity is chained to this box's
	/// controller so the box fade also covers them.
	/// </summary>
	private ChatMessageBase BuildMessage(string portrait, string message, bool left)
	{
		Vector3 position = transform.position;
		position.z -= 1f;
		
		if (string.IsNullOrEmpty(portrait))
		{
			var messageObject = (ChatMessageEmpty)Instantiate(chatMessageEmptyPrototype, position, Quaternion.identity);
			messageObject.transform.parent = transform;
			messageObject.opacityController.opacityController = opacityController;
			messageObject.Configure(message);
			return messageObject;
		}
		else
		{
			var messageObject = (ChatMessage)Instantiate(chatMessagePrototype, position, Quaternion.identity);
			messageObject.transform.parent = transform;
			messageObject.opacityController.opacityController = opacityController;
			messageObject.Configure(message, portrait, left);
			return messageObject;
		}
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakLeft(string icon, string text, float wait = 0f)
	{
		return SpeakAndWait(icon, text, true, wait);
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakRight(string icon, string text, float wait = 0f)
	{
		return SpeakAndWait(icon, text, false, wait);
	}
	
	/// <summary>
	/// Configures the chat message and plays it.
	/// </summary>
	public override YieldInstruction SpeakEmpty(string text, float wait = 0f)
	{
		// The empty portrait steers BuildMessage to the portrait-less message type.
		return SpeakAndWait(string.Empty, text, false, wait);
	}

	
	/// <summary>
	/// Closes the chat element with an animation.
	/// </summary>
	public override YieldInstruction Close()
	{
		// If the box never finished opening, it is destroyed at once. The null return makes a
		// caller's yield wait only one frame.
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
	
	private YieldInstruction SpeakAndWait(string portrait, string message, bool left, float wait)
	{
		ChatMessageBase msg = null;

		// A message that cannot be reused is pushed one unit back in z, so the new message draws
		// in front of it during the cross-fade.
		if (_currentMessage != null)
		{
			if (_currentMessage.CanReuse(portrait, left))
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
			msg = BuildMessage(portrait, message, left);
		}

		// Callers can yield this to wait until the message is dismissed.
		return StartCoroutine(WaitCoroutine(msg, wait));
	}
	
	private IEnumerator CloseCoroutine()
	{
		var tr = transform;
		
		var time = 0f;
		while (time < 0.22f)
		{
			var t = time / 0.22f;
			opacityController.opacity = Mathf.Lerp(1f, 0f, t);
			var scale = Easings.easeInOutQuad(1f, 0.88f, t);
			tr.localScale = new Vector3(scale, scale, 1f);

			yield return null;
			time += Time.deltaTime;
		}
		opacityController.opacity = 0f;

		Destroy(gameObject);
	}
	
	private IEnumerator WaitCoroutine(ChatMessageBase msg, float seconds)
	{
		// Nothing animates until texture and sound loading has finished.
		while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading || GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}

		// The open animation runs only once per box: a 0.35 s fade-in with a scale from 0.9 to 1,
		// then the unroll.
		if (!_isOpened)
		{
			_isOpened = true;
			
			var tr = transform;

			var time = 0f;
			while (time < 0.35f)
			{
				var t = time / 0.35f;
				opacityController.opacity = Mathf.Lerp(0f, 1f, t);
				var scale = Easings.easeInOutQuad(0.9f, 1f, t);
				tr.localScale = new Vector3(scale, scale, 1f);
				yield return null;
				time += Time.deltaTime;
			}

			tr.localScale = Vector3.one;
			opacityController.opacity = 1f;

			var startLeftCrop = background.crop.left;
			var startRightCrop = background.crop.right;
			var startLeftPos = leftRoll.localPosition;
			var startRightPos = rightRoll.localPosition;
			
			var endLeftPos = startLeftPos;
			endLeftPos.x -= startLeftCrop - extraCrop;
			var endRightPos = startRightPos;
			endRightPos.x += startRightCrop - extraCrop;

			time = 0f;
			while (time < 0.6f)
			{
				// Over 0.6 s with eased t, the crop shrinks toward extraCrop while each roll moves
				// outward by the same amount. The visible edge therefore follows the rolls.
				var t = Easings.easeInOutQuad(0f, 1f, time / 0.6f);
				background.crop.left = PPUtilities.LerpInt(startLeftCrop, extraCrop, t);
				background.crop.right = PPUtilities.LerpInt(startRightCrop, extraCrop, t);
				background.UpdateCrop();
				leftRoll.localPosition = Vector3.Lerp(startLeftPos, endLeftPos, t);
				rightRoll.localPosition = Vector3.Lerp(startRightPos, endRightPos, t);

				yield return null;
				time += Time.deltaTime;
			}

			// Afterwards the crop is cleared completely, not left at extraCrop.
			background.crop.left = 0;
			background.crop.right = 0;
			background.UpdateCrop();
			leftRoll.localPosition = endLeftPos;
			rightRoll.localPosition = endRightPos;
		}
		
		// A reused message equals _currentMessage, so it skips the 0.2 s cross-fade and the old
		// message is not destroyed.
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
		
		// The loop ends one frame after a touch begins. When seconds is positive, it also ends
		// once that many seconds of frames have passed. A wait of 0 waits only for a touch.
		msg.ShowFastForward();
		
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
