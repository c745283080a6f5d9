// Stand-in for Unity's audio: no sound device here. AudioSource keeps its state and "plays" over virtual time
// (a non-looping clip stops after its length).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		bool playing;
		float startTime, oneShotEnd = -1;

		float Length(AudioClip c) { return c == null ? 0 : c.length / Math.Max(Math.Abs(pitch), 1e-4f); }
		float Elapsed { get { return Time.time - startTime; } }
		public bool isPlaying
		{
			get
			{
				if (oneShotEnd > Time.time) return true;
				return playing && clip != null && (loop || Elapsed < Length(clip));
			}
		}
		public void Play() { playing = true; startTime = Time.time; }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + Length(c)); }
		public void Stop() { playing = false; oneShotEnd = -1; }
	}


	public sealed class AudioSettings
	{
		public static int outputSampleRate = 44100;
	}
}
