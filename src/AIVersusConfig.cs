using System;

/// <summary>
/// Remote head-to-head AI and score adjustment config; the short field names are the remote
/// JSON's keys, read by GameManager.UpdateRemoteConfig. The field initializers are GameConfigs'
/// defaults.
/// </summary>
[Serializable]
public class AIVersusConfig
{
    public float vsAILowLiMi = 1.6f;
    public float vsAILowLiMa = 1.85f;
    public float vsAIHiLiMi = 2.1f;
    public float vsAIHiLiMa = 2.6f;
    public int toVsLeToReMaAI = 15;
    public int vsAIIncStLe = 20;
    public bool ASInVsMo = true;
    public float ASTi1Ra = 0.75f;
    public float ASTi2Ra = 0.4f;
    public int ASTi1MaLe = 20;
    public int ASTi1Li = 5000;
    public int ASTi1Sc = -5000;
    public int ASTi2Li = 10000;
    public int ASTi2MiSc = -5000;
    public int ASTi2MaSc = 5000;
    public int noASMi = -5000;
    public int noASMa = 5000;
}
