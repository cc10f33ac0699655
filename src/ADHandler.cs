/*
 * Singleton MonoBehaviour that reacts to rewarded-video callbacks. A finished video hides the
 * loading screen, resumes the game and clears isShowingAd. A successful reward either continues
 * the game through the second-chance menu or credits coins to the store inventory. pauseGame and
 * resumeGame pair up around playback: the first mutes the audio listener, and the second hands
 * sound back to the audio handler's options.
 */
using UnityEngine;
using Soomla.Store;

public class ADHandler : MonoBehaviour
{


    public const string secondLifeZoneID = "YOUR_SECOND_LIFE_ZONE_ID";
    public const string storeZoneID = "YOUR_STORE_ZONE_ID";

    /// <summary>
    /// Assigned in Awake, so other scripts can reach it only after this object has awoken.
    /// </summary>
    public static ADHandler Instance;

    void Awake()
    {
        ADHandler.Instance = this;
    }

    // Use this for initialization
    void Start()
    {

        Initialize();
    }

    public bool isShowingAd = false;

    public void Initialize()
    {
    }

    public bool isV4VCAvailable(string zoneID)
    {
        return false;
    }

    public void PlayV4VCAd(string zoneID, bool prePopup = false, bool postPopup = false)
    {
        CcClass.post_show_video(1, 500);
    }

    void OnVideoFinished(bool ad_was_shown)
    {
        UIHandler.Instance.setVisibleLoadingScreen(false);

        Debug.Log("On Video Finished -> ad was shown: " + ad_was_shown);
        resumeGame();

        isShowingAd = false;
    }

    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);

            // The reward name is matched by substring and SecondLife is tested first, so a name
            // containing both words continues the game and grants no coins.
            if (name.Contains("SecondLife"))
            {
                SecondChanceMenu.Instance.continueGame();
            }
            else if (name.Contains("Coins"))
            {
                StoreInventory.GiveItem("hexatized_currency", amount);
                NotificationPopUp.Instance.showText("20 coins earned", 3f);
                AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.HEXCOIN);
            }
            else
            {
                Debug.LogError("unknown name in V4VCResult");
            }
        }
        else
        {
            Debug.LogWarning("V4VC FAILED!");
        }
    }

    void pauseGame()
    {
        // Setting the global listener volume to zero silences all audio; resumeGame leaves
        // restoring sound to checkSoundOptions.
        AudioListener.volume = 0;
        UIHandler.Instance.pauseGame();
    }

    void resumeGame()
    {
        AudioHandler.Instance.checkSoundOptions();
        UIHandler.Instance.resumeGame();
    }
}
