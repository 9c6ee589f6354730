using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SuperpoweredSDK : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the first instance, so other scripts can reach the player without
    /// holding a reference.
    /// </summary>
    public static SuperpoweredSDK Instance;
    private AudioSource audioSource;
    public List<AudioClip> listSFX;

    private AndroidJavaClass unityPlayer;
    private AndroidJavaObject activity;
    private AndroidJavaObject context;
    /// <summary>
    /// Java class whose static methods receive every music command; it is null until Start assigns
    /// it.
    /// </summary>
    private AndroidJavaClass musicPlay;
    /// <summary>
    /// Becomes true only at the end of Start, after SetContext; the guarded methods return early
    /// while it is false.
    /// </summary>
    private bool isInitDone;
    // Current volume.
    private float currVolume = VOLUME;
    private int loadMusicResult = -1;
    private const float VOLUME = 1;
    
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Only the first instance becomes Instance and survives scene loads; a later one is
        // destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
    private void Start()
    {
        // -------------- Only for Android ----------------
        unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // currentActivity is a static field of UnityPlayer; the activity object is passed to the
        // Java side as its Android context.
        activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        musicPlay = new AndroidJavaClass("com.minonia.superpowered.MusicPlay");
        // Must run before any other MusicPlay call; the returned string is ignored.
        musicPlay.CallStatic<string>("SetContext", activity);
        
        isInitDone = true;

        // Runs after isInitDone is set, because SetVolume returns without reaching Java while the
        // flag is false.
        SetVolume(VOLUME);
    }
    private void Update()
    {

    }

    public void PlaySFX(string path)
    {
        musicPlay.CallStatic<string>("onSuperpoweredPlaySFX", path);
    }

    /// <summary>
    /// Downloads a clip. Only when it reaches the Loaded state does the coroutine name it, append
    /// it to listSFX and play it once.
    /// </summary>
    IEnumerator LoadNewSFX(string path, string name)
    {
        WWW www = new WWW(path);
        yield return www;
        
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            AudioClip audioClip = www.GetAudioClip();

            if (audioClip.loadState == AudioDataLoadState.Loaded)
            {
                audioClip.name = name;
                
                listSFX.Add(audioClip);
                audioSource.PlayOneShot(audioClip);
            }
        }
    }
    
    /// <summary>
    /// Loading is handed to the Java side; LoadMusicResult reads back its outcome.
    /// </summary>
    public void LoadMusic(string path, bool isPlayAfterLoad, bool isLoop)
    {
        if (!isInitDone)
            return;

        musicPlay.CallStatic<string>("onSuperpoweredLoadMusic", path, isPlayAfterLoad, isLoop);
    }
    public void PlayMusic()
    {
        if (!isInitDone)
            return;
        
        musicPlay.CallStatic<string>("onSuperpoweredPlay");
    }
    public void PauseMusic()
    {
        if (!isInitDone)
            return;

        musicPlay.CallStatic<string>("onSuperpoweredPause");
    }
    public void SetSpeed(float speed)
    {
        if (!isInitDone)
            return;
            
        musicPlay.CallStatic<string>("onSuperpoweredSetSpeed", speed);
    }
    /// <summary>
    /// Returns the integer the Java side reports for the given path, or 0 before initialisation.
    /// </summary>
    public int GetLength(string path)
    {
        if (!isInitDone)
            return 0;

        int length = 0;
        length = musicPlay.CallStatic<int>("onSuperpoweredGetLength", path);
        return length;
    }
    public int GetCurrentLength()
    {
        if (!isInitDone)
            return 0;

        int length = 0;
        length = musicPlay.CallStatic<int>("onSuperpoweredGetCurrentLength");
        return length;
    }

    public void SetPosition(float position, bool andStop = false)
    {
        if (!isInitDone)
            return;

        // The third argument is always passed as false after andStop.
        musicPlay.CallStatic<string>("onSuperpoweredSetPosition", position, andStop, false);
    }
    public float GetPosition()
    {
        float position = 0;
        position = musicPlay.CallStatic<float>("onSuperpoweredGetPosition");
        return position;
    }
    
    /// <summary>
    /// Gets the volume.
    /// </summary>
    /// <returns>The volume.</returns>
    public float GetVolume()
    {
        return currVolume;
    }
    
    /// <summary>
    /// Sets the volume.
    /// </summary>
    /// <param name="volume">Volume.</param>
    public void SetVolume(float volume)
    {
        if (!isInitDone)
            return;

        musicPlay.CallStatic<string>("onSuperpoweredSetVolume", volume);
        currVolume = volume;
    }
    
    /// <summary>
    /// Plays the pause music.
    /// </summary>
    public void PlayPauseMusic()
    {
        if (!isInitDone)
            return;

        musicPlay.CallStatic<string>("onSuperpoweredPlayPause");
    }
    
    /// <summary>
    /// Determines whether this instance is playing.
    /// </summary>
    /// <returns><c>true</c> if this instance is playing; otherwise, <c>false</c>.</returns>
    public bool IsPlaying()
    {
        bool isPlaying = false;
        isPlaying = musicPlay.CallStatic<bool>("onSuperpoweredIsPlaying");
        return isPlaying;
    }
    /// <summary>
    /// Loads the music result.
    /// </summary>
    /// <returns>The music result.</returns>
    public int LoadMusicResult()
    {
        // The -1 starting value is replaced by whatever the Java call returns.
        int result = -1;
        result = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");
        return result;
    }

    /// <summary>
    /// Fades the volume down over sec seconds, pauses, then restores the volume.
    /// </summary>
    public void SmoothPause(float sec = 0.5f)
    {
        StartCoroutine(_SmoothPause(sec));
    }

    public void SmoothPlay(float sec = 0.5f)
    {
        StartCoroutine(_SmoothPlay(sec));
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        if (!isInitDone)
            return;

        // Acts only when GameController reports play, so returning to an app whose game was not
        // playing leaves the music alone.
        if (GameController.Instance != null && GameController.Instance.isPlaying)
        {
            if (pauseStatus)
            {
                musicPlay.CallStatic<string>("onSuperpoweredPause");
            }
            else
            {
                // Resuming uses the play/pause call rather than onSuperpoweredPlay.
                musicPlay.CallStatic<string>("onSuperpoweredPlayPause");
            }
        }
    }
    
    private void OnDestroy()
    {
        if (!isInitDone)
            return;

        musicPlay.CallStatic<string>("onSuperpoweredDestroy");
    }

    /// <summary>
    /// Gets the streaming path.
    /// </summary>
    /// <returns>The streaming path.</returns>
    public static string GetStreamingPath()
    {
        string path = Application.streamingAssetsPath + "/";

        // Returns a jar:file URL into the APK's assets folder; the streamingAssetsPath value above
        // is replaced.
        path = "jar:file://" + Application.dataPath + "!/assets/";
        return path;
    }
    
    /// <summary>
    /// Gets the persistent path.
    /// </summary>
    /// <returns>The persistent path.</returns>
    public static string GetPersistentPath()
    {
        string path = Application.persistentDataPath + "/";

        path = Application.persistentDataPath + "/";

        return path;
    }

    public void CopyFile(string sourcePath, string desPath)
    {
        StartCoroutine(_CopyFile(sourcePath, desPath));
    }

    IEnumerator EditorLoadMusic(string path)
    {
        // Uri turns a local path into an absolute file URI that WWW can open.
        Uri uri = new Uri(path);

        WWW www = new WWW(uri.AbsoluteUri);
        yield return www;
        
        if (www.error != null)
        {
            Debug.Log(www.error);
            // 1 marks a failed load and 0 a loaded clip; the field starts at -1.
            loadMusicResult = 1;
        }
        else
        {
            AudioClip audioClip = www.GetAudioClip();

            if (audioClip.loadState == AudioDataLoadState.Loaded)
            {
                audioSource.clip = audioClip;
                loadMusicResult = 0;
            }
            else
            {
                loadMusicResult = 1;
            }
        }
    }

    /// <summary>
    /// Waits sec seconds, then deactivates obj.
    /// </summary>
    IEnumerator DisableObject(GameObject obj, float sec)
    {
        yield return new WaitForSeconds(sec);
        obj.SetActive(false);
    }

    IEnumerator _SmoothPause(float timer)
    {
        float orignial = GetVolume();
        float destination = 0;
        
        if (timer > 0)
        {
            var t = 0f;
            // delta comes from a single frame's deltaTime. For example, 0.02 s with a 0.5 s timer
            // gives 0.04 per frame, so the fade takes 25 frames whatever the later frame times
            // are.
            var delta = Time.deltaTime / timer;
            while (t < 1)
            {
                t += delta;
                // Each SetVolume call updates currVolume, which is why the starting value is saved
                // in orignial first.
                SetVolume(Mathf.Lerp(orignial, destination, t));
                yield return null;
            }
        }

        PauseMusic();

        // Restoring the pre-fade volume after pausing means the next play starts at the usual
        // level.
        SetVolume(orignial);
    }

    IEnumerator _SmoothPlay(float timer)
    {
        // Starts playback before the fade, so the first frames play at the old volume until the
        // loop lowers it.
        PlayMusic();

        float orignial = 0;
        // The target is the current volume, so the fade-in returns to the level set before the
        // call.
        float destination = GetVolume();
        
        if (timer > 0)
        {
            var t = 0f;
            var delta = Time.deltaTime / timer;
            while (t < 1)
            {
                t += delta;
                SetVolume(Mathf.Lerp(orignial, destination, t));
                yield return null;
            }
        }

        // Sets the final volume even when timer is 0 or less, in which case the loop is skipped.
        SetVolume(destination);
    }
    

    IEnumerator _CopyFile(string sourcePath, string desPath)
    {
        WWW www = new WWW(sourcePath);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Copy file from " + sourcePath + " to " + desPath);
            // WriteAllBytes creates or overwrites desPath with the bytes that were read, for
            // example copying a streaming asset into the persistent path.
            System.IO.File.WriteAllBytes(desPath, www.bytes);
        }
    }
}
