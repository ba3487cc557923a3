using UnityEngine;

// The menus' input: Confirm marks a submit, Cancel goes to the top container; nothing while blocked.
public class SprocketInputModule : MonoBehaviour
{
	public static SprocketInputModule inst = null;
	public static float realTimeBlocker = 0f;

	public PlayerBindings interfaceBinding;
	public bool blockInput = false;

	void Awake()
	{
		inst = this;
		realTimeBlocker = UIKey.lastSubmitTime = 0f;
		interfaceBinding = PlayerBindings.CreateWithDefaultBindings();
	}

	void Update()
	{
		UIContainer container = UIContainer.currentContainer;
		if (blockInput || Time.unscaledTime < realTimeBlocker || container == null)
			return;
		if (interfaceBinding.Confirm.WasReleased)
			UIKey.lastSubmitTime = Time.time;
		if (interfaceBinding.Cancel.WasReleased)
			container.Cancel();
	}

	public bool IsMouseOrTouchOverUI()
	{
		return false;
	}
}
