using UnityEngine;

// A watch-an-ad button: disabled while no ad is available, refreshed when asked to.
public class UIKey_AdButton : UIKey
{
	public bool updateNow = false;

	void Update()
	{
		if (updateNow)
		{
			updateNow = false;
			SetDisabled(!AdManager.inst.IsAdAvailable);
		}
	}
}
