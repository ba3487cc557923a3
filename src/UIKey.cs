using UnityEngine;

// A button of a container: the container it belongs to and whether it can be pressed.
public class UIKey : MonoBehaviour
{
	public static float lastSubmitTime = 0f;

	public UIContainer container;
	public bool disabled = false;

	void Awake()
	{
		if (container == null)
			container = GetComponentInParent<UIContainer>();
	}

	public void SetDisabled(bool state)
	{
		disabled = state;
	}
}
