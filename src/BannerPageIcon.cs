/*
 * Shows a banner page indicator that tints its image between a parsed hex off color and white,
 * fading with a color tween; Create must run first, since ActivePageIcon does nothing until a
 * valid color has been parsed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バナーページアイコン制御スクリプト
/// </summary>
public class BannerPageIcon : MonoBehaviour
{
	public string _icon_offcolor;

	public TweenColor _color_tween;

	public Image _icon_img;

	public float _duration;

    private bool m_IsEnabled;

	private Color m_OffColor;

	public void Create(bool active)
	{
		if (ColorUtility.TryParseHtmlString(_icon_offcolor, out m_OffColor))
		{
			_color_tween.from = m_OffColor;
			_color_tween.to = Color.white;

			// Zero duration during setup so the first state lands at once; the set duration
			// applies afterwards.
			_color_tween.duration = 0;
			_color_tween.ResetToBeginning();

            m_IsEnabled = true;

			ActivePageIcon(active);

			_color_tween.duration = _duration;
		}
		else
		{
            m_IsEnabled = false;
			Debug.LogError("16進数カラー値に誤りがあります");
		}
	}

	public void ActivePageIcon(bool show)
	{
        if (!m_IsEnabled)
        {
            return;
        }
        

		if (show)
		{
			_icon_img.color = _color_tween.to;
		}
		else
		{
			_icon_img.color = _color_tween.from;
		}

		_color_tween.Play(show);
	}
}
