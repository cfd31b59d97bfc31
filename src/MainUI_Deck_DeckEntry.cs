/*
 * Holds a deck's row of character entries, re-raising their slot taps with itself added and
 * showing m_DeckStateText while the first character has no main card. Awake subscribes to each
 * entry's events, so the Characters list must be filled before then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Models;

public class MainUI_Deck_DeckEntry : MonoBehaviour
{
    public UserDeck UserDeck { get; private set; }

    public Text m_DeckStateText;

    public List<MainUI_Deck_CharacterEntry> Characters = new List<MainUI_Deck_CharacterEntry>();

    public event System.Action<MainUI_Deck_DeckEntry, MainUI_Deck_CharacterEntry, int> OnTap_CardFrame;

    void Awake()
    {
        createCharacterEntries();
    }

    public void OnMenu_FocusChange(bool hasFocus)
    {
        for(int i=0; i<Characters.Count; i++)
        {
            Characters[i].OnMenu_FocusChange(hasFocus);
        }
    }

	private void createCharacterEntries() {
		for(int i=0; i<Characters.Count; i++) {
			Characters[i].OnTap_CardSlot += OnTap_CharacterCardSlot;
            Characters[i].CheckDeckSet += CheckDeckSet;
		}
	}

	private void OnTap_CharacterCardSlot(MainUI_Deck_CharacterEntry characterEntry, int cardSlotIndex) {
		if (OnTap_CardFrame != null)
			OnTap_CardFrame(this, characterEntry, cardSlotIndex);
    }

    private void CheckDeckSet()
    {
        // Needs at least one entry in Characters; nothing changes while the first entry has no
        // deck character.
        if (Characters != null && Characters[0].UserDeckCharacter!=null)
        {
            m_DeckStateText.enabled = !Characters[0].IsMainCardSet;
        }
    }

    public void Initialize(UserDeck userDeck)
    {
        UserDeck = userDeck;

        // Entries past the deck's character count are cleared; for example, two deck characters
        // and three entries clear the third.
        for(int i=0; i<Characters.Count; i++)
        {
            if(userDeck.DeckCharacters.Count > i)
            {
                Characters[i].Initialize(userDeck.DeckCharacters[i]);
            }
            else
            {
                Characters[i].Clear();
            }
        }
        CheckDeckSet();
    }

    public void Clear()
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            Characters[i].Clear();
        }
    }
}
