/*
 * Holds an icon Image and record sprites; Update has no body.
 */
using TinyJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIReplaykitRecordIcon : MonoBehaviour
{
	public Image icon;

	public Sprite[] recordSprites;

	public void Update()
	{
	}
}
