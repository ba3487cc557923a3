/*
 * On enable, always sets the icon to the second platform sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlatformIcon : MonoBehaviour
{
	public Image icon;

	public Sprite[] platformSprites;

	private void OnEnable()
	{
		icon.sprite = platformSprites[1];
	}
}
