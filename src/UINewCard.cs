using UnityEngine;

public class UINewCard : MonoBehaviour
{
	public RectTransform starBurst;

	public RectTransform starBurst2;

	private float spinSpeed = 25f;

	private void Update()
	{
		float num = 0.6f + (Mathf.PingPong(Time.time, 1f) + 0.5f) * 0.35f;
		starBurst.localScale = new Vector3(num, num, num);
		starBurst2.Rotate(Vector3.forward * Time.deltaTime * spinSpeed);
	}
}
