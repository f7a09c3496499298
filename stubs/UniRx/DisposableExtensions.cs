// Stand-in for UniRx's AddTo: ties a subscription to a game object, which disposes it when the
// object is destroyed (through a small hidden component on that object).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return disposable.AddTo(component.gameObject);
        }

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var holder = gameObject.GetComponent<DisposeOnDestroy>();
            if (holder == null) holder = gameObject.AddComponent<DisposeOnDestroy>();
            holder.Add(disposable);
            return disposable;
        }
    }

    // Disposes what was added to it when its object is destroyed. An object that was never
    // active gets no OnDestroy, so while it is inactive the dispatcher watches for its end.
    public class DisposeOnDestroy : MonoBehaviour
    {
        [NonSerialized] private List<IDisposable> _items = new List<IDisposable>();
        [NonSerialized] private bool _watched;

        internal void Add(IDisposable item)
        {
            if (_items == null) _items = new List<IDisposable>();
            _items.Add(item);
            if (_watched || gameObject.activeInHierarchy) return;
            _watched = true;
            MainThreadDispatcher.StartUpdateMicroCoroutine(Watch(gameObject));
        }

        private IEnumerator Watch(GameObject go)
        {
            while (go != null) yield return null;
            DisposeAll();
        }

        private void OnDestroy()
        {
            DisposeAll();
        }

        private void DisposeAll()
        {
            if (_items == null) return;
            var list = _items.ToArray();
            _items.Clear();
            foreach (var d in list) d.Dispose();
        }
    }
}
