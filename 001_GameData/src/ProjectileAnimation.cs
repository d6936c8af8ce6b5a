/*
 * Moves a projectile in a straight line at constant speed from the owner, offset by a vector
 * mirrored to the owner's facing, toward the target tile, optionally spinning it. Play resets the
 * state and starts the Animate coroutine, and the sequence polls currentEvent and isFinished. On
 * arrival the projectile is hidden and finishEvent is exposed for one frame. Animate can then wait
 * for the hide to end, and either destroys a cloned projectile or puts the shared one back where
 * it was. ReleaseAnimationSequence stops the coroutine by name.
 */
using UnityEngine;
using System.Collections;

public class ProjectileAnimation : AnimationBase
{
	public string finishEvent = "apply";
	
	public ProjectileBase projectile;
	public bool cloneProjectile;
	public float projectileSpeed;
	public float projectileRotation;
	public bool alignRotationWithDirection = true;
	public Vector2 projectileOffset;
	public Vector2 projectileTargetOffset;
	public float startPositionOffset;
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
		// The spin sign flips when the owner faces left, so the spin follows the owner's facing.
		float rotation = owner.creature.isLookingLeft ? - projectileRotation : projectileRotation;
		var origin = owner.transform.position;
		
		origin.y += projectileOffset.y;
		if (!owner.creature.isLookingLeft)
			origin.x += projectileOffset.x;
		else
			origin.x -= projectileOffset.x;
		
		var destination = target.transform.position;
		// The target offset applies only when the tile holds a living creature; otherwise the
		// projectile aims at the tile's own position.
		if (target.creature != null && !target.creature.isDead)
		{
			destination.y += projectileTargetOffset.y;
			if (!target.creature.creature.isLookingLeft)
				destination.x += projectileTargetOffset.x;
			else
				destination.x -= projectileTargetOffset.x;
		}
		
		Vector3 direction;
		float totalDistance = (destination - origin).NormalizeV2(out direction);
		
		// Skips the start of the path. With totalDistance 10 and offset 2, flight starts 2 units
		// along and covers 8. An offset of totalDistance or more is ignored.
		if (startPositionOffset > 0 && startPositionOffset < totalDistance)
		{
			totalDistance -= startPositionOffset;
			origin += startPositionOffset * direction;
		}
		
		float distance = 0;
		
		ProjectileBase proj;
		
		if (cloneProjectile)
		{
			proj = (ProjectileBase) Instantiate(projectile);
			proj.gameObject.SetActive(true);
		}
		else
			proj = projectile;
		
		var projectileTransform = proj.transform;
		
		// Kept so a shared, non-cloned projectile can be returned to its resting pose after the
		// flight.
		var originPosition = projectileTransform.position;
		var originRotation = projectileTransform.rotation;
		
		if (alignRotationWithDirection)
			projectileTransform.rotation = direction.RotationRightV2();
		
		var pos = origin;
		// Depth is taken from the field for this y, shifted by 10.
		pos.z = owner.tile.field.GetZForY(pos.y) - 10;
		projectileTransform.position = pos;
		
		proj.Show();
		
		while (distance < totalDistance)
		{
			// The speed is in units per second. For example, speed 20 at 0.05 s per frame advances
			// 1 unit each frame.
			distance += projectileSpeed * Time.deltaTime;
			
			Vector2 newPosition = origin + distance * direction;
			pos = newPosition;
			pos.z = owner.tile.field.GetZForY(pos.y) - 10;
			projectileTransform.position = pos;
			
			if (rotation != 0)
				projectileTransform.rotation *= Quaternion.AngleAxis(rotation * Time.deltaTime, Vector3.forward);
			
			yield return null;
		}
		
		proj.Hide();
		
		// The event stays visible for exactly one yielded frame, so a poller sees it once and it
		// is then cleared.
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
