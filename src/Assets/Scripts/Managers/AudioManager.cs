/*
 * A Unity singleton plays audio clips through a fixed array of AudioSources, indexed by the nested
 * AudioChannel constants, and looks clips up by name in a dictionary that Init builds. Instance
 * returns an existing component, or instantiates a prefab from Resources and calls Init on it. The
 * name-based play methods need Init to have run first, because AudioDict is null until then.
 * Recording runs from StartRecording, through OnAudioFilterRead appending downsampled buffers to
 * audioList, to SaveRecording. Muting silences every channel except the four voice channels.
 */
using UnityEngine;
using System.Collections.Generic;


// The Audio Manager, helps us keep track of all the audio in the game
public class AudioManager : MonoBehaviour
{

    private bool isRecording;
    private List<float> audioList;
    private int saveFrequency;
    /// <summary>
    /// Ratio of output buffer samples to saved samples, set by StartRecording; for example, a 48000
    /// Hz output rate and a 16000 Hz save frequency give 2 * 48000 / 16000 = 6.
    /// </summary>
    private int resampleFactor;

    // Singleton instance
    static AudioManager mInstance;

    // Public members
    public AudioSource[] AudioSources; // Need an audio speaker
    public AudioClip[] AudioList; // A list of all AudioClips in game
    public Dictionary<string, AudioClip> AudioDict; // Dictionary of all AudioClips in game
    [HideInInspector]
    public bool Muted; // Muted state, hidden in inspector

