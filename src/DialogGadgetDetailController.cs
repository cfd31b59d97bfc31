/*
 * Shows a detail dialog for one gadget: the header, stats, experience gauge, rarity textures,
 * illustration, skills and favorite toggle. All Open overloads funnel into Open_IE, which runs on
 * the DialogManager singleton. Open_IE holds the loading icon and IsLoading for the whole fill,
 * then opens the dialog and can play a rarity-based reveal animation. The Gadget field caches the
 * shown model, so reopening with the same object skips the text and texture reload, while the
 * specific-skill section is rebuilt every time. A tap hides the foreground UI through the tweener;
 * CloseOrShowUI and escape restore it first and close on the next press.
 */
using Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogGadgetDetailController : ADialog
{
    public Animator Animator;

    /// <summary>
    /// Model currently shown. Open_IE compares it by reference to skip refilling when the same
    /// object is opened again, and Clear resets it to null.
    /// </summary>
    private GadgetDataModel Gadget;

    /// <summary>
    /// Entry the dialog was opened from, or null when opened directly with a model. It decides
    /// whether the specific skill applies to its holder and is refreshed after a favorite change.
    /// </summary>
    private UIGadgetEntry GadgetEntry;

    public CanvasGroup FGCanvas;

    public RawImage Illustration;

    public RawImage RarityImage;

    public RawImage FGImage;

    public GameObject NewContainer;

    public UITweener UITweener;

    // Header
    public Text CardName;

    public Text Level;

    public Text MaxLevel;

    // HyperParams
    public Text HP;

    public Text SP;

    public Text ATK;

    public Text DEF;

    public UIGauge ExpGauge;

    public GameObject ExpUntilNextLevelContainer;

    public GameObject MaxLevelContainer;

    public Text ExpUntilNextLevel;

    // Skill
    public Text PassiveSkill_Name;

    public Text PassiveSkill_Description;

    public Text SpecPassiveSkill_Name;

    public Text SpecPassiveSkill_Description;

    public Image SpecSkillCharacterImage;

    public GameObject SpecSkillCharacterContainer;

    public GameObject SpecPassiveSkillCache;

    public Toggle FavoriteToggle;

    /// <summary>
    /// Animator state name per rarity, where {0} becomes the rarity's star count: a 3-star gadget
    /// plays "getCard_rarity_3".
    /// </summary>
    private const string getCardAnimName = "getCard_rarity_{0}";

    /// <summary>
    /// False after OnTap_HideUI hides the foreground. CloseOrShowUI restores it before it will
    /// allow a close.
    /// </summary>
    private bool IsShowingUI = true;

    /// <summary>
    /// Non-null only when the shown model is a UserGadget. Other models get null here and the
    /// favorite toggle is hidden.
    /// </summary>
    private UserGadget OwnedGadget
    {
        get
        {
            return this.Gadget as UserGadget;
        }
    }

    /// <summary>
    /// Raised after the favorite flag changes, with the source entry, which may be null.
    /// </summary>
    public event System.Action<UIGadgetEntry> OnChangeStatus;

    public bool IsLoading { get; private set; }

    /// <summary>
    /// Warms the illustration, background and foreground textures on the DialogManager's coroutine
    /// host; the caller can yield the returned Coroutine.
    /// </summary>
    public Coroutine PreloadGadget(MasterData_Gadget gadget)
    {
        return MonoSingleton<DialogManager>.GetInstance.StartCoroutine(this.PreloadGadget_IE(gadget));
    }

    private IEnumerator PreloadGadget_IE(MasterData_Gadget gadget)
    {
        yield return AssetLoader.LoadAssetAsync<Texture>(gadget.IllustrationPath);
        yield return AssetLoader.LoadAssetAsync<Texture>(gadget.BGPath);
        yield return AssetLoader.LoadAssetAsync<Texture>(gadget.FGPath);

        yield break;
    }

    public void Open(UIGadgetEntry gadgetEntry)
    {
        this.Open(gadgetEntry, false);
    }

    /// <summary>
    /// Uses the entry's Gadget when it is set, passing playAnim along. Otherwise it opens the
    /// entry's GadgetModel without animation. The entry is stored in both cases.
    /// </summary>
    public void Open(UIGadgetEntry gadgetEntry, bool playAnim)
    {
        this.GadgetEntry = gadgetEntry;
        if (gadgetEntry.Gadget != null)
        {
            this.Open(gadgetEntry.Gadget, playAnim, false);
        }
        else
        {
            this.Open(gadgetEntry.GadgetModel);
        }
    }

    public void Open(GadgetDataModel gadget)
    {
        this.Open(gadget, false, false);
    }

    /// <summary>
    /// Clears and hides the background before loading, so the previous gadget's texture is not
    /// shown; the returned Coroutine lets Open_IE wait for the load.
    /// </summary>
    private Coroutine SetBGTextureForRarity(MasterData_Gadget gadget)
    {
        this.RarityImage.texture = null;
        GameObjectExtension.SetActiveSafe(this.RarityImage.gameObject, false);
        return AssetLoader.LoadToRawImage(this.RarityImage, gadget.BGPath);
    }

    private Coroutine SetFGTextureForRarity(MasterData_Gadget gadget)
    {
        this.FGImage.texture = null;
        return AssetLoader.LoadToRawImage(this.FGImage, gadget.FGPath);
    }

    /// <summary>
    /// The coroutine is hosted by the DialogManager rather than by this component, and
    /// targetCharaID is passed as 0.
    /// </summary>
    public Coroutine Open(GadgetDataModel gadget, bool playAnim, bool skipTransition)
    {
        return MonoSingleton<DialogManager>.GetInstance.StartCoroutine(this.Open_IE(gadget, playAnim, 0, skipTransition));
    }

    /// <summary>
    /// Fills every view from the model, waiting for each texture load in turn, and only then opens
    /// the dialog. The loading icon and IsLoading are set at the start and cleared only at the very
    /// end. targetCharaID is not read.
    /// </summary>
    public IEnumerator Open_IE(GadgetDataModel gadget, bool playAnim, int targetCharaID, bool skipTransition)
    {
        DialogManager.OpenDialog_LoadingIcon();
        this.IsLoading = true;

        this.UITweener.PlayForward();
        this.UITweener.ResetToBeginning();

        // Reference comparison: the same model object skips all text, texture, gauge,
        // passive-skill and toggle updates, keeping what was shown before.
        if (this.Gadget != gadget)
        {
            this.Gadget = gadget;

            this.CardName.text = gadget.Gadget.gadget_name;

            this.Level.text = gadget.level.ToString();
            // Formatted to follow the level; max_level 50 gives "/50".
            this.MaxLevel.text = string.Format("/{0}", gadget.Gadget.max_level);

            this.HP.text = gadget.hp.ToString();
            this.SP.text = gadget.sp.ToString();
            this.ATK.text = gadget.atk.ToString();
            this.DEF.text = gadget.def.ToString();

            yield return this.SetBGTextureForRarity(gadget.Gadget);
            yield return this.SetFGTextureForRarity(gadget.Gadget);

            {
                float expNextValue = 0f;
                int expForNextLevel = 0;
                // A UserGadget shows its real ExpRatio and the exp left. Any other model shows an
                // empty gauge and the exp value from its CardLevel.
                if (gadget is UserGadget)
                {
                    UserGadget userGadget = gadget as UserGadget;
                    expNextValue = userGadget.ExpRatio;
                    expForNextLevel = userGadget.ExpUntilNextLevel;
                }
                else
                {
                    expNextValue = 0;
                    expForNextLevel = gadget.CardLevel.exp;
                }

                this.ExpGauge.SetValue(expNextValue);
                this.ExpUntilNextLevel.text = expForNextLevel.ToString();
                // Exactly one container is active: the remaining exp below max level, the
                // max-level marker at max.
                GameObjectExtension.SetActiveSafe(this.ExpUntilNextLevelContainer, !gadget.IsMaxLevel);
                GameObjectExtension.SetActiveSafe(this.MaxLevelContainer, gadget.IsMaxLevel);

                yield return AssetLoader.LoadToRawImage(this.Illustration, gadget.Gadget.IllustrationPath);
            }

            if (gadget.PassiveSkill != null)
            {
                this.PassiveSkill_Name.text = gadget.PassiveSkill.skill_name;
                this.PassiveSkill_Description.text = gadget.PassiveSkill.description;
            }
            else
            {
                this.PassiveSkill_Name.text = Localization.Get("Dialog_ObjectDetails_NoSkillName");
                this.PassiveSkill_Description.text = Localization.Get("Dialog_ObjectDetails_NoSkillDescription");
            }

            // The toggle only appears for owned gadgets. Setting isOn here matches IsFavorite, so
            // OnToggle makes no change if the toggle calls it.
            if (this.OwnedGadget != null)
            {
                this.FavoriteToggle.isOn = this.OwnedGadget.IsFavorite;
                this.FavoriteToggle.gameObject.SetActive(true);
            }
            else
            {
                this.FavoriteToggle.gameObject.SetActive(false);
            }
        }

        // 固有
        if (gadget.SpecificPassiveSkill != null)
        {
            SpecSkillCharacterContainer.SetActiveSafe(true);

            this.SpecPassiveSkill_Name.text = gadget.SpecificPassiveSkill.skill_name;
            this.SpecPassiveSkill_Description.text = gadget.SpecificPassiveSkill.description;

            // A positive spec_character_id names a character whose portrait is loaded into the
            // skill image.
            if (gadget.Gadget.spec_character_id > 0)
            {
                MasterData_Character charaData = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(gadget.Gadget.spec_character_id);
                this.SpecSkillCharacterImage.enabled = true;
                yield return AssetLoader.LoadToSprite(this.SpecSkillCharacterImage, charaData.PortraitPath);
            }

            // The cache object is hidden only when the entry is equipped and CanUseSpecificSkill
            // accepts its holder's character ID. Unequipped gadgets and opens without an entry
            // always show it.
            if (GadgetEntry != null && GadgetEntry.IsEquipped)
            {
                bool canUseSpecificSkill = gadget.CanUseSpecificSkill(GadgetEntry.CharacterHolderID);
                SpecPassiveSkillCache.SetActiveSafe(!canUseSpecificSkill);
            }
            else
            {
                SpecPassiveSkillCache.SetActiveSafe(true);
            }
        }
        else
        {
            this.SpecPassiveSkillCache.SetActiveSafe(true);
            SpecSkillCharacterContainer.SetActiveSafe(false);
            this.SpecPassiveSkill_Name.text = Localization.Get("Dialog_ObjectDetails_NoSkillName");
            this.SpecPassiveSkill_Description.text = Localization.Get("Dialog_ObjectDetails_NoSkillDescription");
            this.SpecSkillCharacterImage.enabled = false;
        }

        // Animation
        if (this.Gadget != null)
        {
            // Reached only after every load above has finished, so the dialog never appears
            // half-filled.
            base.Open(false, skipTransition);
            // The NEW flag is read for display and then cleared on the master gadget, so the
            // marker shows on the first view only.
            bool isNew = this.Gadget.Gadget.IsNew;
            GameObjectExtension.SetActiveSafe(this.NewContainer, isNew);
            if (isNew)
            {
                this.Gadget.Gadget.IsNew = false;
            }

            if (playAnim)
            {
                // The rarity animation plays and WaitForIdleAnim_IE disables the Animator when it
                // ends. CloseOrShowUI will not close while the Animator is enabled.
                string animName = string.Format(getCardAnimName, gadget.Gadget.Rarity.star_num);
                this.Animator.enabled = true;
                this.Animator.Play(animName);

                this.StartCoroutine(this.WaitForIdleAnim_IE(animName));
            }
            else
            {
                this.Animator.enabled = false;
            }
        }

        this.IsLoading = false;
        DialogManager.CloseDialog_LoadingIcon();
    }

    /// <summary>
    /// Polls each frame until the base layer is in animName and its normalizedTime reaches 1. It
    /// then disables the Animator, which makes closing possible again.
    /// </summary>
    private IEnumerator WaitForIdleAnim_IE(string animName)
    {
        while (!this.Animator.GetCurrentAnimatorStateInfo(0).IsName(animName) || this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        this.Animator.enabled = false;

        yield break;
    }

    /// <summary>
    /// Drops the model and entry and releases the textures. After this, the next Open no longer
    /// matches the cached model and reloads everything.
    /// </summary>
    public void Clear()
    {
        this.Illustration.texture = null;
        this.Gadget = null;
        this.GadgetEntry = null;

        this.Illustration.texture = null;
        this.RarityImage.texture = null;
        this.FGImage.texture = null;

        ApplicationManager.FreeMemoryIfNecessary();
    }

    /// <summary>
    /// The sound plays on every call, but the flag is written only for an owned gadget whose value
    /// actually differs.
    /// </summary>
    public void OnToggle(bool toggleValue)
    {
        SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        if (this.Gadget != null && this.OwnedGadget != null && toggleValue != this.OwnedGadget.IsFavorite)
        {
            this.OwnedGadget.IsFavorite = toggleValue;

            // Pushes the new flag to the list entries for this gadget, then to the entry this
            // dialog came from.
            MainUI_GadgetEntryContainer.RefreshGadgetEntryForUserGadget(this.OwnedGadget);
            if (this.GadgetEntry != null)
            {
                this.GadgetEntry.Refresh();
            }

            if (this.OnChangeStatus != null)
            {
                this.OnChangeStatus(this.GadgetEntry);
            }
        }
    }

    /// <summary>
    /// Plays the tweener forward to hide the foreground and stops it from taking input until
    /// CloseOrShowUI restores it.
    /// </summary>
    public void OnTap_HideUI()
    {
        if (this.IsShowingUI)
        {
            this.UITweener.PlayForward();
            this.IsShowingUI = false;
            this.FGCanvas.blocksRaycasts = false;
            this.FGCanvas.interactable = false;
        }
    }

    /// <summary>
    /// After hiding, the first press shows the UI again. A press while the UI is shown closes the
    /// dialog, unless the reveal animation is still running.
    /// </summary>
    public void CloseOrShowUI()
    {
        if (!this.IsShowingUI)
        {
            this.IsShowingUI = true;
            this.UITweener.PlayReverse();
            this.FGCanvas.interactable = true;
            this.FGCanvas.blocksRaycasts = true;
        }
        else if (!this.Animator.enabled) //ステータスアニメ再生中仕様不可
        {
            this.Close();
        }
    }

    public override void OnEscape()
    {
        this.CloseOrShowUI();
    }
}
