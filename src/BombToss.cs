/*
 * An animator state behaviour that calls Character.Instance.BombToss with the entered state's
 * length in seconds.
 */
using UnityEngine;

public class BombToss : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        BombIt.Character.Instance.BombToss(stateInfo.length);
    }
}
