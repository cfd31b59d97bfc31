/*
 * Shows a before-and-after preview of one stat on the combine screen. Each call first hides all
 * four widgets, then the parameter type picks which ones come back. Level and Luck are capped: at
 * the cap only the max image shows, and if the new value reaches the cap the old value is shown
 * with the arrow and max image. Every other type shows both numbers with the arrow, and the new
 * number turns green only when it is higher than the old one.
 */
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_Combine_InfoObject : MonoBehaviour {

	#region Enum
	public enum eParamterID : int{
		Level = 0,
		Luck,
		Hp,
		Sp,
		ATK,
		DEF,
		NUM
	};
	#endregion

	#region Variable
	public Image _max_img;
	public Image _arrow_img;
	public Text _prev_num;		//元
	public Text _next_num;		//先
	#endregion
	
	#region Interface
	public void InfoUpdate(int prev, int next, int max, eParamterID type){
		
		//クリア
		_prev_num.enabled = _max_img.enabled = _arrow_img.enabled = _next_num.enabled = false;
		
		// Only Level and Luck take a capped path; Hp, Sp, ATK, DEF and NUM all fall through to the
		// plain before-and-after display.
		switch(type){
		case eParamterID.Level:
			LevelInfoUpdate(prev,next,max);
			break;
		case eParamterID.Luck:
			LuckInfoUpdate(prev,next);
			break;
		default:
			StatusInfoUpdate(prev, next);
			break;
		}
	}
	#endregion

	#region Private
	private void LevelInfoUpdate(int prev, int next, int max){
		
		//もうレベルいっぱい
		if(prev >= max)
			_max_img.enabled = true;
		else{
			//上がったあとレベル上限
			if(next >= max){
				// The new value would reach the cap, so the max image replaces the new number. For
				// example, prev 45, next 52 and max 50 shows 45 with the arrow and max image.
				_max_img.enabled = _arrow_img.enabled = _prev_num.enabled = true;
				_prev_num.text = prev.ToString();
			}
			else{
				_next_num.text = next.ToString();
				_prev_num.text = prev.ToString();
				_arrow_img.enabled = _next_num.enabled = _prev_num.enabled = true;
				// White marks no gain or a loss (next equal to or below prev); green marks a rise.
				_next_num.color = next <= prev ? Color.white : Color.green;
			}
		}
	}

	private void LuckInfoUpdate(int prev, int next){
		// Luck ignores any caller-supplied cap and always uses 99, so prev 99 or more shows only
		// the max image.
		var max = 99;
		//もうレベルいっぱい
		if(prev >= max)
			_max_img.enabled = true;
		else{
			//上がったあとレベル上限
			if(next >= max){
				_max_img.enabled = _arrow_img.enabled = _prev_num.enabled = true;
				_prev_num.text = prev.ToString();
			}
			else{
				_next_num.text = next.ToString();
				_prev_num.text = prev.ToString();
				_arrow_img.enabled = _next_num.enabled = _prev_num.enabled = true;
				_next_num.color = next <= prev ? Color.white : Color.green;
			}
		}
	}

	private void StatusInfoUpdate(int prev, int next){
			
		_next_num.text = next.ToString();
		_prev_num.text = prev.ToString();
		_arrow_img.enabled = _next_num.enabled = _prev_num.enabled = true;
		_next_num.color = next <= prev ? Color.white : Color.green;
	}
	#endregion
}
