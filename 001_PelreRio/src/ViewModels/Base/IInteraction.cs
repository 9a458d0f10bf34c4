/*
 * Lets a view model raise a request event, either with no data or with a value of type T carried
 * in ValueEventArgs.
 */
using System;

namespace PelreRio.ViewModels.Base
{
    public interface IInteraction
    {
        event EventHandler Requested;
    }

    public interface IInteraction<T>
    {
        event EventHandler<ValueEventArgs<T>> Requested;
    }
}
