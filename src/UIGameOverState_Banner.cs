/*
 * Banner panel that uses the base slide-in, wait and completion unchanged.
 */
using UnityEngine;

public class UIGameOverState_Banner : UIGameOverState {
    public override void Play(bool fast = false)
    {
        base.Play(fast);
    }

    public override void Complete()
    {
        base.Complete();
    }
}
