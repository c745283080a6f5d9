// Stand-in for spine-unity's SkeletonAnimation: holds the skeleton and its animation state, advanced each frame.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public bool loop;
	public Spine.Skeleton skeleton = new Spine.Skeleton();
	public Spine.AnimationState state = new Spine.AnimationState();

	// The animation on track 0; setting the name that is already playing does not restart it.
	public string AnimationName {
		get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; }
		set {
			if (value == AnimationName) return;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	public void Reset()
	{
		// Empty here; spine-unity rebuilds from skeleton data.
		skeleton = new Spine.Skeleton();
		state = new Spine.AnimationState();
	}

	void Update() { state.Update(Time.deltaTime); }
}
