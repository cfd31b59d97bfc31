/// <summary>
/// The spawning of a player's deck; yield it to wait for the deck.
/// </summary>
public class PlayerDeckLoadOperation : System.Collections.IEnumerator
{
    private readonly PlayerDeck deck;

    public PlayerDeckLoadOperation(PlayerDeck deck)
    {
        this.deck = deck;
    }

    public object Current { get { return null; } }

    public bool MoveNext()
    {
        return !deck.Players.TrueForAll(x => x.Loader.IsEntityControllerLoaded);
    }

    public void Reset()
    {
    }

    public PlayerDeck GetResult()
    {
        return deck;
    }
}
