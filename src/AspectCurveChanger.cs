/*
 * Sets a Y coordinate from the screen aspect ratio through an animation curve. currentMode decides
 * whether the local position or the RectTransform anchored position is written. It recalculates
 * when the screen size changes, and in the editor on every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectCurveChanger : MonoBehaviour
{
	[SerializeField] private AnimationCurve aspectConfig;

	RectTransform cachedRect;
	Transform cachedTrans;
	/// <summary>
	/// -1 never matches a real screen size, so the first Update always applies the curve.
	/// </summary>
	private int cachedWidth = -1;
	private int cachedHeight = -1;
	public Mode currentMode;

	public enum Mode
	{
		LocalPosY,
		AnchoredPosY
	}

	void Awake()
	{
		CacheParams();
	}

	void CacheParams()
	{
		cachedRect = GetComponent<RectTransform>();
		cachedTrans = transform;
	}

	void Update()
	{
		if (Application.isEditor)
		{
			CacheParams();
		}

		bool paramsChanged = false;

		if (Screen.width != cachedWidth)
		{
			cachedWidth = Screen.width;
			paramsChanged = true;
		}
		if (Screen.height != cachedHeight)
		{
			cachedHeight = Screen.height;
			paramsChanged = true;
		}

		if (paramsChanged || Application.isEditor)
		{
			UpdateParams();
		}
	}

	void UpdateParams()
	{
		// Width over height: 1080×1920 gives 0.5625, which becomes the curve's input.
		float aspectRatio = (float)Screen.width / Screen.height;
		float result = aspectConfig.Evaluate(aspectRatio);

		switch (currentMode)
		{
			case Mode.LocalPosY:
				Vector3 pos = cachedTrans.localPosition;
				pos.y = result;
				cachedTrans.localPosition = pos;
				break;
			case Mode.AnchoredPosY:
				Vector2 anchoredPos = cachedRect.anchoredPosition;
				anchoredPos.y = result;
				cachedRect.anchoredPosition = anchoredPos;
				break;
		}
	}
}
