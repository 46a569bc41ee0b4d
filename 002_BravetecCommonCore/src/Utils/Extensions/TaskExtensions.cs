namespace Bravetec.Common.Core.Utils.Extensions
{
    using System.Threading.Tasks;
    /// <summary>
    /// The body is empty, so calling Forget only marks a task as intentionally not awaited. The
    /// task runs the same either way.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Use when you're not going to await a Task
        /// </summary>
        /// <param name="task">task</param>
        public static void Forget(this Task task)
        {
        }
    }
}
