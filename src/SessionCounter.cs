using System;
using UnityEngine;

/// <summary>
/// Counts the sessions: one when the app is launched and one on each return from a pause. Its object
/// lives for the whole run, so a scene reload (whose new SessionCounter removes itself) counts nothing.
/// </summary>
public class SessionCounter : MonoBehaviour
{
    private const string SessionCountKey = "SessionCount";

    private static SessionCounter instance;

    public static event Action OnSessionCountChanged;

    public static int SessionCount
    {
        get { return PlayerPrefs.GetInt(SessionCountKey, 0); }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            NewSession();
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            NewSession();
        }
    }

    private void NewSession()
    {
        PlayerPrefs.SetInt(SessionCountKey, SessionCount + 1);
        PlayerPrefs.Save();
        if (OnSessionCountChanged != null)
        {
            OnSessionCountChanged();
        }
    }
}
