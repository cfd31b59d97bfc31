/*
 * Base for event top screens. On Awake it passes the assigned scene text asset to EventManager, or
 * skips this when none is set, and it leaves Initialize and Create to subclasses.
 */
using UnityEngine;
using Scenes.EventShop;
using Event.Top;
using Event;

public class EventTopBase : MonoBehaviour
{
    public TextAsset _scene_text;
    
    private void Awake()
    {
        ReadSceneText();
    }

    public virtual void Initialize()
    {}

    protected void ReadSceneText()
    {
        if (_scene_text != null)
        {
            EventManager.GetInstance.ReadSceneTextAsset(_scene_text);
        }
    }

    public virtual void Create()
    { }
}
