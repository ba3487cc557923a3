/*
 * Shows a share preview. On enable it sizes the image to the recorder's width at a height of 320
 * and, in Screenshot mode, shows the screenshot. In Gif mode, Update cycles the recorded snapshots
 * at 30 per second. The texture is cleared on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIGifPreview : MonoBehaviour
{
	public RawImage _rawImage;

	public RectTransform imageRect;

	public RectTransform backRect;

	public float extraWidth = 170f;

	private float nextUpdate;

	private int frame;

	private void OnEnable()
	{
		if (GM.inst.currentSaveData.ShareMode == ShareMode.Screenshot)
		{
			_rawImage.texture = LM.inst.recorder.screenshot;
		}
		// Example: a 640x480 recording gives 320/480*640, about 426.7 wide.
		float previewWidth = 320f / LM.inst.recorder.height * LM.inst.recorder.width;
		if (imageRect != null)
		{
			imageRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, previewWidth);
		}
		if (backRect != null)
		{
			// The backing rect only grows here: it takes the larger of preview width plus
			// extraWidth and its current width.
			backRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(previewWidth + extraWidth, backRect.rect.width));
		}
		frame = 0;
	}

	private void Update()
	{
		if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif && Time.unscaledTime > nextUpdate)
		{
			if (LM.inst.recorder.snapshots.Count > 0)
			{
				// Frame is incremented before use, so with two or more snapshots the first one
				// shown after enable is index 1. The index wraps to 0 at the end.
				frame++;
				if (frame >= LM.inst.recorder.snapshots.Count)
				{
					frame = 0;
				}
				_rawImage.texture = LM.inst.recorder.snapshots[frame];
			}
			nextUpdate = Time.unscaledTime + 1f / 30f;
		}
	}

	private void OnDisable()
	{
		_rawImage.texture = null;
	}
}
