/*
 * Shows an optional frame-time and frame-rate readout, toggled by the save's showFrameRate flag
 * and refreshed every updateFrequency seconds of unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel_FrameCounter : MonoBehaviour
{
	public GameObject _root;
	public UnityEngine.UI.Text frameText;
	public UnityEngine.UI.Text perSecond;

	public float updateFrequency = 0.25f;
	private float nextUpdate;

	private void Update()
	{
		if(GM.inst.currentSaveData == null) {
			return;
		}

		if(_root.activeSelf != GM.inst.currentSaveData.showFrameRate) {
			_root.SetActive(GM.inst.currentSaveData.showFrameRate);
		}
		if(Time.unscaledTime > nextUpdate) {
			if(_root.activeInHierarchy) {
				// Values come from the latest frame alone, not an average: 0.02 s gives "20ms" and
				// "50FPS".
				frameText.text = string.Format("{0}ms", 
					(int)(Time.unscaledDeltaTime * 1000f));

				perSecond.text = string.Format("{0}FPS", 
					(int)((1/Time.unscaledDeltaTime)));

				nextUpdate = updateFrequency + Time.unscaledTime;
			}
		}
	}
}
