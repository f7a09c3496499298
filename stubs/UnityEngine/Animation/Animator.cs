// Stand-in for Unity's Animator: no animation is evaluated. It holds the humanoid bones the scene
// set-up gave it, takes the trigger transitions the set-up gave it and calls the
// StateMachineBehaviours attached to a state when that state is entered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<HumanBodyBones, Transform> _bones = new Dictionary<HumanBodyBones, Transform>();
        private Dictionary<string, (float length, StateMachineBehaviour[] behaviours)> _states = new Dictionary<string, (float, StateMachineBehaviour[])>();
        private Dictionary<string, string> _transitions = new Dictionary<string, string>();
        private List<string> _pendingTriggers = new List<string>();
        private string _current;

        public bool applyRootMotion { get; set; }

        // Scene set-up by the host (not Unity API): bones, states with their length and
        // behaviours, and trigger transitions taken from any state.
        public void SetBone(HumanBodyBones bone, Transform t) => _bones[bone] = t;

        public void AddState(string stateName, float length, params StateMachineBehaviour[] behaviours) => _states[stateName] = (length, behaviours);

        public void AddTransition(string trigger, string toState) => _transitions[trigger] = toState;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => _bones.TryGetValue(humanBoneId, out var t) ? t : null;

        // A trigger stays set until a transition uses it, on the animator's next Update.
        public void SetTrigger(string name)
        {
            if (!_pendingTriggers.Contains(name))
            {
                _pendingTriggers.Add(name);
            }
        }

        // Nothing reads the parameters back.
        public void SetInteger(string name, int value)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(stateName);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Enter(stateName);

        private void Update()
        {
            foreach (var trigger in _pendingTriggers.ToArray())
            {
                if (_transitions.TryGetValue(trigger, out var toState))
                {
                    _pendingTriggers.Remove(trigger);
                    Enter(toState);
                }
            }
        }

        private void Enter(string stateName)
        {
            if (_current != null && _states.TryGetValue(_current, out var old))
            {
                foreach (var b in old.behaviours)
                {
                    b.OnStateExit(this, new AnimatorStateInfo(old.length), 0);
                }
            }
            _current = stateName;
            if (_states.TryGetValue(stateName, out var state))
            {
                foreach (var b in state.behaviours)
                {
                    b.OnStateEnter(this, new AnimatorStateInfo(state.length), 0);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
