using UnityEngine;

/// <summary>
/// Индикатор, который отображается на клетке (обычно во время событий, например атаки).
/// </summary>
public class FieldTileIndicator : MonoBehaviour
{
	public bool isReleased { get; private set; }

	public void ReleaseAnimation()
	{
		isReleased = true;
	}

	public void Finish()
	{
		Destroy(gameObject);
	}
}
