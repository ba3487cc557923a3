using UnityEngine;

// A real-money purchase button: disabled once the item it sells is owned.
public class UIKey_IAPButton : UIKey
{
	public IAPItem item;

	void OnEnable()
	{
		UpdateButton();
	}

	public void UpdateButton()
	{
		SaveData save = GM.inst.currentSaveData;
		SetDisabled(item == IAPItem.TimeDoubler ? save.hasTimeDoubler : item == IAPItem.VIPPass ? save.vipPass : item == IAPItem.AutoDigBots && save.autoBots);
	}
}
