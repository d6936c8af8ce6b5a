/*
 * After the camera renders, draws a 20 by 20 quad in this object's local space with immediate-mode
 * GL, as a triangle strip with one colour per corner.
 */
using UnityEngine;

public class ClearDepth : MonoBehaviour
{
	void OnRenderObject()
	{
			GL.PushMatrix();
			GL.MultMatrix( transform.localToWorldMatrix );
			GL.Begin(GL.TRIANGLE_STRIP);
			GL.Color(Color.red);
			GL.Vertex3(-10.0f, 10.0f, 0);
			GL.Color(Color.green);
			GL.Vertex3(-10.0f, -10.0f, 0);
			GL.Color(Color.yellow);
			GL.Vertex3(10.0f, 10.0f, 0);
			GL.Color(Color.blue);
			GL.Vertex3(10.0f, -10.0f, 0);
			GL.End();
			GL.PopMatrix();
	}
}
