/*
 * The loading cover. LoadLevel puts it up (kept across the scene change) and loads the scene; the
 * new scene takes it with FinishLoading (a new cover when there is none, e.g. the first scene) and,
 * once its own loading is done, yields Hide(), which fades the cover out and destroys it.
 */
using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour
{
	private const float FadeTime = 0.3f;

	private static Loader current;

	public float opacity = 1f;

	public static void LoadLevel(string levelName)
	{
		Show();
		Application.LoadLevel(levelName);
	}

	public static Loader FinishLoading()
	{
		return Show();
	}

	public Coroutine Hide()
	{
		if (current == this)
			current = null;
		return StartCoroutine(FadeOut());
	}

	private static Loader Show()
	{
		if (current == null)
		{
			var obj = new GameObject("Loader");
			DontDestroyOnLoad(obj);
			current = obj.AddComponent<Loader>();
		}
		current.opacity = 1f;
		return current;
	}

	private IEnumerator FadeOut()
	{
		while (opacity > 0f)
		{
			yield return null;
			opacity = Mathf.Max(0f, opacity - Time.deltaTime / FadeTime);
		}
		Destroy(gameObject);
	}
}
