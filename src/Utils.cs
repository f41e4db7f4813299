/*
 * Each of four button methods opens its page address, set in the Inspector, through
 * Application.OpenURL; Awake keeps the first copy reachable through the static Instance.
 */
using UnityEngine;

/// <summary>
/// Opens the game's social network pages; the addresses are set in the scene.
/// </summary>
public class Utils : MonoBehaviour
{
    public static Utils Instance;

    public string facebookPageUrl;
    public string twitterPageUrl;
    public string youtubePageUrl;
    public string instagramPageUrl;

    private void Awake()
    {
        // A second copy removes only this component with Destroy(this); its GameObject stays.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL(facebookPageUrl);
    }

    public void OpenTwitterPage()
    {
        Application.OpenURL(twitterPageUrl);
    }

    public void OpenYoutubePage()
    {
        Application.OpenURL(youtubePageUrl);
    }

    public void OpenInstagramPage()
    {
        Application.OpenURL(instagramPageUrl);
    }
}
