/*
 * Keeps observers in the order they were attached and passes itself to each one's Update on
 * Notify. Detach removes only the first match, so an observer attached twice is notified twice.
 */
using System.Collections.Generic;

namespace $RootNamespace$
{
    /// <summary>
    /// Keeps its observers and notifies them of any state change.
    /// </summary>
    public class $SubjectName$
    {
        private readonly List<IObserver> _observers = new List<IObserver>();

        public void Attach(IObserver observer)
        {
            _observers.Add(observer);
        }

        public void Detach(IObserver observer)
        {
            _observers.Remove(observer);
        }

        public void Notify()
        {
            foreach (IObserver observer in _observers)
            {
                observer.Update(this);
            }
        }
    }
}
