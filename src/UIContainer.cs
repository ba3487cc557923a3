using System.Collections.Generic;
using UnityEngine;

// The panel stack. Pushed: the covered one loses focus (CameFromSomewhere), the new one gains it (its focusReason).
// Popped or cleared: each removed one loses focus (FocusMovedDownStack), the one revealed regains it (FocusMovedDownStack).
public abstract class UIContainer : MonoBehaviour
{
	public static List<UIContainer> containerStack = new List<UIContainer>();

	public static UIContainer currentContainer
	{
		get { return containerStack.Count > 0 ? containerStack[containerStack.Count - 1] : null; }
	}

	public ContainerFocusReason focusReason = ContainerFocusReason.Spawn;
	public bool cancelGoesBack = false;

	public bool selected
	{
		get { return currentContainer == this; }
	}

	public bool IsInContainerStack()
	{
		return containerStack.Contains(this);
	}

	public void FocusOnThis()
	{
		FocusOnThis(focusReason);
	}

	public void FocusOnThis(ContainerFocusReason reason)
	{
		if (IsInContainerStack())
		{
			if (!selected)
				PopTo(containerStack.IndexOf(this) + 1);
			return;
		}
		UIContainer covered = currentContainer;
		containerStack.Add(this);
		if (covered != null)
			covered.OnLostFocus(ContainerFocusReason.CameFromSomewhere);
		OnGainedFocus(reason);
	}

	public void CancelInput()
	{
		if (IsInContainerStack())
			PopTo(containerStack.IndexOf(this));
	}

	public static void ForceGoBack()
	{
		if (containerStack.Count > 0)
			PopTo(containerStack.Count - 1);
	}

	public static void ClearContainerStack()
	{
		List<UIContainer> removed = new List<UIContainer>(containerStack);
		containerStack.Clear();
		for (int i = removed.Count - 1; i >= 0; i--)
			removed[i].OnLostFocus(ContainerFocusReason.FocusMovedDownStack);
	}

	static void PopTo(int count)
	{
		List<UIContainer> removed = containerStack.GetRange(count, containerStack.Count - count);
		containerStack.RemoveRange(count, removed.Count);
		UIContainer revealed = currentContainer;
		for (int i = removed.Count - 1; i >= 0; i--)
			removed[i].OnLostFocus(ContainerFocusReason.FocusMovedDownStack);
		if (revealed != null && revealed == currentContainer)
			revealed.OnGainedFocus(ContainerFocusReason.FocusMovedDownStack);
	}

	// The Cancel input: the container's own handling, then back if it has a plain back key.
	public void Cancel()
	{
		OnCancel();
		if (cancelGoesBack)
			CancelInput();
	}

	protected virtual void OnGainedFocus(ContainerFocusReason reason)
	{
	}

	protected virtual void OnLostFocus(ContainerFocusReason reason)
	{
	}

	protected virtual void OnCancel()
	{
	}

	void OnDestroy()
	{
		containerStack.Remove(this);
	}
}
