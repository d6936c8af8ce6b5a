/*
 * Flies a projectile along a quadratic Bézier curve from the owner, offset by a vector mirrored to
 * the owner's facing, to the target. The curve's control point sits above the midpoint by an arc
 * height, which lengthForHeight can scale by distance. The flight takes the straight distance
 * divided by projectileSpeed. Each frame sets position, and optionally rotation, from the curve
 * and its derivative. Cloning, the one-frame finishEvent, the hide wait and restoring the shared
 * projectile follow the straight-line projectile.
 */
using UnityEngine;
using System.Collections;

public class ProjectileParabolaAnimation : AnimationBase
{
	public float height;
	public float lengthForHeight;
	public string finishEvent = "apply";
	
	public ProjectileBase projectile;
	public bool cloneProjectile;
	public float projectileSpeed;
	public float projectileRotation;
	public bool alignRotationWithDirection = true;
	public Vector2 projectileOffset;
	public Vector2 projectileTargetOffset;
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
		float rotation = owner.creature.isLookingLeft ? - projectileRotation : projectileRotation;
		Vector2 origin = owner.transform.position;
		
		origin.y += projectileOffset.y;
		if (!owner.creature.isLookingLeft)
			origin.x += projectileOffset.x;
		else
			origin.x -= projectileOffset.x;
		
		Vector2 destination = target.transform.position;
		if (target.creature != null && !target.creature.isDead)
		{
			destination.y += projectileTargetOffset.y;
			if (!target.creature.creature.isLookingLeft)
				destination.x += projectileTargetOffset.x;
			else
				destination.x -= projectileTargetOffset.x;
		}
		
		// This straight 2D distance drives both the height scaling and the flight duration.
		float length = (destination - origin).magnitude;
		
		float h = height;
		
		// Longer shots get flatter arcs. Height 2 with lengthForHeight 4 over length 8 gives h =
		// 1. A zero length skips the scaling and so avoids a division by zero.
		if (lengthForHeight > 0 && length > 0)
			h *= lengthForHeight / length;
		
		Vector2 mid = 0.5f * (origin + destination) + new Vector2(0, h);
		
		// The duration depends only on the straight distance, so a higher arc does not lengthen
		// the flight.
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
			projectileTransform.rotation = (mid - origin).RotationRight();
		
		var pos = (Vector3) origin;
		pos.z = owner.tile.field.GetZForY(pos.y) - 10;
		projectileTransform.position = pos;
		
		proj.Show();

		float t = 0;

		while (t < time)
		{
			// Yields before the first step, so the start position is shown for one frame.
			yield return null;
			
			t += Time.deltaTime;
			
			// The curve parameter is clamped to 1, so the final frame lands exactly on the
			// destination.
			float tt = Mathf.Min(t / time, 1f);
			
			pos = (Vector3) Utilities.Bezier(tt, origin, mid, destination);
			pos.z = owner.tile.field.GetZForY(pos.y) - 10;
			projectileTransform.position = pos;
			
			if (alignRotationWithDirection)
				projectileTransform.rotation = (Utilities.BezierDerivative(tt, origin, mid, destination)).RotationRight();
			
			if (rotation != 0)
				projectileTransform.rotation *= Quaternion.AngleAxis(rotation * Time.deltaTime, Vector3.forward);
		}
		
		proj.Hide();
		
		// finishEvent is visible for one yielded frame, then cleared.
		_currentEvent = finishEvent;
		yield return null;
		_currentEvent = null;

		while (waitForProjectileToHide && proj.isHiding)
			yield return null;
		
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
