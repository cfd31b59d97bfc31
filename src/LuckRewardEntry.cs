/*
 * Declares a BattleResultEntry subtype that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;
using Models;

public class LuckRewardEntry : BattleResultEntry
{
}
