// Stand-in for UniRx's MainThreadDispatcher: coroutines and update / fixed-update micro-coroutines
// run by a hidden runner object on the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UniRx
{
    public static class MainThreadDispatcher
    {
        private static DispatcherRunner _runner;

        // Made lazily, and again after the engine destroyed it.
        private static DispatcherRunner Runner
        {
            get
            {
                if (_runner == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<DispatcherRunner>();
                }
                return _runner;
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine) => Runner.StartCoroutine(routine);

        // MoveNext once per Update of the runner, from the next one on; only `yield return null`.
        public static void StartUpdateMicroCoroutine(IEnumerator routine) => Runner.Updates.Add(routine);

        // MoveNext once per FixedUpdate of the runner, from the next one on.
        public static void StartFixedUpdateMicroCoroutine(IEnumerator routine) => Runner.FixedUpdates.Add(routine);
    }

    public class DispatcherRunner : MonoBehaviour
    {
        [NonSerialized] internal List<IEnumerator> Updates = new List<IEnumerator>();
        [NonSerialized] internal List<IEnumerator> FixedUpdates = new List<IEnumerator>();

        private void Update() => Step(Updates);

        private void FixedUpdate() => Step(FixedUpdates);

        // Runs the routines present at the start of the pass; one that ends or throws is removed.
        private static void Step(List<IEnumerator> routines)
        {
            foreach (var r in routines.ToArray())
            {
                bool alive;
                try
                {
                    alive = r.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    alive = false;
                }
                if (!alive) routines.Remove(r);
            }
        }
    }
}
