/*
 * Thin push-only event types over a UniRx Subject: Fire sends a value to current subscribers, and
 * Subscribe forwards only OnNext to the given observer, so the observer's OnError and OnCompleted
 * are never called through it.
 */
using System;
using UniRx;

namespace SignalsFramework
{
    public class Signal : IObservable<Unit>
    {
        private readonly Subject<Unit> _signalStream = new Subject<Unit>();

        public void Fire()
        {
            _signalStream.OnNext(Unit.Default);
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            return _signalStream.Subscribe(observer.OnNext);
        }
    }
    
    public class Signal<T> : IObservable<T>
    {
        private readonly Subject<T> _signalStream = new Subject<T>();

        public void Fire(T data)
        {
            _signalStream.OnNext(data);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _signalStream.Subscribe(observer.OnNext);
        }
    }
}
