/*
 * Base for per-scene controller components. On Awake it sets the status bar for the active scene
 * and loads the base scene if needed. It then loads each dependency scene listed in the inspector
 * additively. Subclasses that override Awake must call base.Awake for this setup to run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// This class is derived by Scene Controllers.
/// 
/// It provides functions which should be available in all scenes.
/// </summary>
public abstract class ASceneController : MonoBehaviour
{

    #region Inspector Variables

    /// <summary>
    /// Scene names loaded additively on Awake, skipping any scene already loaded or loading.
    /// </summary>
    public List<string> DependecyScenes = new List<string>();

    #endregion

    #region MonoBehaviour

    protected virtual void Awake()
    {
        RefreshStatusBarDisplay();
        LoadEssentialDependencies();

        for (int I = 0; I < DependecyScenes.Count; ++I)
        {
            SceneHelper.AddSceneIfNotLoaded(DependecyScenes[I]);
        }
    }

    #endregion

    #region SceneController
    public void RefreshStatusBarDisplay()
    {
        bool enableStatusBar = true;
        string currentSceneName = SceneHelper.GetCurrentSceneName();

        if (Constants.NoStatusBarScenes.Contains(currentSceneName))
        {
            enableStatusBar = false;
        }

        StatusBarManager.Show(enableStatusBar);
    }

    public void LoadEssentialDependencies()
    {
        SceneHelper.LoadEssentialDependencies();
    }

    #endregion
}
