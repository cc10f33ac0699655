/*
 * Mirrors the "sound" and "vibation" PlayerPrefs integers into pairs of on/off toggles at Start.
 * Both values default to 1, meaning on. The toggle callbacks write the values back, and a sound
 * change also tells AudioHandler to apply it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    public static OptionsMenu Instance;
    public Toggle soundOn, soundOff, vibrationOn, vibrationOff;
    public GameObject facebook, playGames;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Each setting has two toggles that are always set to opposite states.
        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            soundOn.isOn = true;
            soundOff.isOn = false;
        }
        else
        {
            soundOn.isOn = false;
            soundOff.isOn = true;
        }
        if (PlayerPrefs.GetInt("vibation", 1) == 1)
        {
            vibrationOn.isOn = true;
            vibrationOff.isOn = false;
        }
        else
        {
            vibrationOn.isOn = false;
            vibrationOff.isOn = true;
        }

        checkLoggedInStatus();
    }

    public void checkLoggedInStatus()
    {
        // Both social buttons are hidden without checking any login state.
        facebook.SetActive(false);
        playGames.SetActive(false);
    }

    public void onSoundStateChanged(bool active)
    {
        PlayerPrefs.SetInt("sound", active ? 1 : 0);
        AudioHandler.Instance.audioSettingsChanged();
    }

    public void onVibrationStateChanged(bool active)
    {
        // The vibration setting is only stored here, with no other component notified.
        PlayerPrefs.SetInt("vibation", active ? 1 : 0);
    }
}
