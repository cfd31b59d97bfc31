/*
 * Shows the card collection grid. On each activation, Refresh walks the master cards whose pic_flg
 * is 1 and creates or reuses one entry per card, keyed by the card object. It then hands each
 * entry the card and whether it is obtained. Activation also reparents the shared background parts
 * into fudda_holder, and deactivation returns them only if activation set m_UseBG.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_CardCollectionController : AUIMenuEventListener
{
	public MainUI_CardCollectionEntry EntryPrefab;
	public Transform Holder;
	public GameObject bg_holder;
	public GameObject fudda_holder;

	/// <summary>
	/// Entries persist across activations, so a new instantiation happens only for a card with no
	/// stored entry.
	/// </summary>
	Dictionary< Models.MasterData_Card, MainUI_CardCollectionEntry > EntryForCard = 
		new Dictionary< Models.MasterData_Card, MainUI_CardCollectionEntry >();

	public override UnityEngine.Coroutine Initialize()
	{		
		return StartCoroutine(Initialize_IE());
	}

	IEnumerator Initialize_IE()
	{
		yield break;
	}


	MainUI_CardCollectionEntry GenerateNewEntry()
	{
		GameObject newEntry = Instantiate<GameObject>(EntryPrefab.gameObject);
		newEntry.transform.SetParent(Holder, false);
		return newEntry.GetComponent<MainUI_CardCollectionEntry>();
	}

	public override void OnMenuActivate()
	{
		Refresh();
		base.OnMenuActivate();
		m_UseBG = true;
		SimpleSingleton<MainSceneBGController>.GetInstance.SetFuddaParents (fudda_holder.transform);
	}

	public override void OnLoseFocus ()
	{
		base.OnLoseFocus ();
		SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;	// タップをできるようにしてもらう
	}

	public override void OnMenuDeactivate()
	{
		base.OnMenuDeactivate();
		if ( m_UseBG )
			SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts ();
		m_UseBG = false;
	}

	void Refresh()
	{
		var cards = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.Cards.FindAll( (Models.MasterData_Card x) => { return x.pic_flg==1; } );

		for (int i = 0; i < cards.Count; ++i)
		{
			MainUI_CardCollectionEntry entry = null;
			bool isEntryExist = EntryForCard.TryGetValue(cards[i], out entry);
			if (!isEntryExist || entry == null)
			{
				entry = GenerateNewEntry();
				EntryForCard.Add(cards[i], entry);
			}

			// Entry Initialize skips redrawing when neither card nor obtained flag changed, so
			// repeated activations do not reload portraits.
			entry.Initialize(cards[i], cards[i].IsObtained);
			entry.gameObject.SetActive(true);
		}
	}

	public void OnTap_Help()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_CARDCOLLECTION_HELP, 
			Localization.Get("WebView_Title_Help"), false);
	}

}
