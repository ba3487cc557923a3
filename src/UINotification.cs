/*
 * Shows the badge only for counts above zero and writes the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
	public GameObject root;

	public Text number;

	public void SetNumber(int num)
	{
		root.SetActive(num > 0);
		number.text = num.ToString();
	}
}
