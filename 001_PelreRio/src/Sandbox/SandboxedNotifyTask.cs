/*
 * Runs an async delegate inside an IServiceSandbox, resolved once and lazily, and returns the
 * NotifyTask that NotifyTask.Create builds around it, passing the optional exception callback
 * through.
 */
using System;
using System.Threading.Tasks;
using PelreRio.ViewModels;

namespace PelreRio.Sandbox
{
    public static class SandboxedNotifyTask
    {
        /// <summary>
        /// Resolution happens on the first Create call rather than at type load.
        /// </summary>
        private static readonly Lazy<IServiceSandbox> serviceSandbox = new Lazy<IServiceSandbox>(TypeLocator.Resolve<IServiceSandbox>);

        public static NotifyTask Create(Func<Task> task, Action<Exception> onException = null)
            => NotifyTask.Create(() => serviceSandbox.Value.Run(task, true), onException);
    }
}
