/*
 * Stacks the listed widget rects downward on each enable, in edit mode as well, each gapY below
 * the one before. With gapY 35, the third widget sits at y = -70.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIStatWidget_Group : MonoBehaviour
{
    public RectTransform _rect;
    public RectTransform[] widgets;
    public int gapY = 35;

    /// <summary>
    /// The ContextMenu attribute also lets this layout run from the inspector menu.
    /// </summary>
    [ContextMenu("Format")]
    void OnEnable()
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].anchoredPosition = new Vector2(0f, i * - gapY);
        }
    }
}
