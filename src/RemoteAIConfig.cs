using System;

/// <summary>
/// Where GameManager finds this config: the remote settings key, and the encoded default JSON
/// (set in the scene) used when the key is absent or empty.
/// </summary>
[Serializable]
public class RemoteAIConfig
{
    public string remoteSettingsKey;
    public string defaultSettings;
}
