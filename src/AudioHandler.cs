/*
 * Plays all game audio through AudioSources that it adds to its own GameObject. One looping source
 * is shared by the theme and danger music, one source plays one-shot event sounds, and a pool of
 * twenty sources takes turns playing bubble pop, spawn and special-mode sounds. Other code reaches
 * it through the static Instance and calls play and stop with a SOUNDTYPE. The sources are created
 * by Start or by the first play call, whichever comes first. Fades run as coroutines on the loop
 * source and share the fadingOut flag, and StopAllCoroutines in play cancels any running fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioHandler : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so it is ready for other components' Start methods; a second instance would
    /// replace the first.
    /// </summary>
    public static AudioHandler Instance;
    public enum SOUNDTYPE { POP, SPAWN, CONNECT, THEME, BACKGROUND, CLEAR, DANGER, HEXCOIN, SPECIALMODE }

    private bool isInitialized = false;
    private AudioSource loopSource;


    private AudioSource eventSource;

    private List<AudioSource> bubbleSources = new List<AudioSource>();
    /// <summary>
    /// Index of the pool source used last; the next bubble or special-mode sound takes the
    /// following one, wrapping from 19 back to 0.
    /// </summary>
    private int lastActivatedPopSource;


    public List<AudioClip> popSounds = new List<AudioClip>();
    public List<AudioClip> connectSounds = new List<AudioClip>();
    public List<AudioClip> spawnSounds = new List<AudioClip>();
    public AudioClip theme;
    public AudioClip clearSound;
    public AudioClip dangerSound;
    public AudioClip bombSound;
    public AudioClip hexCoin;
    public AudioClip specialmode;
    /// <summary>
    /// The two most recent pop clips are excluded from the next random pick, so with three or more
    /// pop clips no clip repeats within three pops.
    /// </summary>
    private AudioClip lastPopSound;
    private AudioClip preLastPopSound;

    /// <summary>
    /// Limits bubble sounds to one per frame; LateUpdate clears it after all Update calls.
    /// </summary>
    private bool startedBubbleSoundThisFrame;

    /// <summary>
    /// True while fade lowers the loop source to silence; play uses it to revive a theme or danger
    /// clip that is still audible but on its way out.
    /// </summary>
    private bool fadingOut = false;
    /// <summary>
    /// Remembers whether sound was on at the last option check, so checkSoundOptions starts the
    /// theme only when sound goes from off to on.
    /// </summary>
    private bool audioActive = true;



    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!isInitialized)
        {
            init();
        }
    }

    /// <summary>
    /// Creates all sources and must run before any stop call; play runs it itself, but stop does
    /// not. It expects popSounds to hold at least two clips, because it seeds the pop history from
    /// the first two.
    /// </summary>
    void init()
    {
        loopSource = gameObject.AddComponent<AudioSource>();
        eventSource = gameObject.AddComponent<AudioSource>();

        loopSource.loop = true;
        loopSource.playOnAwake = false;


        eventSource.loop = false;
        eventSource.playOnAwake = false;

        for (int i = 0; i < 20; i++)
        {
            bubbleSources.Add(gameObject.AddComponent<AudioSource>());
            bubbleSources[i].loop = false;
            bubbleSources[i].playOnAwake = false;
        }

        // Applies the saved sound setting at once, so a muted game stays silent from the start.
        checkSoundOptions();

        isInitialized = true;

        lastPopSound = popSounds[0];

        preLastPopSound = popSounds[1];
    }



    public void checkSoundOptions()
    {
        // The "sound" preference defaults to 1, so sound is on until it is set to 0. Muting uses
        // AudioListener volume and pause, which silence every source at once without touching
        // their clips.
        if (PlayerPrefs.GetInt("sound", 1) == 0)
        {
            audioActive = false;
            AudioListener.volume = 0;
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            // The inGame check keeps the theme from starting when sound is switched back on during
            // play.
            if (!audioActive && !UIHandler.Instance.inGame)
            {
                play(SOUNDTYPE.THEME);
            }
            audioActive = true;
        }
    }

    public void audioSettingsChanged()
    {
        checkSoundOptions();
    }

    public void play(SOUNDTYPE type, BubbleColor color = BubbleColor.auto)
    {
        if (!isInitialized)
        {
            init();
        }

        switch (type)
        {
            case SOUNDTYPE.THEME:
                // An audible theme keeps playing untouched; a theme that is fading out falls
                // through and is brought back.
                if (loopSource.isPlaying && loopSource.clip == theme && !fadingOut)
                {
                    return;
                }

                // Cancels any running fade, so it cannot lower or stop the source after it is set
                // to full volume below.
                StopAllCoroutines();
                loopSource.volume = 1f;

                // With no fade running and another clip set, the theme starts from the beginning.
                // During a fade, Play is called only if the source has stopped, so a theme that
                // was fading out carries on from its current position at full volume.
                if (!fadingOut && loopSource.clip != theme)
                {
                    loopSource.clip = theme;
                    loopSource.Play();
                }
                else
                {
                    loopSource.clip = theme;
                    if (!loopSource.isPlaying)
                    {
                        loopSource.Play();
                    }
                }
                fadingOut = false;
                // Entering the theme silences all pool sources and the clear sound.
                this.stop(SOUNDTYPE.POP);
                this.stop(SOUNDTYPE.CLEAR);
                break;
            case SOUNDTYPE.CLEAR:
                eventSource.clip = clearSound;
                eventSource.volume = 0.38f;
                eventSource.Play();
                break;
            case SOUNDTYPE.POP:
                {
                    playBubbleSound(type, color);
                }
                break;
            case SOUNDTYPE.SPAWN:
                {
                    playBubbleSound(type, color);
                }
                break;
            case SOUNDTYPE.DANGER:
                if (loopSource.isPlaying && loopSource.clip == dangerSound && !fadingOut)
                {
                    return;
                }

                StopAllCoroutines();
                fadingOut = false;
                loopSource.clip = dangerSound;
                // Danger replaces whatever the loop source plays and rises from 0 to full volume
                // over 0.1 seconds.
                loopSource.volume = 0f;
                loopSource.Play();
                StartCoroutine(fade(loopSource, 0.1f, 1f, true));
                break;
            case SOUNDTYPE.HEXCOIN:
                eventSource.volume = 1f;
                eventSource.clip = hexCoin;
                eventSource.Play();
                break;
            case SOUNDTYPE.SPECIALMODE:
                {
                    // Special mode takes the next pool source directly, bypassing the
                    // once-per-frame limit and the pop history.
                    lastActivatedPopSource = (lastActivatedPopSource + 1) % bubbleSources.Count;
                    bubbleSources[lastActivatedPopSource].volume = 0.8f;
                    bubbleSources[lastActivatedPopSource].clip = specialmode;
                    bubbleSources[lastActivatedPopSource].Play();
                    break;
                }

        }
    }

    public void stop(SOUNDTYPE type)
    {
        switch (type)
        {
            case SOUNDTYPE.THEME:

                // Each case fades only while the loop source still plays that clip, so stopping
                // danger leaves alone a theme that has replaced it.
                if (loopSource.isPlaying && loopSource.clip == theme)
                {
                    StartCoroutine(fade(loopSource, 2f, 0f, false));
                }
                break;
            case SOUNDTYPE.DANGER:
                if (loopSource.isPlaying && loopSource.clip == dangerSound)
                {
                    StartCoroutine(fade(loopSource, 1.5f, 0f, false));
                }
                break;
            case SOUNDTYPE.CLEAR:

                eventSource.Stop();
                break;
            case SOUNDTYPE.POP:

                // Pop, connect and spawn share the pool, so stopping any of them stops every pool
                // source, special-mode sounds included.
                stopBubbleSources();

                break;
            case SOUNDTYPE.CONNECT:

                stopBubbleSources();

                break;
            case SOUNDTYPE.SPAWN:

                stopBubbleSources();

                break;
        }
    }

    private void stopBubbleSources()
    {
        foreach (AudioSource source in bubbleSources)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Fades the current clip out from its present volume, then switches to song and fades it in to
    /// targetVolume.
    /// </summary>
    IEnumerator fadeOutIn(AudioSource source, float durationOut, float durationIn, float targetVolume, AudioClip song)
    {
        float startFade = Time.unscaledTime;
        float startVolume = source.volume;

        fadingOut = true;
        while (Time.unscaledTime - startFade < durationOut)
        {
            source.volume = startVolume * (1f - ((Time.unscaledTime - startFade) / durationOut));
            yield return null;
        }

        fadingOut = false;
        source.Stop();
        source.volume = 0f;
        source.clip = song;
        source.Play();
        startFade = Time.unscaledTime;

        while (Time.unscaledTime - startFade < durationIn)
        {
            source.volume = ((Time.unscaledTime - startFade) / durationIn) * targetVolume;
            yield return null;
        }

        source.volume = targetVolume;
    }

    /// <summary>
    /// On fade-out, targetVolume is not read: volume falls linearly from 1 to 0, so a 2-second fade
    /// is at 0.75 after 0.5 seconds. Fade-in rises from 0 to targetVolume. Unscaled time keeps
    /// fades running while timeScale is 0.
    /// </summary>
    IEnumerator fade(AudioSource source, float duration, float targetVolume, bool fadeIn)
    {
        float startFade = Time.unscaledTime;
        if (!fadeIn)
        {
            fadingOut = true;
            while (Time.unscaledTime - startFade < duration)
            {
                source.volume = 1f - ((Time.unscaledTime - startFade) / duration);
                yield return null;
            }
            fadingOut = false;
            // The source is stopped and reset to volume 1, so a later Play without its own fade is
            // heard at full level.
            source.Stop();
            source.volume = 1f;
        }
        else
        {
            while (Time.unscaledTime - startFade < duration)
            {
                source.volume = ((Time.unscaledTime - startFade) / duration) * targetVolume;
                yield return null;
            }
            source.volume = targetVolume;
        }
    }

    /// <summary>
    /// Chooses a random sound from the type collection and attaches it to an AudioSource, which is then activated
    /// </summary>
    private void playBubbleSound(SOUNDTYPE type, BubbleColor color)
    {
        if (startedBubbleSoundThisFrame)
            return;

        // The pool advances round-robin: with 20 sources and last index 19, the next is (19 + 1) %
        // 20 = 0. A new sound therefore only cuts off one started 20 plays earlier.
        int sourceIndex = (lastActivatedPopSource + 1) % bubbleSources.Count;
        AudioClip targetClip = null;

        switch (type)
        {
            case SOUNDTYPE.POP:
                if (popSounds.Count == 0)
                {
                    return;
                }

                List<AudioClip> availableClips = new List<AudioClip>();
                availableClips.AddRange(popSounds);
                availableClips.Remove(lastPopSound);
                availableClips.Remove(preLastPopSound);

                // Bomb bubbles always use bombSound and leave the pop history unchanged.
                if (color == BubbleColor.bomb)
                {
                    targetClip = bombSound;
                }
                else
                {
                    // Random.Range with int arguments excludes the upper bound. If popSounds holds
                    // only the two recent clips, the older of them is played.
                    targetClip = availableClips.Count > 0 ? availableClips[Random.Range(0, availableClips.Count)] : preLastPopSound;
                    preLastPopSound = lastPopSound;
                    lastPopSound = targetClip;
                }

                bubbleSources[sourceIndex].volume = 0.25f;
                break;
            case SOUNDTYPE.SPAWN:
                if (spawnSounds.Count > 0)
                {
                    targetClip = spawnSounds[Random.Range(0, spawnSounds.Count)];
                }
                else
                {
                    return;
                }
                bubbleSources[sourceIndex].volume = 0.10f;
                break;
            // Any other type picks a random connect clip at volume 0.6.
            default:
                if (connectSounds.Count == 0)
                {
                    return;
                }

                targetClip = connectSounds[Random.Range(0, connectSounds.Count)];

                bubbleSources[sourceIndex].volume = 0.6f;
                break;
        }

        bubbleSources[sourceIndex].clip = targetClip;
        bubbleSources[sourceIndex].Play();
        lastActivatedPopSource = sourceIndex;
        // Set only when a clip actually plays, so an early return for an empty list does not block
        // other bubble sounds in the same frame.
        startedBubbleSoundThisFrame = true;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the next frame can again start one
    /// bubble sound.
    /// </summary>
    void LateUpdate()
    {
        startedBubbleSoundThisFrame = false;
    }
}
