/*
 * Event data carrying one read-only value of type T, set once.
 */
using System;

namespace PelreRio.ViewModels.Base
{
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
