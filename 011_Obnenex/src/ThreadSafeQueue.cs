using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// Simple thread-safe queue.
	/// </summary>
    /// <example>
	/// This sample shows how to create a thread-safe queue.
	/// <code>
	///	using System;
	///	using Obnenex;
	///	
	///	namespace MyNamespace
	///	{
	///	    public class MyThreadSafeQueue : ThreadSafeQueue<int>
	///	    {
	///         public MyThreadSafeQueue()
	///	        {
	///         }
	///	    }
	/// }
	/// </code>
	/// </example>
	public class ThreadSafeQueue<T> : IDisposable
	{
		Mutex m_mutex = new Mutex();

		Queue<T> m_queue = new Queue<T>();

		/// <summary>
		/// A new queue is empty, so the empty event starts signalled and the not-empty one
		/// unsignalled.
		/// </summary>
		EventWaitHandle m_emptyEvent = new EventWaitHandle(true, EventResetMode.ManualReset);

		EventWaitHandle m_notEmptyEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		/// <summary>
		/// True once the object has been disposed.
		/// </summary>
		bool _disposed = false;

		/// <summary>
		/// Releases the mutex and the events.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Implementation of Dispose(), called by Dispose().
		/// </summary>
		/// <param name="disposing">True when disposed by Dispose().</param>
		protected virtual void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					try
					{
						m_mutex.Dispose();
					}
					catch(Exception)
					{
					}
					m_mutex = null;

					try
					{
						m_emptyEvent.Dispose();
					}
					catch(Exception)
					{
					}
					m_emptyEvent = null;

					try
					{
						m_notEmptyEvent.Dispose();
					}
					catch(Exception)
					{
					}
					m_notEmptyEvent = null;
				}
				_disposed = true;
			}
		}


		/// <summary>
		/// Destructor. Logs an error if Dispose() was not called prior to destruction.
		/// </summary>
		~ThreadSafeQueue()
		{
			if(!_disposed)
			{
				SystemLog.Error("Obnenex.~ThreadSafeQueue: not disposed!");
			}
		}
		

		/// <summary>
		/// Make queue empty.
		/// </summary>
		public void Clear()
		{
			// Clear signals empty, so a thread blocked in WaitForEmpty is released even though no
			// items were dequeued.
			m_mutex.WaitOne();
			m_queue.Clear();
			m_notEmptyEvent.Reset();
			m_emptyEvent.Set();
			m_mutex.ReleaseMutex();
		}


		/// <summary>
		/// Add an item to the tail of the queue.
		/// </summary>
		/// <param name="item"></param>
		public void Enqueue(T item)
		{
			m_mutex.WaitOne();
			m_queue.Enqueue(item);
			// The events are changed under the mutex, so the not-empty event is set whenever at
			// least one item is queued.
			m_emptyEvent.Reset();
			m_notEmptyEvent.Set();
			m_mutex.ReleaseMutex();
		}


		/// <summary>
		/// Returns the item at the head of the queue an removes it from the queue.
		/// Does not block if the queue is empty.
		/// </summary>
		public T Dequeue()
		{
			T item = default(T);
			m_mutex.WaitOne();
			// An empty queue returns default(T), which is null for reference types, instead of
			// blocking or throwing.
			if (m_queue.Count > 0)
			{
				item = m_queue.Dequeue();
				// The events change only when the last item leaves. While items remain, the
				// not-empty event stays set.
				if (m_queue.Count == 0)
				{
					m_notEmptyEvent.Reset();
					m_emptyEvent.Set();
				}
			}
			m_mutex.ReleaseMutex();
			return item;
		}


		/// <summary>
		/// Wait until there are no more items in the queue.
		/// </summary>
		/// <param name="millisecondsTimeout">Timeout in milliseconds</param>
		/// <returns>True if successful, false if timed out</returns>
		public bool WaitForEmpty(int millisecondsTimeout = System.Threading.Timeout.Infinite)
		{
			return m_emptyEvent.WaitOne(millisecondsTimeout);
		}


		/// <summary>
		/// Wait until there is at least one item in the queue.
		/// </summary>
		/// <param name="millisecondsTimeout">Timeout in milliseconds</param>
		/// <returns>True if successful, false if timed out</returns>
		public bool WaitForNotEmpty(int millisecondsTimeout = System.Threading.Timeout.Infinite)
		{
			return m_notEmptyEvent.WaitOne(millisecondsTimeout);
		}


		/// <summary>
		/// Queue count.
		/// </summary>
		public int Count
		{
			get
			{
				m_mutex.WaitOne();
				int cnt = m_queue.Count;
				m_mutex.ReleaseMutex();
				return cnt;
			}
		}
	}
}
