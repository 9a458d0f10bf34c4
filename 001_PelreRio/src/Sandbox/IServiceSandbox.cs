/*
 * Runs a supplied async delegate, which is flagged as foreground work by default.
 */
using System;
using System.Threading.Tasks;

namespace PelreRio.Sandbox
{
    public interface IServiceSandbox
    {
        Task Run(Func<Task> task, bool isRunningInForeground = true);
    }
}
