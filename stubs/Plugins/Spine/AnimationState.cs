// Stand-in for the Spine runtime: animation state only; every animation lasts one second.
using System.Collections.Generic;

namespace Spine
{
	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
	public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

	// Keyed animation events; none are raised, as no animation data is loaded here.
	public class Event { }

	public class Animation
	{
		public Animation(string name, float duration) { Name = name; Duration = duration; }
		public string Name { get; private set; }
		public float Duration { get; private set; }
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time;
	}

	public class AnimationState
	{
		/// <summary>
		/// Every animation lasts one second; Spine takes durations from the skeleton data.
		/// </summary>
		const float Duration = 1f;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public event StartEndDelegate Start, End;
		public event CompleteDelegate Complete;
		public event EventDelegate Event;

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			ClearTrack(trackIndex);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			// Any name is accepted; Spine throws for a name its data lacks.
			var entry = new TrackEntry { Animation = new Animation(animationName, Duration), Loop = loop };
			tracks[trackIndex] = entry;
			if (Start != null) Start(this, trackIndex);
			return entry;
		}

		// End is raised while the entry is still current, as Spine does.
		public void ClearTrack(int trackIndex)
		{
			if (GetCurrent(trackIndex) == null) return;
			if (End != null) End(this, trackIndex);
			tracks[trackIndex] = null;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		// Complete each time a looping animation wraps, once for a non-looping one (which stays current).
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++) {
				var e = tracks[i];
				if (e == null) continue;
				float last = e.Time, d = e.Animation.Duration;
				e.Time += delta;
				bool completed = e.Loop ? (int)(e.Time / d) > (int)(last / d) : last < d && e.Time >= d;
				if (completed && Complete != null) Complete(this, i, (int)(e.Time / d));
			}
		}
	}

	public class Skeleton
	{
		public readonly Dictionary<string, string> attachments = new Dictionary<string, string>();

		public void SetAttachment(string slotName, string attachmentName) { attachments[slotName] = attachmentName; }

		// Bone transforms are not kept here, so there is no pose to reset.
		public void SetBonesToSetupPose() { }
	}
}
