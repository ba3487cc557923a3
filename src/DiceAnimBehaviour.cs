/*
 * While this state has played past 90% of its cycle and layer 0 isn't already transitioning,
 * cross-fades to a randomly chosen entry of availableTransitions.
 */
using UnityEngine;

public class DiceAnimBehaviour : StateMachineBehaviour
{
    public string[] availableTransitions;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > .9f && !animator.IsInTransition(0))
        {
            animator.CrossFade(availableTransitions[Random.Range(0, availableTransitions.Length)], .02f);
        }
    }
}
