/*
 * Base for shop widgets: hidden by default through ShouldShowWidget, with an empty Populate that
 * subclasses override and call.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget : MonoBehaviour
{
    public GameObject root;
    public RectTransform _rectTransform;

    public virtual bool ShouldShowWidget()
    {
        return false;
    }

    public virtual void Populate()
    {
    }
}
