/*
 * Produces a value once on the thread pool and makes it directly awaitable: GetAwaiter forces the
 * inner Lazy, so the first await starts the factory and later awaits reuse that task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MimeTor.Data
{
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        private readonly Lazy<Task<T>> instance;
        public AsyncLazy(Func<T> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public AsyncLazy(Func<Task<T>> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return instance.Value.GetAwaiter();
        }
    }
}
