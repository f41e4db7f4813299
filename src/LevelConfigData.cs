using System;
using System.Collections.Generic;

/// <summary>
/// Remote elimination rounds config: one entry per round, read by GameManager.UpdateRemoteConfig
/// into GameConfigs.levelConfigList. The rounds come from the remote value or the scene's default.
/// </summary>
[Serializable]
public class LevelConfigData
{
    public List<GameManager.LevelConfig> levelConfigList = new List<GameManager.LevelConfig>();
}
