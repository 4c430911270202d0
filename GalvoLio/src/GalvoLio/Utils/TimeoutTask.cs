using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using WelreVik;

namespace GalvoLio.Utils
{
    /// <summary>
    /// Class for executing a task with time out
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public class TimeoutTask<TResult>
    {
        /// <summary>
        /// Create a async task to run taskAction with timeout
        /// </summary>
        /// <param name="taskAction">The task that will be executed</param>
        /// <param name="timeout">Timeout in mili seconds</param>
        /// <param name="exceptionHandler">Exception handler, will call when an exception is thrown</param>
        /// <param name="timeoutHandler">Timeout handler, will call when the task is timeout</param>
        /// <param name="method">Member who invokes Create(). This arg is not need to input normally</param>
        /// <returns>The task to create</returns>
        public async static Task<TResult> Create(Func<Task<TResult>> taskAction,
            int timeout, 
            Func<Exception, TResult> exceptionHandler=null, 
            Func<TResult> timeoutHandler=null,
            [CallerMemberName] string method=null)
        {
            // Returned unchanged when a timeout or exception has no handler.
            TResult ret = default(TResult);
            try
            {
                var tokenSrc = new System.Threading.CancellationTokenSource();

                // The token only stops the task from starting; once running, taskAction never sees
                // it, so it keeps running after a timeout.
                var task = Task.Run(taskAction, tokenSrc.Token);
                Task finishTask;
                // Zero or negative timeout waits without a limit.
                if (timeout > 0)
                {
                    // Whichever finishes first wins; a faulting task also completes first and its
                    // exception is rethrown by the await below.
                    finishTask = await Task.WhenAny(task, Task.Delay(timeout));
                }
                else
                {
                    finishTask = task;
                }

                if (task == finishTask)
                {
                    ret = await task;
                }
                else
                {
                    // Cancelling only marks the token; the abandoned task's result and errors are
                    // dropped.
                    tokenSrc.Cancel();
                    Logging.Write("{0} from {1} aborted", taskAction, method != null ? method : "Unknown");
                    if (timeoutHandler != null)
                    {
                        ret = timeoutHandler();
                    }
                }
            }
            catch (Exception e)
            {
                Logging.WriteException(e);
                if (exceptionHandler != null)
                {
                    ret = exceptionHandler(e);
                }
            }
            return ret;
        }
    }
}
