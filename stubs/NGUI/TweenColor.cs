// Stand-in for NGUI (TweenColor): tweens the colour of the Graphic (Image, Text...) on the same object.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        get
        {
            Graphic graphic = GetComponent<Graphic>();
            return graphic != null ? graphic.color : to;
        }
        set
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}
