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
            typeof(TimeManager), typeof(SoundManager), typeof(InputManager), typeof(TutorialManager), typeof(UIMenuManager), typeof(InputTouchEffect));
        Host.Scenes["LoadingScene"] = () => Root("LoadingSceneController", typeof(LoadingSceneController));
        // Placeholder until the asset-bundle scene's controller joins the build.
        Host.Scenes["AssetBundleScene"] = () => Root("AssetBundleScene");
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
