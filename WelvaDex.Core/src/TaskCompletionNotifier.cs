/*
 * Wraps a task so data-bound UI can observe it. The state properties read straight from the task,
 * and when the task finishes a continuation raises PropertyChanged for the properties that
 * changed. A task that is already complete gets no continuation, since bindings read its final
 * values directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace WelvaDex.Core
{
    public sealed class TaskCompletionNotifier<TResult> : INotifyPropertyChanged
    {
        public TaskCompletionNotifier(Task<TResult> task)
        {
            Task = task;
            if (!task.IsCompleted)
            {
                // Runs the continuation on the caller's synchronization context when there is one,
                // typically the UI thread, so handlers can touch bound controls. Otherwise it uses
                // the current task scheduler.
                var scheduler = (SynchronizationContext.Current == null) 
                    ? TaskScheduler.Current 
                    : TaskScheduler.FromCurrentSynchronizationContext();

                task.ContinueWith(t =>
                {
                    // Copied to a local so the handler checked for null is the one invoked. If
                    // nobody is subscribed at completion, no notification is sent.
                    var propertyChanged = PropertyChanged;
                    if (propertyChanged != null)
                    {
                        propertyChanged(this, new PropertyChangedEventArgs("IsCompleted"));
                        // IsCompleted is raised in every case. After that, cancellation raises
                        // IsCanceled, a fault raises IsFaulted and ErrorMessage, and success
                        // raises IsSuccessfullyCompleted and Result.
                        if (t.IsCanceled)
                            propertyChanged(this, new PropertyChangedEventArgs("IsCanceled"));
                        else if (t.IsFaulted)
                        {
                            propertyChanged(this, new PropertyChangedEventArgs("IsFaulted"));
                            propertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
                        }
                        else
                        {
                            propertyChanged(this, new PropertyChangedEventArgs("IsSuccessfullyCompleted"));
                            propertyChanged(this, new PropertyChangedEventArgs("Result"));
                        }
                    }
                }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
            }
        }

        public Task<TResult> Task { get; private set; }

        /// <summary>
        /// Returns default unless the task ran to completion, so a binding never blocks on or
        /// rethrows from Task.Result.
        /// </summary>
        public TResult Result
        {
            get 
            { 
                return (Task.Status == TaskStatus.RanToCompletion)
                    ? Task.Result 
                    : default(TResult);
            }
        }
        public bool IsCompleted { get { return Task.IsCompleted; } }
        public bool IsSuccessfullyCompleted { get { return Task.Status == TaskStatus.RanToCompletion; } }
        public bool IsCanceled { get { return Task.IsCanceled; } }
        public bool IsFaulted { get { return Task.IsFaulted; } }
        /// <summary>
        /// A faulted task's Exception is an AggregateException, so the message is taken from its
        /// inner exception. The value is null when the task has not faulted.
        /// </summary>
        public string ErrorMessage { get { return Task.Exception?.InnerException?.Message; } }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
