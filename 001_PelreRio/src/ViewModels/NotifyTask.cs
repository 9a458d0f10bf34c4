/*
 * Wraps a task-returning delegate so a bound view can follow it. The private constructor starts
 * the delegate at once through Watch, which catches any exception, stores it in Exception and
 * hands it to the optional callback. Either way, Watch then raises change notices for the three
 * status flags.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Starts a task and reports its completion through property changes, so a view can bind to
    /// it. A failure goes to onException instead of being rethrown.
    /// </summary>
    public sealed class NotifyTask : INotifyPropertyChanged
    {
        private NotifyTask(Func<Task> task, Action<Exception> onException)
        {
            Task = Watch(task, onException);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task Task { get; }

        public bool IsCompleted => Task.IsCompleted;

        public bool IsNotCompleted => !Task.IsCompleted;

        /// <summary>
        /// Read from Exception rather than Task.IsFaulted, because Watch catches the delegate's
        /// exception, so Task does not fault from it.
        /// </summary>
        public bool IsFaulted => Exception != null;

        public Exception Exception { get; private set; }

        public static NotifyTask Create(Func<Task> task, Action<Exception> onException = null)
            => new NotifyTask(task, onException);

        private async Task Watch(Func<Task> task, Action<Exception> onException)
        {
            try
            {
                await task();
            }
            catch (Exception ex)
            {
                Exception = ex;
                onException?.Invoke(ex);
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotCompleted)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
        }
    }
}
