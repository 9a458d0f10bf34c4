using System.Threading.Tasks;
using PelreRio.Sandbox;

namespace PelreRio.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without being awaited; its failure is caught by the service sandbox
        /// as a background run.
        /// </summary>
        public static void RunInSandbox(this Task task)
        {
            TypeLocator.Resolve<IServiceSandbox>().Run(() => task, false);
        }
    }
}
