/*
 * Builds one PlayerDeck object for a spawn index and adds one EntityContainer for each character
 * of the battle deck. It loads and places each one, then returns an operation that a coroutine
 * yields until every entity controller has loaded.
 */
using Models;
using UnityEngine;

/// <summary>
/// Spawns a player's battle deck as a PlayerDeck of hero entities and preloads their skill cut-ins.
/// </summary>
public class PlayerLoader : SimpleSingleton<PlayerLoader>
{
    public PlayerDeckLoadOperation SpawnDeck(CurrentBattleDeck battleDeck, int spawnIndex)
    {
        PlayerDeck deck = new GameObject("PlayerDeck_" + spawnIndex).AddComponent<PlayerDeck>();
        deck.PlayerInfoModel = battleDeck.PlayerOwner;
        foreach (BattleCharacterModel character in battleDeck.Characters)
        {
            AEntityContainer container = new GameObject(character.name).AddComponent<EntityContainer>();
            container.SetFaction(AEntityContainer.Factions.Heroes);
            container.Loader.LoadEntity(character);
            container.Input.SetAsPlayer();
            // The first container added becomes the active hero, and later ones are deactivated as
            // waiting partners.
            deck.AddPlayer(container);
            // Decks stand 2 units apart on x, so spawn index 3 puts all its heroes at (6, 0, 0).
            container.Entity.WarpToPosition(new Vector3(2f * spawnIndex, 0f, 0f), Vector3.forward);
            BattleCutInManager.GetInstance.CutIn_Skill.PreloadForEntity(container.Entity);
        }
        return new PlayerDeckLoadOperation(deck);
    }

    public int GetSpawnPointIndex(PhotonPlayer player)
    {
        return PhotonNetwork.playerList.Length;
    }
}
