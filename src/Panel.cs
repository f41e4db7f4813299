using UnityEngine;

/// <summary>
/// Base of every screen and popup UIManager shows; the Screenshot, ConnectionLost, LockUI and Empty
/// panels are plain Panels.
/// </summary>
public class Panel : MonoBehaviour
{
    public enum Type
    {
        None,
        Main,
        Game,
        TimeOut,
        Tutorial,
        Rate,
        Revive,
        Screenshot,
        Skins,
        SkinUnlock,
        ConnectionLost,
        LockUI,
        Empty,
        First,
        OfferSkin,
        SelectModeSelect,
        StartBigger
    }

    public Type panelType;
    public bool isAlwaysPopup;
    [HideInInspector] public bool isCurrentlyPopup;
    public GameObject filterImage;
}
