// Stand-in for Unity's audio: no sound device here. AudioSource keeps its state and "plays" over virtual time
// (a non-looping clip stops after its length); AudioClip keeps its samples; Microphone records silence.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend;
		public bool loop, mute, playOnAwake = true;
		bool playing, paused;
		float startTime, pausedAt, oneShotEnd = -1;

		float Length(AudioClip c) { return c == null ? 0 : c.length / Math.Max(Math.Abs(pitch), 1e-4f); }
		float Elapsed { get { return (paused ? pausedAt : Time.time) - startTime; } }
		public bool isPlaying
		{
			get
			{
				if (oneShotEnd > Time.time) return true;
				return playing && !paused && clip != null && (loop || Elapsed < Length(clip));
			}
		}
		public float time
		{
			get { if (!playing || clip == null || clip.length <= 0) return 0; float t = Elapsed * Math.Abs(pitch); return loop ? t % clip.length : Math.Min(t, clip.length); }
			set { startTime = (paused ? pausedAt : Time.time) - value / Math.Max(Math.Abs(pitch), 1e-4f); }
		}
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { if (clip != null && clip.frequency > 0) time = (float)value / clip.frequency; } }
		public void Play() { playing = true; paused = false; startTime = Time.time; }
		public void PlayDelayed(float delay) { Play(); startTime = Time.time + delay; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + Length(c)); }
		public void Stop() { playing = paused = false; oneShotEnd = -1; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		public void UnPause() { if (paused) { startTime += Time.time - pausedAt; paused = false; } }
	}


	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}


	public sealed class AudioSettings
	{
		public static int outputSampleRate = 44100;
		public static double dspTime { get { return Time.time; } }
		public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = 1024; numBuffers = 4; }
	}

	/// <summary>No microphone here: the device list is empty and a recording is a clip of silence growing with virtual time.</summary>
	public sealed class Microphone
	{
		class Rec { public AudioClip clip; public float start; public bool loop; }
		static readonly Dictionary<string, Rec> recs = new Dictionary<string, Rec>();
		public static string[] devices { get { return new string[0]; } }
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			AudioClip c = AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
			recs[deviceName ?? ""] = new Rec { clip = c, start = Time.time, loop = loop };
			return c;
		}
		public static void End(string deviceName) { recs.Remove(deviceName ?? ""); }
		public static bool IsRecording(string deviceName)
		{
			Rec r; if (!recs.TryGetValue(deviceName ?? "", out r)) return false;
			if (!r.loop && (Time.time - r.start) * r.clip.frequency >= r.clip.samples) { recs.Remove(deviceName ?? ""); return false; }
			return true;
		}
		public static int GetPosition(string deviceName)
		{
			Rec r; if (!IsRecording(deviceName) || !recs.TryGetValue(deviceName ?? "", out r)) return 0;
			return (int)((Time.time - r.start) * r.clip.frequency) % r.clip.samples;
		}
	}
}
