/*
 * Dialog that shows a random tip every five seconds until closed, and a new one on each left mouse
 * press while active. The rotation runs as a coroutine on the DialogManager singleton, so
 * deactivating this object does not stop it; Close instead sets a flag that ends the loop at its
 * next check.
 */
using UnityEngine;
using System.Collections;
using Models;
using UnityEngine.UI;

public class DialogTipsController : ADialog
{

    public Text Text;

    public override bool IsEscapable { get { return false; } }

    public bool IsDisplayed
    {
        get;
        private set;
    }

    private bool interruptTips = false;

    private const float TipsDisplayTime = 5f;

    protected override void Awake()
    {
        base.Awake();

        if(!IsDisplayed)
        {
            gameObject.SetActive(false);
        }
    }

    #region Dialog Section

    public void OpenTips()
    {
        Open();
        // A loop still waiting after a Close goes on instead of exiting.
        interruptTips = false;

        if (!IsDisplayed)
        {
            IsDisplayed = true;
            // Started only when no loop is running, so repeated opens never stack loops.
            MonoSingleton<DialogManager>.GetInstance.StartCoroutine(TipsProcess_IE());
        }
    }

    public override void Close()
    {
        Stop();
        base.Close();
    }
    #endregion

    #region Tips
    private IEnumerator TipsProcess_IE()
    {
        IsDisplayed = true;
        interruptTips = false;
        while (!interruptTips)
        {
            displayNewTips();
            // After Stop, the loop may wait up to TipsDisplayTime before it sees the flag and
            // clears IsDisplayed.
            yield return new WaitForSeconds(TipsDisplayTime);
        }
        IsDisplayed = false;
    }

    /// <summary>
    /// With no tip available the text is cleared rather than left showing the previous one.
    /// </summary>
    private void displayNewTips()
    {
        var tips = WebModelData.GetInstance.MasterData.Tips.GetRandomTips();
        if (tips != null)
        {
            Text.text = tips.text;
        }
        else
        {
            Text.text = string.Empty;
        }
    }
    #endregion

    private void OnClick()
    {
        displayNewTips();
    }

    public void Stop()
    {
        interruptTips = true;
    }

    private void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnClick();
        }
    }
}
