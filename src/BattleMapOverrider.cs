using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug helper placed in a battle scene: in debug builds its map names replace the quest's maps.
/// </summary>
public class BattleMapOverrider : MonoBehaviour
{
    public List<string> BattleMapNames = new List<string>();
}
