/*
 * Flies a projectile along a quadratic Bézier arc between the fixed 3D points startPosition and
 * endPosition, instead of owner and target tiles. Depth comes from the curve through the
 * configured points rather than from the field. The height scaling, flight time from straight
 * distance over speed, optional tangent alignment and spin, one-frame finishEvent, hide wait, and
 * clone destruction or restoration of the shared projectile match the owner-to-target arc.
 */
using UnityEngine;
using System.Collections;

public class ProjectileParabolaAnimation2 : AnimationBase
{
	public float height;
	public float lengthForHeight;
	public string finishEvent = "apply";
	
	public ProjectileBase projectile;
	public bool cloneProjectile;
	public float projectileSpeed;
	public float projectileRotation;
	public bool alignRotationWithDirection = true;
	public Vector3 startPosition;
	public Vector3 endPosition;
	public bool waitForProjectileToHide;
 
	private bool _isFinished;
	private string _currentEvent;
	
	public override string currentEvent { get { return _currentEvent; } }
	public override bool isFinished { get { return _isFinished; } }
	
	public override void Play()
	{
		_isFinished = false;
		_currentEvent = null;
		
		StartCoroutine("Animate");
	}

 	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
 	{
 		StopCoroutine("Animate");
 	}
 	
	IEnumerator Animate ()
	{
		// The spin sign follows the horizontal travel direction, so leftward shots spin the other
		// way.
		float rotation = endPosition.x - startPosition.x < 0 ? - projectileRotation : projectileRotation;
		
		// This length drives both the arc-height scaling and the flight time.
		float length = (endPosition - startPosition).LengthV2();
		float h = height;
		
		// Height 3 with lengthForHeight 5 over length 10 gives h = 1.5. A zero length skips the
		// scaling.
		if (lengthForHeight > 0 && length > 0)
			h *= lengthForHeight / length;
		
		// The control point keeps the midpoint's z and is raised only in y.
		var mid = 0.5f * (startPosition + endPosition) + new Vector3(0, h, 0);
		
		float time = length / projectileSpeed;
		
		ProjectileBase proj;
		
		if (cloneProjectile)
		{
			proj = (ProjectileBase) Instantiate(projectile);
			proj.gameObject.SetActive(true);
		}
		else
			proj = projectile;
		
		var projectileTransform = proj.transform;
		
		var originPosition = projectileTransform.position;
		var originRotation = projectileTransform.rotation;
		
		if (alignRotationWithDirection)
			projectileTransform.rotation = (mid - startPosition).RotationRightV2();
		
		projectileTransform.position = startPosition;
		
		proj.Show();

		float t = 0;

		while (t < time)
		{
			yield return null;
			
			t += Time.deltaTime;
			
			float tt = Mathf.Min(t / time, 1f);
			
			// Sets the full 3D position from the curve, including z.
			projectileTransform.position = Utilities.Bezier(tt, startPosition, mid, endPosition);
			
			if (alignRotationWithDirection)
				projectileTransform.rotation = (Utilities.BezierDerivative(tt, startPosition, mid, endPosition)).RotationRightV2();
			
			if (rotation != 0)
				projectileTransform.rotation *= Quaternion.AngleAxis(rotation * Time.deltaTime, Vector3.forward);
		}
		
		proj.Hide();
		
		_currentEvent = finishEvent;
		yield return null;
		_currentEvent = null;

		while (waitForProjectileToHide && proj.isHiding)
			yield return null;
		
		// A clone is destroyed. The shared projectile gets its saved position and rotation back.
		if (cloneProjectile)
		{
			Destroy(proj.gameObject);
		}
		else
		{
			projectileTransform.position = originPosition;
			projectileTransform.rotation = originRotation;
		}
		
		_isFinished = true;
	}
}
