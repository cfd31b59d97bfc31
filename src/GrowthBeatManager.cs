using System.Collections.Generic;

/// <summary>
/// Push and analytics service. The game only hands it segment keys, which are kept here.
/// </summary>
public class GrowthBeatManager : MonoSingleton<GrowthBeatManager>
{
    public readonly Dictionary<string, string> SegmentKeys = new Dictionary<string, string>();

    public void SetSegmentKey(string key, string value)
    {
        SegmentKeys[key] = value;
    }
}
