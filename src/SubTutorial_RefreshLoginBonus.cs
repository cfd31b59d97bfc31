/*
 * Records the RefreshLoginBonus step as finished and, when the manager then reports the whole
 * tutorial finished, requests user/bonus through the assigned APIController. Results arrive
 * through the OnReceivedApiResult event, which is subscribed in OnEnable and removed in OnDisable.
 * On success the handler replaces the user's login info and present container from the response.
 * It opens the login bonus dialog when the new login info says it must be viewed, and refreshes
 * the home info icon if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class SubTutorial_RefreshLoginBonus : ATutorialController
{
    public APIGenericController APIController;

    private void OnEnable()
    {
        // Pairs with the removal in OnDisable, so the handler is attached once for each time the
        // component is enabled.
        APIController.OnReceivedApiResult += OnReceivedApiResult;
    }

    private void OnDisable()
    {
        APIController.OnReceivedApiResult -= OnReceivedApiResult;
    }

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.RefreshLoginBonus;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        yield return SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();

        // The bonus request is sent only when the manager reports the tutorial finished after this
        // step.
        if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            yield return APIController.LaunchRequest("user/bonus", null, true);
        }
        yield break;
    }

    /// <summary>
    /// Only NO_ERROR results are handled; any other code changes nothing.
    /// </summary>
    private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
        {
            if (data.ContainsKey("login"))
            {
                UserLoginInfos userLoginInfo = new UserLoginInfos();

                // A new UserLoginInfos is filled from the login table and replaces the stored one.
                Hashtable loginData = data["login"] as Hashtable;
                userLoginInfo.LoadData(loginData);

                MonoSingleton<WebModelData>.GetInstance.UserInfos.login = userLoginInfo;

                if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.HaveToViewLoginBonusWindow)
                {
                    DialogManager.OpenDialog_LoginBonus();
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.login.SetReceivedLoginBonus(true);
                }
            }

            if (data.ContainsKey("present"))
            {
                Hashtable presentData = data["present"] as Hashtable;
                // If the present value is not a Hashtable, the stored container is kept.
                if (presentData != null)
                {
                    UserPresentContainer userPresentContainer = new UserPresentContainer();
                    userPresentContainer.LoadData(presentData);
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.present = userPresentContainer;
                }
            }

            MainUI_HomeInfomationIcon homeInfoIcon = FindObjectOfType<MainUI_HomeInfomationIcon>();
            // The icon refresh is skipped when no home info icon is in the scene.
            if (homeInfoIcon != null)
            {
                homeInfoIcon.RefreshIcon();
            }
        }
    }
}
