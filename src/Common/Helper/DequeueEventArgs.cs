using System;

namespace Common.Helper
{
    public class DequeueEventArgs<T> : EventArgs
    {
        public DequeueEventArgs(T data)
        {
            Data = data;
        }

        /// <summary>
        /// Set only by the constructor; handlers cannot replace it.
        /// </summary>
        public T Data { get; }
    }
}
