/*
 * Sub-mission result row that adds nothing to BattleResultEntry.
 */
using UnityEngine;
using Models;

public class SubMissionResultEntry : BattleResultEntry {
}
