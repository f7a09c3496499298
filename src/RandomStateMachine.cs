using UnityEngine;

/// <summary>
/// On each entry into its animator state, sets "RandomInt" to 0, 1 or 2, since the integer
/// Random.Range excludes 3.
/// </summary>
public class RandomStateMachine : StateMachineBehaviour
{

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("RandomInt", Random.Range(0, 3));

        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
}
