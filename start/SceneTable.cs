using System;
using UnityEngine;

/// <summary>
/// The scene and prefab table: for each scene the game loads by name, the root objects and components it holds
/// (what the editor's scene files hold). Null component fields are filled by the engine stand-in's scene wiring.
/// </summary>
public static class SceneTable
{
    public static void Fill()
    {
        Host.Scenes["TopScene"] = () => Root("LoginSceneController", typeof(LoginSceneController));
        Host.Scenes["BaseScene"] = () => Root("BaseContainer", typeof(BaseContainer)).With(typeof(DialogManager), typeof(ScreenManager), typeof(WorldManager),
            typeof(TimeManager), typeof(SoundManager), typeof(InputManager), typeof(TutorialManager), typeof(UIMenuManager), typeof(InputTouchEffect), typeof(AssetBundleDownloader));
        Host.Scenes["LoadingScene"] = () => Root("LoadingSceneController", typeof(LoadingSceneController));
        Host.Scenes["AssetBundleScene"] = () => Root("AssetBundleSceneController", typeof(AssetBundleSceneController));
        // The reset keeps its own object, as the editor scene lists it in NotResetList.
        Host.Scenes["ResetScene"] = () => { GameObject root = Root("ResetSceneController", typeof(ResetSceneController)); root.GetComponent<ResetSceneController>().NotResetList = new System.Collections.Generic.List<GameObject> { root }; };
        Host.Scenes["MaintenanceScene"] = () => Root("MaintenanceScene");
        // Placeholder until MainSceneController joins the build.
        Host.Scenes["MainScene"] = () => Root("MainScene", typeof(BootSceneController));
    }

    public static GameObject Root(string name, params Type[] components)
    {
        return new GameObject(name, components);
    }

    /// <summary>Adds one child object per component type, named after it.</summary>
    public static GameObject With(this GameObject root, params Type[] children)
    {
        foreach (Type child in children)
        {
            new GameObject(child.Name, child).transform.SetParent(root.transform, false);
        }
        return root;
    }
}

/// <summary>A scene controller with nothing of its own, for scenes that need one (tests build some with it).</summary>
public class BootSceneController : ASceneController
{
}
