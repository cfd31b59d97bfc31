using System.Collections.Generic;

/// <summary>
/// Which cards or gadgets a list shows: the chosen rarities and elements, or all when none is chosen.
/// </summary>
public class CardInventory_Filter
{
    public List<int> Rarities = new List<int>();

    public List<ApiConstants.CardElements> Elements = new List<ApiConstants.CardElements>();

    public bool FilterPredicate(UICardEntry entry)
    {
        return entry.CharacterModel == null || (Match(Rarities, entry.CharacterModel.Card.rarity_id) && (Elements.Count == 0 || Elements.Contains(entry.CharacterModel.Element)));
    }

    public bool FilterPredicate(UIGadgetEntry entry)
    {
        return entry.GadgetModel == null || Match(Rarities, entry.GadgetModel.Gadget.rarity_id);
    }

    private static bool Match(List<int> chosen, int value)
    {
        return chosen.Count == 0 || chosen.Contains(value);
    }
}
