/*
 * Fades a star burst in or out over one second, flashes its glow from full to half alpha, and
 * spins the burst. The object is deactivated once it has fully faded out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIStartBurst : MonoBehaviour
{
	public CanvasGroup starCanvas;

	public RectTransform starBurst;

	public Image starGlow;

	public float spinSpeed = 5f;

	public void Show(bool state)
	{
		starCanvas.alphaTo(1f, state ? 1 : 0);
		// The object is activated for a fade-in, while a fade-out leaves it active until Update
		// sees an alpha of 0.
		if (state && !base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(value: true);
		}
	}

	public void Flash()
	{
		starGlow.color = new Color(starGlow.color.r, starGlow.color.g, starGlow.color.b, 1f);
		starGlow.colorTo(1f, new Color(starGlow.color.r, starGlow.color.g, starGlow.color.b, 0.5f));
	}

	private void Update()
	{
		// Work runs on even frames only, so each step turns by twice spinSpeed times one frame's
		// delta, which comes to about spinSpeed degrees per second.
		if (Time.frameCount % 2 == 0)
		{
			starBurst.Rotate(Vector3.forward * Time.deltaTime * (spinSpeed * 2f));
			if (starCanvas.alpha == 0f && base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(value: false);
			}
		}
	}
}
