/*
 * Contract for an animation bound to a sequence, owner stack and target tile, with Play, Stop and
 * polled state.
 */
using UnityEngine;

public interface IAnimation
{
	void SetAnimationSequence(AnimationSequence animationSequence);
	void SetOwner(CreatureStack stack);
	void SetTarget(FieldTile tile);

	void ReleaseAnimationSequence(AnimationSequence animationSequence);
	
	bool isFinished { get; }
	
	string currentEvent { get; }

	void Play();
	void Stop();
}
