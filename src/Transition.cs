/*
 * Plain data for one timed transition of the frame or combo bars.
 */
using UnityEngine;

public class Transition
{
	public enum TransitionTarget
	{
		Frame,
		ComboBars,
	}

	public float time = 0;
	public float timeElapsed = 0;
	public float progress = 0;
	public TransitionTarget target;
}
