/*
 * Brings a projectile in from outside the camera view along a fixed angle and lands it on the
 * target. Animate casts a ray from the target point along that angle, finds where it leaves the
 * orthographic camera's rectangle, and starts the projectile that far out plus offscreenOffset.
 * The remaining distance shrinks each frame by the game time group's dt. Afterwards the projectile
 * returns to its earlier position with identity rotation, and finishEvent shows for one frame.
 */
using UnityEngine;
using System.Collections;

public class ProjectileOutOfScreenAnimation : AnimationBase
{
	public string finishEvent = "apply";
	
	public ProjectileBase projectile;
	public float projectileSpeed;
	public float projectileAngle;
	public Vector2 projectileTargetOffset;
	public float offscreenOffset;
	public bool waitForProjectileToHide;
	
	private Transform projectileTransform;
	
	private Vector3 origin;
	private Vector3 direction;
	
	private float distanceToTravel;
	private float distanceTraveled;
	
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
		TimeController time = TimeManager.current.GetController((int)TimeGroupEnum.Game); 
		
		var t = projectile.transform;
		Vector3 origin = t.position;
		
		Vector3 target = this.target.transform.position;
		// Depth is computed from the tile's y before the target offset is added.
		target.z = this.target.field.GetZForY(target.y) - 5;
		
		if (this.target.creature != null && !this.target.creature.isDead)
		{
			target.y += projectileTargetOffset.y;
			
			if (!this.target.creature.creature.isLookingLeft)
				target.x += projectileTargetOffset.x;
			else
				target.x -= projectileTargetOffset.x;
		}
		
		float angle = projectileAngle;
		// Mirrors the angle across the vertical axis for a player on the left, so 30 becomes 150.
		if (!BattleScene.current.currentPlayer.onRightSide)
			angle = 180 - projectileAngle;
		
		Vector3 direction = Quaternion.Euler(0, 0, angle) * Vector3.right;
		
		Camera camera = Camera.main;
		Vector3 cameraPosition = camera.transform.position;
		float cameraHalfHeight = camera.orthographicSize;
		float cameraHalfWidth = cameraHalfHeight * camera.aspect;
		
		// The view rectangle in world units uses the orthographic size as half-height and scales
		// it by aspect for half-width. Size 5 with aspect 1.6 gives a 16 by 10 rectangle centred
		// on the camera.
		var viewRect = new Rect(cameraPosition.x - cameraHalfWidth, cameraPosition.y - cameraHalfHeight, 2 * cameraHalfWidth, 2 * cameraHalfHeight);
		
		float distance;
		if (!PPGeometry.IntersectRayRect2D(target, direction, viewRect, out distance))
		{
			// When the ray misses the view, the animation ends at once and finishEvent is left
			// set, not cleared after a frame.
			_currentEvent = finishEvent;
			_isFinished = true;
			yield break;
		}
		
		distance += offscreenOffset;
		t.position = target + distance * direction;
		// Adding 180 turns the projectile to face back along the ray toward the target.
		t.rotation = Quaternion.Euler(0, 0, angle + 180);
		projectile.Show();
		
		while (distance > 0)
		{
			yield return null;
			
			// Uses the game time controller's dt rather than Time.deltaTime.
			distance -= projectileSpeed * time.dt;
			
			// The last step snaps exactly onto the target instead of passing it.
			if (distance <= 0)
				t.position = target;
			else
				t.position = target + distance * direction;
		}
		
		projectile.Hide();
		t.position = origin;
		t.rotation = Quaternion.identity;
		
		_currentEvent = finishEvent;
		yield return null;
		_currentEvent = null;
		
		while (waitForProjectileToHide && projectile.isHiding)
			yield return null;
		
		_isFinished = true;
	}
}
