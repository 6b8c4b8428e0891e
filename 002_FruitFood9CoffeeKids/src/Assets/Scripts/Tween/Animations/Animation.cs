using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Reverse and Forward equal the -1/+1 sign of playback direction.
	/// </summary>
	public enum Direction
	{
		Reverse = -1, // direction = -1
		Toggle = 0,
		Forward = 1,  // direction = 1
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		// Enable object before playing the animation. Usually activates children colliders and similar. Note that this should usually be disabled!
		EnableThenPlay = 1,
	}

	/// <summary>
	/// Nonzero values match the Direction values, so a condition can be checked against the
	/// direction the animation played in.
	/// </summary>
	public enum DisableCondition
	{
		DisableAfterReverse = -1, // Disable if the animation's direction is playing in reverse (.direction = -1)
		DoNotDisable = 0,         // Do not disable the object after it finishes playing.
		DisableAfterForward = 1,  // Disable if the animation's direction has it play forward (.direction = 1). Note that this option won't get applied if the animation actually plays backwards (such as when the 'reverse' function gets called or the direction is set to reverse).
	}
}
