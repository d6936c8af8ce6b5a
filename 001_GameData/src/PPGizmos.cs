/*
 * Gizmo drawing helpers.
 */
using UnityEngine;

public static class PPGizmos
{
	/// <summary>
	/// Outlines rect scaled by scale around position, as the buttons outline their TouchArea.
	/// </summary>
	public static void DrawRect(Rect rect, Vector3 position, Vector2 scale)
	{
		var a = new Vector3(position.x + rect.xMin * scale.x, position.y + rect.yMin * scale.y, position.z);
		var b = new Vector3(position.x + rect.xMax * scale.x, a.y, position.z);
		var c = new Vector3(b.x, position.y + rect.yMax * scale.y, position.z);
		var d = new Vector3(a.x, c.y, position.z);
		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);
	}
}
