/*
 * Drives a fill gauge from a 0–1 ratio. Every frame, Update feeds Value back through SetValue,
 * which moves CurrValue toward it: eased in play mode when UseLerp is on, instantly otherwise.
 * CurrValue is then written into a Slider on the image, the image's fillAmount or its x-scale, and
 * the image is tinted between MinValueColor and MaxValueColor. ExecuteInEditMode makes inspector
 * edits show outside play mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIGauge : MonoBehaviour
{
	public Image GaugeValueImage;

	public Text PersentText;

	private Slider GaugeSlider;

	private Transform _gaugeValueTransform;

	[NonSerialized]
	private bool isValueInit;

	public bool UseLerp;

	[Range(0f, 1f)]
	public float Value = 1f;

	[NonSerialized]
	private float CurrValue = -1f;

	public bool UseColorLerp = true;

	public Color MaxValueColor = Color.white;

	public Color MinValueColor = Color.white;

	public float LerpSpeed = 1f;

	private Transform GaugeValueTransform
	{
		get
		{
			if (_gaugeValueTransform == null && GaugeValueImage != null)
			{
				_gaugeValueTransform = GaugeValueImage.transform;
			}
			return _gaugeValueTransform;
		}
	}

	private void Awake()
	{
		if (GaugeValueImage != null)
		{
			GaugeSlider = GaugeValueImage.GetComponent<Slider>();
		}
		// Unless a SetValue call came first, Awake sets the gauge and Value to zero.
		if (!isValueInit)
		{
			SetValue(0f);
		}
	}

	private void updateValue(float ratio)
	{
		// Skips all work once CurrValue has reached the ratio. The isValueInit test forces the
		// first call through even when the two already match.
		if (Mathf.Abs(CurrValue - ratio) >= float.Epsilon || !isValueInit)
		{
			if (PersentText != null)
			{
				// Uses the unclamped ratio and truncates it, so 0.456 shows as "45%".
				PersentText.text = $"{(int)(ratio * 100f)}%";
			}
			isValueInit = true;
			Value = Mathf.Clamp01(ratio);
			if (Application.isPlaying && UseLerp)
			{
				// Covers a fraction of the remaining gap each frame. With LerpSpeed 1 and a 0.02 s
				// frame, CurrValue moves 2% of the distance, and Update keeps calling until it
				// arrives.
				CurrValue = Mathf.Lerp(CurrValue, Value, Time.deltaTime * LerpSpeed);
			}
			else
			{
				CurrValue = Value;
			}
			if (GaugeSlider != null)
			{
				GaugeSlider.value = CurrValue;
			}
			else if (GaugeValueImage.type == Image.Type.Filled)
			{
				GaugeValueImage.fillAmount = CurrValue;
			}
			else
			{
				Vector3 localScale = GaugeValueTransform.localScale;
				localScale.x = CurrValue;
				GaugeValueTransform.localScale = localScale;
			}
			if (UseColorLerp)
			{
				GaugeValueImage.color = Color.Lerp(MinValueColor, MaxValueColor, CurrValue);
			}
		}
	}

	public void SetValue(float ratio)
	{
		if (!(GaugeValueImage == null))
		{
			updateValue(ratio);
		}
	}

	private void Update()
	{
		SetValue(Value);
	}
}