    public static AudioManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Only the prefab branch below calls Init, so a component found in the scene
                // relies on Init being called elsewhere before name lookups.
                mInstance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
                if (mInstance == null)
                {
                    GameObject New = Instantiate(Resources.Load("Prefabs/Audio/AudioManager")) as GameObject;
                    mInstance = New.GetComponent<AudioManager>();
                    mInstance.Init();
                }
            }
            return mInstance;
        }
    }

    void Awake()
    {
        // The first instance to wake claims the singleton and survives scene loads; later
        // instances are not registered here, but they are not destroyed either.
        if (mInstance == null)
        {
            mInstance = this;
            // Make sure the AudioManager object isn't destroyed over time
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    /// <summary>
    /// The singleton is cleared only when this object is the current instance, so destroying a
    /// duplicate leaves the live one registered.
    /// </summary>
    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    public void Init()
    {
        // Initialize the sounds dictionary
        AudioDict = new Dictionary<string, AudioClip>();
        // Dictionary.Add throws on a repeated key, so every clip in AudioList needs a distinct
        // name.
        for (int i = 0; i < AudioList.Length; i++)
        {
            AudioClip iClip = AudioList[i];
            AudioDict.Add(iClip.name, iClip);   // Add the audio clip to the dictionary
        }
        isRecording = false;
    }

    public void Mute()
    {
        foreach (AudioSource iSource in AudioSources)
        {
            iSource.mute = true;
        }
        Muted = true;
        // After the loop, voice channels 6 to 9 are unmuted again so voices stay audible while
        // muted, which needs at least ten AudioSources.
        AudioSources[AudioChannel.VOICE1].mute = AudioSources[AudioChannel.VOICE2].mute = AudioSources[AudioChannel.VOICE3].mute = AudioSources[AudioChannel.VOICE4].mute = false;

    }

    public void UnMute()
    {
        foreach (AudioSource iSource in AudioSources)
        {
            iSource.mute = false;
        }
        Muted = false;
    }

    public void StopMusic()
    {
        StopSound(AudioChannel.MUSIC);
    }

    public void StopAmbient()
    {
        StopSound(AudioChannel.AMBIENT);
    }

    public void StopFX()
    {
    }

    public void StopVoice()
    {
    }

    public void StopAll()
    {
        StopMusic();
        StopAmbient();
    }

    public void StopSound(int channel)
    {
        AudioSources[channel].Stop();
    }

    /// <summary>
    /// An empty name stops the music, and an unknown name is logged and ignored. If the same clip
    /// is already playing, it is not restarted and its volume is left unchanged.
    /// </summary>
    public void PlayMusic(string name, float volume = 0.8f)
    {
        if (name == string.Empty)
        {
            StopMusic();
            return;
        }

        if (!AudioDict.ContainsKey(name))
        {
            Debug.LogError("Coulnd't find the sound: " + name);
            return;
        }

        var sound = AudioDict[name];
        AudioSource source = AudioSources[AudioChannel.MUSIC];

        if (sound != source.clip || !source.isPlaying)
        {
            //There is no song playing, or a new song is about to play:
            PlaySound(sound, AudioChannel.MUSIC, volume, true);
        }
    }

    /// <summary>
    /// Works the same way as PlayMusic, but on the ambient channel.
    /// </summary>
    public void PlayAmbient(string name, float volume = 0.8f)
    {
        if (name == string.Empty)
        {
            StopAmbient();
            return;
        }

        if (!AudioDict.ContainsKey(name))
        {
            Debug.LogError("Coulnd't find the sound: " + name);
            return;
        }

        var sound = AudioDict[name];
        AudioSource source = AudioSources[AudioChannel.AMBIENT];

        if (sound != source.clip || !source.isPlaying)
        {
            //There is no song playing, or a new song is about to play:
            PlaySound(sound, AudioChannel.AMBIENT, volume, true);
        }
    }

    /// <summary>
    /// Effects are skipped entirely while recording. The six FX sources (indices 2, 3, 4, 5, 10,
    /// 11) are checked in order, and the first idle one gets the clip; if all six are busy, the
    /// sound is dropped.
    /// </summary>
    public void PlayFX(string name, float volume = 0.8f)
    {
        if (isRecording) return;
        if (name == string.Empty) return;
        if (!AudioDict.ContainsKey(name))
        {
            Debug.LogError("Coulnd't find the sound: " + name);
            return;
        }

        var sound = AudioDict[name];
        AudioSource source1 = AudioSources[AudioChannel.FX1];
        AudioSource source2 = AudioSources[AudioChannel.FX2];
        AudioSource source3 = AudioSources[AudioChannel.FX3];
        AudioSource source4 = AudioSources[AudioChannel.FX4];
        AudioSource source5 = AudioSources[AudioChannel.FX5];
        AudioSource source6 = AudioSources[AudioChannel.FX6];

        if (!source1.isPlaying)
        {
            //Play on available channel:
            PlaySound(sound, AudioChannel.FX1, volume, false);

        }
        else if (!source2.isPlaying)
        {

            PlaySound(sound, AudioChannel.FX2, volume, false);
        }
        else if (!source3.isPlaying)
        {
            PlaySound(sound, AudioChannel.FX3, volume, false);
        }
        else if (!source4.isPlaying)
        {
            PlaySound(sound, AudioChannel.FX4, volume, false);
        }
        else if (!source5.isPlaying)
        {
            PlaySound(sound, AudioChannel.FX5, volume, false);
        }
        else if (!source6.isPlaying)
        {
            PlaySound(sound, AudioChannel.FX6, volume, false);
        }
    }

    /// <summary>
    /// float.MinValue marks "no volume given" and means Constants.voiceVolume is used. There is no
    /// ContainsKey check here, so an unknown name throws KeyNotFoundException.
    /// </summary>
    public void PlayVoice(string voicename, float volume = float.MinValue)
    {
        if (volume == float.MinValue)
            volume = Constants.voiceVolume;

        var sound = AudioDict[voicename];

        // Always play voices on voice channel 1 to avoid overlap
        PlaySound(sound, AudioChannel.VOICE1, volume, false);

    }

    public void PlayVoice(AudioClip clip)
    {

        // Always play voices on voice channel 1 to avoid overlap
        PlaySound(clip, AudioChannel.VOICE1, Constants.voiceVolume, false);

    }

    /// <summary>
    /// A pitch is applied only when one is passed, and it stays on the MISC source for later calls
    /// that give none.
    /// </summary>
    public void PlayMiscSound(AudioClip audio, float volume = float.MinValue, float pitch = float.MinValue)
    {
        if (volume == float.MinValue)
            volume = Constants.generalVolume;

        if (pitch != float.MinValue)
        {
            AudioSources[AudioChannel.MISC].pitch = pitch;
        }
        PlaySound(audio, AudioChannel.MISC, volume, false);
    }

    /// <summary>
    /// When muted, non-voice channels return before the clip is assigned, so the source keeps
    /// whatever clip it held before.
    /// </summary>
    public void PlaySound(AudioClip audio, int channel, float volume, bool loop)
    {
        // Check if muted
        if (Muted && (channel != AudioChannel.VOICE1 && channel != AudioChannel.VOICE2 && channel != AudioChannel.VOICE3 && channel != AudioChannel.VOICE4))
        {
            return;
        }
        AudioSources[channel].loop = loop;
        AudioSources[channel].clip = audio;
        AudioSources[channel].volume = volume;
        AudioSources[channel].Play();
    }

    /// <summary>
    /// Replays whatever clips the music and ambient sources already hold.
    /// </summary>
    public void PlayAll()
    {
        if (Muted)
        {
            return;
        }
        AudioSources[AudioChannel.MUSIC].Play();
        AudioSources[AudioChannel.AMBIENT].Play();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unity passes the filter buffer here; integer division truncates the output size, so a
    /// 2048-sample buffer with factor 6 yields 341 samples.
    /// </summary>
    void OnAudioFilterRead(float[] data, int channel)
    {
        if (!isRecording) return;

        float[] resampled = new float[data.Length / resampleFactor];
        Resample(data, resampled);
        audioList.AddRange(resampled);
    }

    /// <summary>
    /// Nearest-neighbour downsampling picks src[floor(i * src.Length / dst.Length)]; for src 2048
    /// and dst 341, i = 1 gives x ≈ 6.006, which reads src[6].
    /// </summary>
    void Resample(float[] src, float[] dst)
    {
        if (src.Length == dst.Length)
        {
            System.Array.Copy(src, 0, dst, 0, src.Length);
            return;
        }
        else // Downsample
        {
            // Nearest neighbor
            var step = 1.0f / dst.Length;
            for (int i = 0; i < dst.Length; i++)
            {
                var x = step * i * src.Length;
                dst[i] = src[(int)x];
            }
        }

    }

    public void StartRecording()
    {
        if (isRecording) return;
        // Each start discards the previous capture.
        audioList = new List<float>();
        isRecording = true;
        saveFrequency = VoiceChatSettings.Instance.Frequency;
        // Integer arithmetic; the factor must come out at least 1, so the save frequency must not
        // exceed twice the output rate, or the buffer size in OnAudioFilterRead divides by zero.
        resampleFactor = 2 * AudioSettings.outputSampleRate / saveFrequency;


    }

    /// <summary>
    /// audioList is kept after stopping, so SaveRecording can still write it.
    /// </summary>
    public void StopRecording()
    {
        if (!isRecording) return;

        isRecording = false;

    }

    /// <summary>
    /// StartRecording must have run at least once, because audioList is null until then;
    /// saveFrequency comes from the latest StartRecording call.
    /// </summary>
    public void SaveRecording(string filePath)
    {
        SavWav.Save(filePath, audioList.ToArray(), saveFrequency);
    }

    /// <summary>
    /// Indices into AudioSources; using every channel needs at least thirteen sources. FX5 and FX6
    /// come after the voice channels, at 10 and 11.
    /// </summary>
    public class AudioChannel
    {
        public const int MUSIC = 0;
        public const int AMBIENT = 1;
        public const int FX1 = 2;
        public const int FX2 = 3;
        public const int FX3 = 4;
        public const int FX4 = 5;
        public const int VOICE1 = 6;
        public const int VOICE2 = 7;
        public const int VOICE3 = 8;
        public const int VOICE4 = 9;
        public const int FX5 = 10;
        public const int FX6 = 11;
        public const int MISC = 12;
    }

}
