// Stand-in for Unity's Animator: no animation is evaluated. It records parameters, triggers and
// the states entered, holds the humanoid bones the scene set-up gave it, and calls the
// StateMachineBehaviours attached to a state when that state is entered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<HumanBodyBones, Transform> _bones = new Dictionary<HumanBodyBones, Transform>();
        private Dictionary<string, (float length, StateMachineBehaviour[] behaviours)> _states = new Dictionary<string, (float, StateMachineBehaviour[])>();
        private Dictionary<string, string> _transitions = new Dictionary<string, string>();
        private Dictionary<string, int> _integers = new Dictionary<string, int>();
        private List<string> _pendingTriggers = new List<string>();

        public bool applyRootMotion { get; set; }

        // The record of what the game asked for (not Unity API): the state last entered, every
        // state entered in order, every trigger set in order and the last one.
        public string CurrentState { get; private set; }
        public List<string> PlayedStates { get; private set; } = new List<string>();
        public List<string> Triggers { get; private set; } = new List<string>();
        public string LastTrigger => Triggers.Count > 0 ? Triggers[Triggers.Count - 1] : null;

        // Scene set-up by the host (not Unity API): bones, states with their length and
        // behaviours, and trigger transitions taken from any state.
        public void SetBone(HumanBodyBones bone, Transform t) => _bones[bone] = t;

        public void AddState(string stateName, float length, params StateMachineBehaviour[] behaviours) => _states[stateName] = (length, behaviours);

        public void AddTransition(string trigger, string toState) => _transitions[trigger] = toState;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => _bones.TryGetValue(humanBoneId, out var t) ? t : null;

        // A trigger stays set until a transition uses it, on the animator's next Update.
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            if (!_pendingTriggers.Contains(name))
            {
                _pendingTriggers.Add(name);
            }
        }

        public void SetInteger(string name, int value) => _integers[name] = value;

        public int GetInteger(string name) => _integers.TryGetValue(name, out var v) ? v : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(stateName, normalizedTime);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Enter(stateName, 0f);

        private void Update()
        {
            foreach (var trigger in _pendingTriggers.ToArray())
            {
                if (_transitions.TryGetValue(trigger, out var toState))
                {
                    _pendingTriggers.Remove(trigger);
                    Enter(toState, 0f);
                }
            }
        }

        private void Enter(string stateName, float normalizedTime)
        {
            if (CurrentState != null && _states.TryGetValue(CurrentState, out var old))
            {
                foreach (var b in old.behaviours)
                {
                    b.OnStateExit(this, new AnimatorStateInfo(CurrentState, old.length, 1f), 0);
                }
            }
            CurrentState = stateName;
            PlayedStates.Add(stateName);
            if (_states.TryGetValue(stateName, out var state))
            {
                foreach (var b in state.behaviours)
                {
                    b.OnStateEnter(this, new AnimatorStateInfo(stateName, state.length, normalizedTime), 0);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float normalizedTime { get; }

        // Matches the full name ("Layer.State") or the part after the last dot.
        public bool IsName(string name) => name == _name || (_name != null && _name.EndsWith("." + name));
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
