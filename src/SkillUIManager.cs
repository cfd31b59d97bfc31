/*
 * Keeps one SkillUISet per entity under a holder transform and shows only the set for the local
 * player's current entity. Sets are created as PlayerManager reports new local decks and swapped
 * when the local player switches entity. Those subscriptions are added in OnEnable and removed in
 * OnDisable if PlayerManager still exists. A separate coroutine shows a chain-change button until
 * the active player's skill command ends, provided the inactive teammate could follow up;
 * OnTap_SkillChain triggers the change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillUIManager : MonoBehaviour
{
    public SkillUISet SkillUISetPrefab;
    public Transform SkillUISetHolder;

    public UITweener ChainChangeContainer;
    public Button ChainChangeButton;
    public Animator SkillChainAnimator;

    private const string STATE_WaitForPush = "combobutton";
    private const string STATE_Pushed = "combobutton_push";

    public SkillUISet CurrentSkillSet { get; private set; }
    private Dictionary<EntityController, SkillUISet> SkillSetForEntities = new Dictionary<EntityController, SkillUISet>();

    private void OnEnable()
    {
        // The chain-change panel starts hidden and rewound, so a later PlayForward animates it in
        // from its start pose.
        ChainChangeContainer.ResetToBeginning();
        ChainChangeContainer.gameObject.SetActive(false);

        SimpleSingleton<PlayerManager>.GetInstance.OnAddLocalPlayerDeck += OnAddLocalPlayer;
        SimpleSingleton<PlayerManager>.GetInstance.OnSwitchMyEntity += OnSwitchMyPlayer;
    }

    private void OnDisable()
    {
        if (ASingleton<PlayerManager>.HasInstance())
        {
            SimpleSingleton<PlayerManager>.GetInstance.OnAddLocalPlayerDeck -= OnAddLocalPlayer;
            SimpleSingleton<PlayerManager>.GetInstance.OnSwitchMyEntity -= OnSwitchMyPlayer;
        }
    }

    public void Initialize(EntityController entity)
    {
        // Repeated calls for an entity already in the map do nothing, so a deck reported twice
        // does not duplicate buttons.
        if (!SkillSetForEntities.ContainsKey(entity))
        {
            var newSetGo = Instantiate(SkillUISetPrefab.gameObject);
            newSetGo.transform.SetParent(SkillUISetHolder, false);
            var newSetController = newSetGo.GetComponent<SkillUISet>();
            newSetController.Initialize(entity);

            SkillSetForEntities.Add(entity, newSetController);

            // A new set becomes current here only when it belongs to the local player's entity.
            // Other sets stay inactive until SetMainEntity picks them.
            if(SimpleSingleton<PlayerManager>.GetInstance.MyPlayer != null
            && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == entity)
            {
                SetMainEntity(entity);                
            }
        }
    }

    public void SetMainEntity(EntityController entity)
    {
        SkillUISet skillSet = null;
        // Unknown entities, null sets and the set already shown are ignored, so the current set is
        // hidden only when a different one replaces it.
        if (SkillSetForEntities.TryGetValue(entity, out skillSet) && skillSet != null && skillSet != CurrentSkillSet)
        {
            if (CurrentSkillSet != null)
            {
                CurrentSkillSet.SetActive(false);
            }
            CurrentSkillSet = skillSet;
            CurrentSkillSet.SetActive(true);
        }
    }

    private void OnAddLocalPlayer(PlayerDeck newLocalDeck)
    {
        for(int i = 0; i < newLocalDeck.Players.Count; i++)
        {
            Initialize(newLocalDeck.Players[i].Entity);
        }
    }

    private void OnSwitchMyPlayer(AEntityContainer myPlayer)
    {
        if(myPlayer != null)
        {
            SetMainEntity(myPlayer.Entity);
        }
    }

    public void DisplayChainChange()
    {
        StartCoroutine(DisplayChainChange_IE());
    }

    IEnumerator DisplayChainChange_IE()
    {
        // Each guard ends the coroutine without showing the button. The guards are: no living
        // inactive teammate, a teammate whose first active skill lacks SP, locked skills, or no
        // valid active player.
        var inactivePlayer = SimpleSingleton<PlayerManager>.GetInstance.MyDeck.GetInactivePlayer();
        if(inactivePlayer == null || inactivePlayer.Entity.DeathController.IsDead)
        {
            yield break;
        }

        if(!inactivePlayer.Entity.SkillController.ActiveSkillList[0].HasEnoughSP)
        {
            yield break;
        }

        if (!inactivePlayer.Entity.AbilityController.CanUseSkill)
        {
            yield break;
        }

        if (SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer == null || 
            !SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.IsValid())
        {
            yield break;
        }

        ChainChangeContainer.gameObject.SetActive(true);
        SkillChainAnimator.Play(STATE_WaitForPush);
        ChainChangeButton.interactable = true;

        ChainChangeContainer.PlayForward();

        // First waits for the active player to start a command, then waits while that command is a
        // skill. A missing player or input ends either wait early.
        while(SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer != null &&
               SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Input.Input != null &&
               SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Input.Input.CommandController.CurrentCommand == null)
        {
            yield return null;
        }

        while (SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer != null &&
               SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Input.Input != null &&
               SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Input.Input.CommandController.CurrentCommand != null && 
               SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayer.Input.Input.CommandController.CurrentCommand.playerAction == EntityCommandController.PlayerActions.Skill)
        {
            yield return null;
        }

        ChainChangeContainer.PlayReverse();

        // Waiting for the tween's duration lets the reverse animation finish before the panel is
        // deactivated.
        yield return new WaitForSeconds(ChainChangeContainer.duration);

        ChainChangeContainer.gameObject.SetActive(false);

        yield break;
    }

    public void OnTap_SkillChain()
    {
        // The button is disabled straight away, so further taps during the pushed animation do not
        // request another chain change.
        SimpleSingleton<PlayerManager>.GetInstance.MyDeck.DoChainChange();
        ChainChangeButton.interactable = false;
        SkillChainAnimator.Play(STATE_Pushed);
    }
}
