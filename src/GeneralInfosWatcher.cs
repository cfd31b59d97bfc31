/*
 * Shows runtime information in a scrollable debug panel: scene, environment, data version, screen
 * size, frame rate, texture count and memory, heap figures and server time. It also has buttons to
 * reset the game, cycle quality levels and load two test scenes. OnUpdate measures frame rate
 * every frame and sums texture memory on a half-second timer. OnDisplayGUI only reads those
 * fields, so the figures can lag by up to those intervals.
 */
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

public class GeneralInfosWatcher : ADebugWatcher
{
    private int frameCount = 0;
    private float dt = 0;
    private float fps = 0;
    private float updateRate = 4;  // 4 updates per sec.

    private int textureCount = 0;
    private uint textureMemorySize = 0;
    private float timer = 0;

    public override string Title
    {
        get { return "GENERAL"; }
    }

    /// <summary>
    /// Wraps the number in rich-text color tags: below 10 red, 10 to 24 yellow, 25 and up plain.
    /// For example, 18 gives "&lt;color=yellow&gt;18&lt;/color&gt;".
    /// </summary>
    string getStringForFPS(int currentFps)
    {
        string final = currentFps.ToString();
        if (currentFps < 10)
            final = "<color=red>" + final + "</color>";
        else if (currentFps < 25)
            final = "<color=yellow>" + final + "</color>";

        return final;
    }

    private Vector2 scrollPos = Vector2.zero;
    protected override void OnDisplayGUI()
    {
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        GUILayout.Label("Current scene : " + SceneManager.GetActiveScene().name);
        GUILayout.Label("Version : 1.0.6");
        GUILayout.Label("Env Type : " + VersionHolder.EnvType);
        GUILayout.Label("DATA version : " + MonoSingleton<WebModelData>.GetInstance.MasterData.MasterVersion);
        GUILayout.Label("Screen WIDTHxHEIGHT : " + Screen.width + "x" + Screen.height + " ZOOM : " + ApplicationManager.AppliedZoomFactor);
        GUILayout.Label("FPS : " + getStringForFPS((int)fps));
        GUILayout.Label("TextureCount : " + textureCount.ToString());
        GUILayout.Label("TextureMemory : " + DebugMenu.GetStringForMemorySize(textureMemorySize));
        GUILayout.Label("Allocated memory : " + DebugMenu.GetStringForMemorySize(UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory()));
        GUILayout.Label("Reserved memory : " + DebugMenu.GetStringForMemorySize(UnityEngine.Profiling.Profiler.GetTotalReservedMemory()));
        GUILayout.Label("SERVER time (local) : " + ApiManager.GetCurrentServerTimeInLocalTimezoneString());
        ApplicationManager.ProtectAspectRatio = GUILayout.Toggle(ApplicationManager.ProtectAspectRatio, "PROTECT Aspect ratio");

        GUILayout.Space(20);

        bool pressed = GUILayout.Button("RESET GAME", GUILayout.MinHeight(40));
        if (pressed)
        {
            ResetSceneController.ResetGame();
        }

        // The level is read before the button, so on the pass it is pressed the label below still
        // names the old quality. The index wraps to 0 after the last name.
        int currentLevelQuality = QualitySettings.GetQualityLevel();
        pressed = GUILayout.Button("Quality switch", GUILayout.MinHeight(40));
        if (pressed)
        {
            int newLevelQuality = currentLevelQuality + 1;
            if (newLevelQuality >= QualitySettings.names.Length)
                newLevelQuality = 0;

            QualitySettings.SetQualityLevel(newLevelQuality);
        }

        GUILayout.Label("Current quality : " + QualitySettings.names[currentLevelQuality]);

        GUILayout.Space(20);

        pressed = GUILayout.Button("MAP SELECTION", GUILayout.MinHeight(40));
        if (pressed)
        {
            WorldManager.LoadLevel("BattleTestAndSelectionScene");
        }
        pressed = GUILayout.Button("MODEL WATCHER", GUILayout.MinHeight(40));
        if (pressed)
        {
            WorldManager.LoadLevel("ModelWatcherTestScene");
        }
        GUILayout.EndScrollView();
    }

    private float updateDelay = 0.5f;

    /// <summary>
    /// Counts frames and elapsed time. Once more than a quarter second has built up, fps becomes
    /// frames divided by time, and a quarter second is subtracted rather than zeroed so the
    /// remainder carries into the next window. Example: 16 frames over 0.26 s gives about 61.5.
    /// </summary>
    private void updateFPS()
    {
        ++frameCount;
        dt += Time.deltaTime;
        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1.0f / updateRate;
        }
    }

    /// <summary>
    /// Sums the runtime size of every Texture object that Resources.FindObjectsOfTypeAll finds into
    /// a uint. OnUpdate runs this every updateDelay seconds rather than every frame.
    /// </summary>
    private void updateTextureMemorySize()
    {
        Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
        textureCount = textures.Length;
        textureMemorySize = 0u;
        Texture texture;
        for(int i = 0, count = textures.Length; i < count; ++i)
        {
            texture = (Texture)textures[i];
            textureMemorySize += (uint)Profiler.GetRuntimeMemorySize(texture);
        }
    }
    protected override void OnUpdate()
    {
        updateFPS();
        // timer starts at 0, so the first update scans at once, then every 0.5 s.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            timer = updateDelay;
            updateTextureMemorySize();
        }

        // A one-finger drag scrolls the panel vertically by the touch delta; two or more touches
        // are ignored.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }
}
