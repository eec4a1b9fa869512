/*
 * Plays sound effects and music through Unity AudioSource components, and keeps the bookkeeping
 * for them in one shared instance that is created lazily. A clip comes either from a key-to-clip
 * cache filled by Resources.Load under the Sounds folder, or straight from Resources on each
 * request. Every play path ends in the AudioClip overload of PlaySound or PlayMusic. Looping
 * sources are recorded so that later mute and volume changes can be pushed to them, and so that
 * Pause, Stop and Resume can find a source by clip or clip name. Nothing plays unless the
 * PlayerPrefs integer Sound equals 1. Setting the mute or volume properties only stores the value;
 * the matching MuteUnMute or MusicVolume call must follow to update sources that are already
 * running.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Please Don't attach this script to unity object
public class ATSoundManager
{
    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read.
    /// </summary>
    static ATSoundManager gSoundManager;

    /// <summary>
    /// Prefix joined to every key passed to Resources.Load, so key "x" loads the asset at Sounds/x
    /// inside a Resources folder.
    /// </summary>
    const string Path = "Sounds/";

    /// <summary>
    /// Clip cache searched linearly by key. LoadAudioClipToList keeps the keys unique, and a
    /// default pair with a null Key is what Find returns on a miss.
    /// </summary>
    List<KeyValuePair<string, AudioClip>> soundList;

    /// <summary>
    /// Looping effect sources created by PlaySound; MuteUnMuteSound walks this list to apply
    /// soundMute.
    /// </summary>
    List<AudioSource> loopedSoundSource;
    /// <summary>
    /// Sources started by PlayMusic, walked by MuteUnMuteMusic and MusicVolume. The same source
    /// passed twice is added twice.
    /// </summary>
    List<AudioSource> loopedMusicSource;
    /// <summary>
    /// Union of both looped lists, searched by Pause, Stop and Resume when they are given a clip or
    /// a clip name.
    /// </summary>
    List<AudioSource> aggrigatedAudioSource;
    /// <summary>
    /// Sources paused by PauseAllSound; ResumeAllSound replays them and then empties the list.
    /// </summary>
    List<AudioSource> pausedAudioSources;
    bool soundMute;
    bool musicMute;

    float musicVol;
    float soundVol;

    /// <summary>
    /// Creates the single instance on first read. The private constructor leaves this property as
    /// the only way to obtain one.
    /// </summary>
    public static ATSoundManager Instance
    {
        get
        {
            if (gSoundManager == null)
            {
                gSoundManager = new ATSoundManager();
            }

            return gSoundManager;
        }
    }

    /// <summary>
    /// Stores the flag only. Sources already looping keep their old mute state until
    /// MuteUnMuteSound runs, while new plays read the flag directly.
    /// </summary>
    public bool SoundMute
    {
        get
        {
            return soundMute;
        }
        set
        {
            soundMute = value;
        }
    }

    /// <summary>
    /// Stores the flag only; running music picks it up when MuteUnMuteMusic is called.
    /// </summary>
    public bool MusicMute
    {
        get
        {
            return musicMute;
        }
        set
        {
            musicMute = value;
        }
    }

    /// <summary>
    /// Read by PlayMusic for new sources; push it to running music with MusicVolume.
    /// </summary>
    public float MusicVol
    {
        get
        {
            return musicVol;
        }
        set
        {
            musicVol = value;
        }
    }

    /// <summary>
    /// Applied to each effect as it starts; sources that are already playing are not updated.
    /// </summary>
    public float SoundVol
    {
        get
        {
            return soundVol;
        }
        set
        {
            soundVol = value;
        }
    }

    ATSoundManager()
    {
        soundList = new List<KeyValuePair<string, AudioClip>>();

        loopedSoundSource = new List<AudioSource>();
        loopedMusicSource = new List<AudioSource>();
        aggrigatedAudioSource = new List<AudioSource>();
        pausedAudioSources = new List<AudioSource>();

        // Both volumes start at full level until a caller changes them.
        soundVol = 1;
        musicVol = 1;
    }

    /// <summary>
    /// Returns the AudioSource actually used, which can be a new one. When the given source is busy
    /// or a loop is requested, a fresh GameObject named after the clip gets its own AudioSource, so
    /// the caller's source is not interrupted and the returned source is the handle for stopping a
    /// loop. When the Sound preference is not 1, or the clip is null, the given source comes back
    /// untouched.
    /// </summary>
    public AudioSource PlaySound(AudioSource audioSource, AudioClip audioClip, bool isLoop = false, float delay = 0f)
    {
        // PlayerPrefs.GetInt yields 0 when the key was never saved, so sound stays off until
        // something stores 1.
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            GameObject temp = null;

            if (audioClip == null)
            {
                return audioSource;
            }

            if (audioSource != null)
            {
                if (audioSource.isPlaying || isLoop == true)
                {
                    temp = new GameObject("Audio: " + audioClip.name);
                    audioSource = temp.AddComponent<AudioSource>();
                }
            }
            else
            {
                temp = new GameObject("Audio: " + audioClip.name);
                audioSource = temp.AddComponent<AudioSource>();
            }

            audioSource.clip = audioClip;
            // Only looping effects are tracked; one-shot sources are left to finish or to be
            // destroyed.
            if (isLoop == true)
            {
                loopedSoundSource.Add(audioSource);
                aggrigatedAudioSource.Add(audioSource);
            }

            audioSource.loop = isLoop;
            audioSource.volume = soundVol;
            audioSource.mute = soundMute;

            if (delay == 0)
            {
                audioSource.Play();

                // A non-looping temporary object is destroyed once the clip has played through;
                // looping temporary objects are not destroyed here.
                if (temp != null && audioSource.loop == false)
                {
                    UnityEngine.Object.Destroy(temp, audioClip.length);
                }
            }
            else
            {
                audioSource.PlayDelayed(delay);

                if (temp != null && audioSource.loop == false)
                {
                    // The destroy timer includes the delay: a 2.5 s clip delayed by 1 s has its
                    // object destroyed after 3.5 s.
                    UnityEngine.Object.Destroy(temp, (audioClip.length + delay));
                }
            }
        }

        return audioSource;
    }

    /// <summary>
    /// Resolves the key through the cache first. On a miss, cacheClip true loads and stores the
    /// clip before playing, while false loads it straight from Resources for this call only. A key
    /// found neither way gives a null clip, which the clip overload ignores.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find(pData => pData.Key == key);
        // KeyValuePair is a struct, so a failed Find returns the default pair, whose Key is null.
        if (Data.Key == null)
        {
            AudioClip clip = null;
            if (cacheClip == true)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find(pData => pData.Key == key);
                clip = Data.Value;
            }
            else
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }

            PlaySound(audioSource, clip, isLoop, 0f);
        }
        else
        {
            PlaySound(audioSource, Data.Value, isLoop, 0f);
        }
    }

    /// <summary>
    /// Same lookup as the overload above, with the delay passed on to PlayDelayed.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, float delay, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find(pData => pData.Key == key);
        if (Data.Key == null)
        {
            AudioClip clip = null;
            if (cacheClip == true)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find(pData => pData.Key == key);
                clip = Data.Value;
            }
            else
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }

            PlaySound(audioSource, clip, isLoop, delay);
        }
        else
        {
            PlaySound(audioSource, Data.Value, isLoop, delay);
        }
    }

    /// <summary>
    /// Music counterpart of the key lookup; the chosen clip goes to the clip overload of PlayMusic.
    /// </summary>
    public void PlayMusic(AudioSource audioSource, string key, bool cacheClip = false)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find(pData => pData.Key == key);
        if (Data.Key == null)
        {
            AudioClip clip = null;
            if (cacheClip == true)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find(pData => pData.Key == key);
                clip = Data.Value;
            }
            else
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }

            PlayMusic(audioSource, clip);
        }
        else
        {
            PlayMusic(audioSource, Data.Value);
        }
    }

    /// <summary>
    /// Unlike PlaySound, this creates no fallback object, so audioSource must be non-null. The
    /// source is set to loop, takes the music volume and mute flag, and is added to both tracking
    /// lists on each call.
    /// </summary>
    public void PlayMusic(AudioSource audioSource, AudioClip audioClip)
    {
        if (audioClip != null)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                audioSource.clip = audioClip;
                audioSource.loop = true;
                loopedMusicSource.Add(audioSource);
                aggrigatedAudioSource.Add(audioSource);
                audioSource.volume = musicVol;
                audioSource.mute = musicMute;
                audioSource.Play();
            }
        }
    }
    /// <summary>
    /// Coroutine that has to be started by a MonoBehaviour's StartCoroutine, since this class has
    /// none. It plays on the given source and calls completionHandler after one clip length; with
    /// isLoop true the source keeps looping after the handler fires. If no clip is found, the
    /// routine ends without calling the handler.
    /// </summary>
    IEnumerator PlaySoundCallBack(AudioSource audioSource, string key, Action completionHandler, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find(pData => pData.Key == key);
        if (cacheClip == true)
        {
            if (Data.Key == null)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find(pData => pData.Key == key);
            }

            if (Data.Key != null)
            {
                audioSource.clip = Data.Value;
                audioSource.loop = isLoop;
                audioSource.volume = soundVol;
                audioSource.mute = soundMute;
                audioSource.Play();

                yield return new WaitForSeconds(Data.Value.length);
                if (completionHandler != null) completionHandler();
            }
        }
        else
        {
            AudioClip clip;
            if (Data.Key == null)
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            else
            {
                clip = Data.Value;
            }

            if (clip != null)
            {
                audioSource.clip = clip;
                audioSource.loop = isLoop;
                audioSource.volume = soundVol;
                audioSource.mute = soundMute;
                audioSource.Play();

                yield return new WaitForSeconds(clip.length);
                if (completionHandler != null) completionHandler();
            }
        }
    }

    /// <summary>
    /// Coroutine that plays the clip loopCount + 1 times, because the loop runs from 0 to loopCount
    /// inclusive. For example, loopCount 2 gives three plays, each followed by a wait of one clip
    /// length, and then completionHandler runs.
    /// </summary>
    IEnumerator PlaySoundInLoop(AudioSource audioSource, string key, int loopCount, bool cacheClip = false, Action completionHandler = null)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find(pData => pData.Key == key);
        AudioClip clip = null;

        if (cacheClip == true)
        {
            if (Data.Key == null)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find(pData => pData.Key == key);
            }
            clip = Data.Value;
        }
        else if (Data.Key == null && clip == null)
        {
            clip = Resources.Load<AudioClip>(Path + key);
        }
        else
        {
            clip = Data.Value;
        }

        audioSource.clip = clip;
        audioSource.volume = soundVol;

        for (int i = 0; i <= loopCount; i++)
        {
            // Mute is read again before each repetition, so a change to SoundMute takes effect on
            // the next pass; volume is set only once, above.
            audioSource.mute = soundMute;
            audioSource.Play();

            yield return new WaitForSeconds(clip.length);
        }

        if (completionHandler != null) completionHandler();
    }

    public void MuteUnMuteSound()
    {
        // Destroyed sources compare equal to null through Unity's overloaded equality, so they are
        // purged before the loop touches them.
        loopedSoundSource.RemoveAll(pSource => pSource == null);
        foreach (AudioSource source in loopedSoundSource)
        {
            source.mute = soundMute;
        }
    }

    public void MuteUnMuteMusic()
    {
        loopedMusicSource.RemoveAll(pSource => pSource == null);
        foreach (AudioSource source in loopedMusicSource)
        {
            source.mute = musicMute;
        }
    }

    public void MusicVolume()
    {
        loopedMusicSource.RemoveAll(pSource => pSource == null);
        foreach (AudioSource source in loopedMusicSource)
        {
            source.volume = musicVol;
        }
    }

    /// <summary>
    /// Pauses only the first tracked source whose clip has this name. No match gives null, which
    /// Pause(AudioSource) ignores.
    /// </summary>
    public void Pause(string clipName)
    {
        aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Pause(aggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Pause(AudioClip clip)
    {
        aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Pause(aggrigatedAudioSource.Find(pdata => pdata.clip == clip));
    }

    public void Pause(AudioSource source)
    {
        if (source != null)
        {
            source.Pause();
        }
    }

    public void PauseAllSound()
    {
        // Covers every active AudioSource in the loaded scenes, tracked or not. Only the ones
        // actually playing are recorded, so ResumeAllSound restarts just those.
        var audioSources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var audioSource in audioSources.ToList())
        {
            if (audioSource.isPlaying)
            {
                Pause(audioSource);
                pausedAudioSources.Add(audioSource);
            }
        }
    }
    public void Stop(string clipName)
    {
        aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Stop(aggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Stop(AudioClip clip)
    {
        if (clip != null)
        {
            aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
            Stop(aggrigatedAudioSource.Find(pdata => pdata.clip == clip));
        }
    }

    public void Stop(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    public void StopAllSound()
    {
        // Stops every active source but leaves pausedAudioSources as it is, so a later
        // ResumeAllSound plays again whatever PauseAllSound had paused.
        var audioSources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var audioSource in audioSources.ToList())
        {
            Stop(audioSource);
        }
    }

    public void Resume(string clipName)
    {
        aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Resume(aggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Resume(AudioClip clip)
    {
        aggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Resume(aggrigatedAudioSource.Find(pdata => pdata.clip == clip));
    }

    /// <summary>
    /// Resumes with Play, the same call that started the source.
    /// </summary>
    public void Resume(AudioSource source)
    {
        if (source != null)
        {
            source.Play();
        }
    }

    public void ResumeAllSound()
    {
        foreach (var source in pausedAudioSources)
        {
            Resume(source);
        }
        // Cleared afterwards, so a second ResumeAllSound does nothing.
        pausedAudioSources.Clear();
    }

    /// <summary>
    /// Adds a clip to the cache once per key: empty keys and keys already present are skipped. A
    /// key whose asset is missing is only logged and stays uncached, so each later call tries
    /// Resources.Load again.
    /// </summary>
    public void LoadAudioClipToList(string key)
    {
        if (!string.IsNullOrEmpty(key) && soundList.FindIndex(pdata => pdata.Key == key) == -1)
        {
            AudioClip clip = Resources.Load<AudioClip>(Path + key);
            if (clip != null)
            {
                soundList.Add(new KeyValuePair<string, AudioClip>(key, clip));
            }
            else
            {
                Debug.LogFormat("File {0} not found in the resources.", key);
            }
        }
    }

    /// <summary>
    /// Null and empty entries are skipped here, and the single-key overload checks them again.
    /// </summary>
    public void LoadAudioClipToList(List<string> keyList)
    {
        foreach (var key in keyList)
        {
            if (!string.IsNullOrEmpty(key))
            {
                LoadAudioClipToList(key);
            }
        }
    }

    public void LoadAudioClipToList(string[] keyArray)
    {
        for (int i = 0; i < keyArray.Length; i++)
        {
            if (!string.IsNullOrEmpty(keyArray[i]))
            {
                LoadAudioClipToList(keyArray[i]);
            }
        }
    }

    /// <summary>
    /// Drops only the cache entry; sources already holding that clip are not touched.
    /// </summary>
    public void RemoveAudioClipFromList(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            int index = soundList.FindIndex(pdata => pdata.Key == key);
            if (index != -1)
            {
                soundList.RemoveAt(index);
            }
        }
    }

    public void RemoveAudioClipFromList(List<string> keyList)
    {
        foreach (var key in keyList)
        {
            RemoveAudioClipFromList(key);
        }
    }

    public void RemoveAudioClipFromList(string[] keyArray)
    {
        for (int i = 0; i < keyArray.Length; i++)
        {
            RemoveAudioClipFromList(keyArray[i]);
        }
    }
}
