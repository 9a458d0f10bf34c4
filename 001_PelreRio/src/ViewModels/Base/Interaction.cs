/*
 * Signals requests to Requested subscribers: Raise fires with empty args, the generic form wraps
 * its value in ValueEventArgs, and with no subscribers Raise does nothing.
 */
using System;

namespace PelreRio.ViewModels.Base
{
    public class Interaction : IInteraction
    {
        public event EventHandler? Requested;

        public void Raise()
        {
            Requested?.Invoke(sender: this, e: EventArgs.Empty);
        }
    }

    public class Interaction<T> : IInteraction<T>
    {
        public event EventHandler<ValueEventArgs<T>>? Requested;

        public void Raise(T request )
        {
            Requested?.Invoke(sender: this, e: new ValueEventArgs<T>(value: request));
        }
    }
}
