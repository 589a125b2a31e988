using System;

/// <summary>
/// 配置: Guide "1" shows the first guide; superBox is the super supply interval in whole seconds.
/// </summary>
[Serializable]
public class WaterParkMessage
{
    public string Guide;
    public string superBox;
}
