using UnityEngine;

/// <summary>
/// Holds the remote config data GameManager reads. Each setter decodes an encoded JSON string
/// (remote settings value or the scene's default) into its data; a string holding no JSON
/// (empty) leaves the data as it was, starting from the classes' defaults.
/// </summary>
public class RemoteConfigManager
{
    public GameConfig gameConfigData = new GameConfig();
    public AIConfig AIConfigData = new AIConfig();
    public AIVersusConfig AIVersusConfigData = new AIVersusConfig();
    public LevelConfigData levelConfigData = new LevelConfigData();

    public string GameConfigEncryptedString
    {
        set { gameConfigData = Read(value, gameConfigData); }
    }

    public string AIConfigEncryptedString
    {
        set { AIConfigData = Read(value, AIConfigData); }
    }

    public string AIVersusConfigEncryptedString
    {
        set { AIVersusConfigData = Read(value, AIVersusConfigData); }
    }

    public string LevelConfigEncryptedString
    {
        set { levelConfigData = Read(value, levelConfigData); }
    }

    private static T Read<T>(string encryptedString, T current) where T : class
    {
        if (string.IsNullOrEmpty(encryptedString))
        {
            return current;
        }
        T data = JsonUtility.FromJson<T>(Helper.Decrypt(encryptedString));
        return data ?? current;
    }
}
