/*
 * Both public Compare methods pull the same keys out of a card or gadget entry and pass them to
 * one private comparer, so both lists share the sort keys and the id tie-break. A gadget passes 0
 * as both elements, so sorting gadgets by Element leaves only the id order.
 */
using Models;

/// <summary>
/// The order of a card or gadget list: by a key, then by id, highest first unless Ascending.
/// </summary>
public class CardInventory_Sort
{
    public enum SortTypes
    {
        Obtained,
        Level,
        Rarity,
        Element,
        HP,
        ATK
    }

    public SortTypes SortType = SortTypes.Obtained;

    public bool Ascending;

    public int Compare(UICardEntry a, UICardEntry b)
    {
        return Compare(a.Card, b.Card, a.Card.id, b.Card.id, (int)a.Card.Element, (int)b.Card.Element, a.Card.Card.rarity_id, b.Card.Card.rarity_id);
    }

    public int Compare(UIGadgetEntry a, UIGadgetEntry b)
    {
        return Compare(a.Gadget, b.Gadget, a.Gadget.id, b.Gadget.id, 0, 0, a.Gadget.Gadget.rarity_id, b.Gadget.Gadget.rarity_id);
    }

    private int Compare(AEntityData_Leveled a, AEntityData_Leveled b, int idA, int idB, int elementA, int elementB, int rarityA, int rarityB)
    {
        // Obtained has no case, so result stays 0 and the order comes from the id alone.
        int result = 0;
        switch (SortType)
        {
            case SortTypes.Level: result = a.level.CompareTo(b.level); break;
            case SortTypes.Rarity: result = rarityA.CompareTo(rarityB); break;
            // The operands are swapped here. With elementA = 1 and elementB = 2 this gives 1,
            // which the default descending flip turns into -1, so lower element values come first
            // while the other keys put the highest first.
            case SortTypes.Element: result = elementB.CompareTo(elementA); break;
            case SortTypes.HP: result = a.hp.CompareTo(b.hp); break;
            case SortTypes.ATK: result = a.atk.CompareTo(b.atk); break;
        }
        if (result == 0)
        {
            result = idA.CompareTo(idB);
        }
        return Ascending ? result : -result;
    }
}
