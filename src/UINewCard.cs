/*
 * Pulses one star burst's scale between 0.775 and 1.125 and spins the other at 25 degrees per
 * second.
 */
using UnityEngine;

public class UINewCard : MonoBehaviour
{
	public RectTransform starBurst;

	public RectTransform starBurst2;

	private float spinSpeed = 25f;

	private void Update()
	{
		float scale = 0.6f + (Mathf.PingPong(Time.time, 1f) + 0.5f) * 0.35f;
		starBurst.localScale = new Vector3(scale, scale, scale);
		starBurst2.Rotate(Vector3.forward * Time.deltaTime * spinSpeed);
	}
}
