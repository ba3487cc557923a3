/*
 * Loops a wipe flash on an Image while the component is enabled. The fill grows from 0 to 1, the
 * rect flips 180 degrees, the fill shrinks back to 0, then it waits timeBetweenFlashes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFancyFlash : MonoBehaviour
{
	public Image item;

	public RectTransform itemRect;

	public UIKey itemKey;

	public float timeBetweenFlashes = 1f;

	private float flashSpeed = 5f;

	private bool isRunning;

	private void OnEnable()
	{
		// isRunning keeps a second coroutine from starting, and starting by name lets OnDisable
		// stop it by the same name.
		if (!isRunning)
		{
			itemRect.localEulerAngles = Vector3.zero;
			item.fillAmount = 0f;
			isRunning = true;
			StartCoroutine("FancyFlash");
		}
	}

	private void OnDisable()
	{
		if (isRunning)
		{
			isRunning = false;
			StopCoroutine("FancyFlash");
		}
	}

	private IEnumerator FancyFlash()
	{
		while (isRunning)
		{
			// The sound plays once per cycle, and only while the key's container is selected.
			if (itemKey.container.selected)
			{
				SM.inst.PlaySFX(SFXType.UI_FLASHY_BUTTON);
			}
			while (item.fillAmount < 1f)
			{
				// With flashSpeed at 5, each half of the wipe takes about 0.2 s of scaled time.
				item.fillAmount += Time.deltaTime * flashSpeed;
				yield return null;
			}
			itemRect.localEulerAngles = new Vector3(0f, 0f, 180f);
			while (item.fillAmount > 0f)
			{
				item.fillAmount -= Time.deltaTime * flashSpeed;
				yield return null;
			}
			itemRect.localEulerAngles = Vector3.zero;
			yield return new WaitForSeconds(timeBetweenFlashes);
		}
	}
}
