// Stand-in for the UniRx reactive library: Unit, Subject<T>, the Subscribe overloads and the
// operators the game calls (Take, Throttle timed on the engine's scaled clock).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    // The value of a stream that carries no data.
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default(Unit);

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    // Sends each value to the observers subscribed at that moment; after OnCompleted/OnError it
    // is stopped and answers later subscribers with the same end.
    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        private bool _stopped;
        private Exception _error;

        public void OnNext(T value)
        {
            if (_stopped) return;
            foreach (var o in _observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (_stopped) return;
            _stopped = true;
            _error = error;
            var list = _observers.ToArray();
            _observers.Clear();
            foreach (var o in list) o.OnError(error);
        }

        public void OnCompleted()
        {
            if (_stopped) return;
            _stopped = true;
            var list = _observers.ToArray();
            _observers.Clear();
            foreach (var o in list) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_stopped)
            {
                if (_error != null) observer.OnError(_error);
                else observer.OnCompleted();
                return new ActionDisposable(null);
            }
            _observers.Add(observer);
            return new ActionDisposable(() => _observers.Remove(observer));
        }
    }

    internal class ActionDisposable : IDisposable
    {
        private Action _dispose;

        public ActionDisposable(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            var d = _dispose;
            _dispose = null;
            d?.Invoke();
        }
    }

    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;
        private bool _stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            _onNext = onNext;
            _onError = onError;
            _onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!_stopped) _onNext(value);
        }

        public void OnError(Exception error)
        {
            if (_stopped) return;
            _stopped = true;
            _onError(error);
        }

        public void OnCompleted()
        {
            if (_stopped) return;
            _stopped = true;
            _onCompleted();
        }
    }

    // An observable made from its Subscribe function.
    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            _subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer);
    }

    public static class ObservableExtensions
    {
        // An error with no handler is thrown, as UniRx does.
        private static readonly Action<Exception> Throw = e => throw e;
        private static readonly Action Nop = () => { };

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new AnonymousObserver<T>(onNext, Throw, Nop));
    }

    public static class Observable
    {
        // Passes on the first count values, then completes and leaves the source.
        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            // A count of zero or less lets no value through, and the result completes only when
            // the source does; UniRx's Take throws on a negative count and completes at once on
            // zero.
            return new AnonymousObservable<T>(observer =>
            {
                int left = count;
                IDisposable upstream = null;
                bool done = false;
                var self = new ActionDisposable(() =>
                {
                    done = true;
                    upstream?.Dispose();
                });
                upstream = source.Subscribe(new AnonymousObserver<T>(v =>
                {
                    if (done || left <= 0) return;
                    left--;
                    observer.OnNext(v);
                    if (left == 0)
                    {
                        observer.OnCompleted();
                        self.Dispose();
                    }
                }, observer.OnError, observer.OnCompleted));
                if (done) upstream.Dispose();
                return self;
            });
        }

        // Sends the latest value once dueTime of scaled engine time has passed with no newer
        // value; checked each frame on the main-thread dispatcher.
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return new AnonymousObservable<T>(observer =>
            {
                var state = new ThrottleState<T>(observer, (float)dueTime.TotalSeconds);
                state.Upstream = source.Subscribe(state);
                return state;
            });
        }

        private class ThrottleState<T> : IObserver<T>, IDisposable
        {
            private readonly IObserver<T> _observer;
            private readonly float _seconds;
            private T _value;
            private bool _hasValue;
            private float _due;
            private bool _waiting;
            private bool _disposed;
            public IDisposable Upstream;

            public ThrottleState(IObserver<T> observer, float seconds)
            {
                _observer = observer;
                _seconds = seconds;
            }

            public void OnNext(T value)
            {
                if (_disposed) return;
                _value = value;
                _hasValue = true;
                _due = Time.time + _seconds;
                if (_waiting) return;
                _waiting = true;
                MainThreadDispatcher.StartUpdateMicroCoroutine(Wait());
            }

            private IEnumerator Wait()
            {
                while (!_disposed && Time.time < _due) yield return null;
                _waiting = false;
                if (_disposed || !_hasValue) yield break;
                _hasValue = false;
                _observer.OnNext(_value);
            }

            public void OnError(Exception error)
            {
                if (_disposed) return;
                Dispose();
                _observer.OnError(error);
            }

            // A pending value is sent before the completion.
            public void OnCompleted()
            {
                if (_disposed) return;
                bool send = _hasValue;
                Dispose();
                if (send) _observer.OnNext(_value);
                _observer.OnCompleted();
            }

            public void Dispose()
            {
                _disposed = true;
                Upstream?.Dispose();
            }
        }
    }
}
