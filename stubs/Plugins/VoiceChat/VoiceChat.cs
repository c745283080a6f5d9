// Stand-in for the VoiceChat asset (recorder, player, settings, packets): no microphone here, so the recorder produces no samples; saving writes the WAV and its params file and hands them to the uploader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public enum VoiceChatCompression { Speex }

public enum VoiceChatPreset { Speex_8K, Speex_16K }

public struct VoiceChatPacket
{
	public VoiceChatCompression Compression;
	public int Length;
	public byte[] Data;
	public int NetworkId;
}

public class VoiceChatSettings : MonoBehaviour
{
	static VoiceChatSettings instance;
	VoiceChatPreset preset = VoiceChatPreset.Speex_16K;

	public int Frequency { get; private set; } = 16000;

	public static VoiceChatSettings Instance
	{
		get {
			if (instance == null) instance = FindObjectOfType<VoiceChatSettings>();
			if (instance == null) instance = new GameObject("VoiceChatSettings").AddComponent<VoiceChatSettings>();
			return instance;
		}
	}

	public VoiceChatPreset Preset
	{
		get { return preset; }
		set {
			preset = value;
			Frequency = value == VoiceChatPreset.Speex_8K ? 8000 : 16000;
		}
	}
}

public class VoiceChatPlayer : MonoBehaviour
{
	public float PlaybackDelay = 0.5f;
	public int PacketsReceived { get; private set; }

	// Decoding and playback need an audio device; the packet is only counted.
	public void OnNewSample(VoiceChatPacket packet)
	{
		PacketsReceived++;
	}
}

public class VoiceChatRecorder : MonoBehaviour
{
	static VoiceChatRecorder instance;
	readonly List<float> savedSamples = new List<float>();

	public int NetworkId;
	public KeyCode PushToTalkKey = KeyCode.None;
	public KeyCode ToggleToTalkKey = KeyCode.None;
	public string Device;
	public bool Transmitting;
	public bool IsRecording { get; private set; }

	public event Action<VoiceChatPacket> NewSample;
	public event EventHandler TaskCompleted;

	public static VoiceChatRecorder Instance
	{
		get {
			if (instance == null) instance = FindObjectOfType<VoiceChatRecorder>();
			return instance;
		}
	}

	void Awake() { instance = this; }

	void OnDestroy() { if (instance == this) instance = null; }

	public bool StartRecording()
	{
		IsRecording = true;
		return true;
	}

	public void StopRecording()
	{
		IsRecording = false;
	}

	public void StartSavingAudio()
	{
		savedSamples.Clear();
	}

	void Update()
	{
		if (PushToTalkKey != KeyCode.None) Transmitting = Input.GetKey(PushToTalkKey);
		if (ToggleToTalkKey != KeyCode.None && Input.GetKeyDown(ToggleToTalkKey)) Transmitting = !Transmitting;
		// A microphone would deliver samples here: saved while saving, encoded to NewSample while transmitting. There is none.
	}

	// Saves what was recorded since StartSavingAudio as practicedAudios/<activity>_<group>_<user>_<time>.wav with its
	// params .txt (what AmazonS3Manager reads), hands both to the scene's PostObject(key, wav, txt), and raises TaskCompleted
	// on a later frame, once the upload is done: the uploader has taken the files and no request is in flight.
	public void StopRecordingAndUpload(int activityId, int groupId, int userId)
	{
		StopRecording();
		int frequency = VoiceChatSettings.Instance.Frequency;
		string dir = Path.Combine(Application.persistentDataPath, "practicedAudios");
		Directory.CreateDirectory(dir);
		string name = activityId + "_" + groupId + "_" + userId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
		string wavPath = Path.Combine(dir, name + ".wav");
		string paramsPath = Path.Combine(dir, name + ".txt");
		SavWav.Save(wavPath, savedSamples.ToArray(), frequency);
		// savedSamples stays empty here, so the WAV has no samples and audio_length is 0.
		File.WriteAllText(paramsPath, "{\"activity_id\":" + activityId + ",\"group_id\":" + groupId + ",\"user_id\":" + userId + ",\"audio_length\":" + (savedSamples.Count / frequency) + "}");
		StartCoroutine(Completed(Upload(name + ".wav", wavPath, paramsPath), wavPath));
	}

	IEnumerator Completed(bool handed, string wavPath)
	{
		do yield return null; while ((handed && File.Exists(wavPath)) || Engine.Busy > 0);
		if (TaskCompleted != null) TaskCompleted(this, EventArgs.Empty);
	}

	// The uploader is game code (AmazonS3Manager.PostObject): reached by name like SendMessage, with three arguments.
	// With none in the scene the files stay, and the uploader sends them when it starts.
	static bool Upload(string key, string wavPath, string paramsPath)
	{
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>()) {
			MethodInfo m = mb.GetType().GetMethod("PostObject", new[] { typeof(string), typeof(string), typeof(string) });
			if (m == null) continue;
			m.Invoke(mb, new object[] { key, wavPath, paramsPath });
			return true;
		}
		return false;
	}
}
