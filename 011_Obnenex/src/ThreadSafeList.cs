using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// Simple  thread-safe list.
	/// </summary>
	public class ThreadSafeList<T> : IDisposable
	{
		/// <summary>
		/// Signature of predicate functions used by FindAll().
		/// </summary>
		/// <param name="item">Item to test</param>
		/// <param name="match">Value to match against</param>
		public delegate bool BinaryPredicate(T item, object match);

		/// <summary>
		/// The mutex is owned per thread, so Claim and Release must run on the same thread. It is
		/// re-entrant: a thread that claims twice must release twice.
		/// </summary>
		Mutex _mutex = new Mutex();

		List<T> _list = new List<T>();

		/// <summary>
		/// A new list is empty, so the empty event starts signalled and the not-empty one
		/// unsignalled.
		/// </summary>
		EventWaitHandle _emptyEvent = new EventWaitHandle(true, EventResetMode.ManualReset);

		EventWaitHandle _notEmptyEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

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
					// Release managed resources:
					try
					{
						_mutex.Dispose();
					}
					catch(Exception)
					{
					}
					_mutex = null;

					try
					{
						_emptyEvent.Dispose();
					}
					catch(Exception)
					{
					}
					_emptyEvent = null;

					try
					{
						_notEmptyEvent.Dispose();
					}
					catch(Exception)
					{
					}
					_notEmptyEvent = null;
				}

				_disposed = true;
			}
		}


		/// <summary>
		/// Destructor. Logs an error if Dispose() was not called prior to destruction.
		/// </summary>
		~ThreadSafeList()
		{
			if(!_disposed)
			{
				SystemLog.Error("Obnenex.~ThreadSafeList: not disposed!");
			}
		}


		/// <summary>
		/// Number of items in the list.
		/// </summary>
		public int Count
		{
			get
			{
				Claim();
				int count = _list.Count;
				Release();
				return count;
			}
		}


		/// <summary>
		/// Removes all items from the list.
		/// </summary>
		public void Clear()
		{
			Claim();
			_list.Clear();
			Release();
		}


		/// <summary>
		/// Adds an item to the end of the list.
		/// </summary>
		/// <param name="item"></param>
		public void Add(T item)
		{
			Claim();
			_list.Add(item);
			Release();
		}


		/// <summary>
		/// Inserts an item at the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		public void Insert(int index, T item)
		{
			Claim();
			try
			{
				_list.Insert(index, item);
			}
			catch(Exception e)
			{
				// The mutex is released before rethrowing, so a bad index or a failing comparison
				// does not leave the list locked.
				Release();
                throw e;
			}
			Release();
		}


		/// <summary>
		/// Removes the given item from the list.
		/// </summary>
		/// <param name="item"></param>
		public void Remove(T item)
		{
			Claim();
			try
			{
				_list.Remove(item);
			}
			catch(Exception e)
			{
				Release();
                throw e;
			}
			Release();
		}


		/// <summary>
		/// Removes the item at the given index.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			Claim();
			try
			{
				_list.RemoveAt(index);
			}
			catch(Exception e)
			{
				Release();
                throw e;
			}
			Release();
		}


		/// <summary>
		/// Locks the list, optionally with a time-out.
		/// This must be followed by a call to Release().
		/// </summary>
		/// <returns>Null in case of a time-out</returns>
		public List<T> Claim(int millisecondsTimeout = System.Threading.Timeout.Infinite)
		{
			// A timeout returns null without owning the mutex. The caller must then skip Release,
			// because ReleaseMutex throws when the mutex is not owned.
			if(!_mutex.WaitOne(millisecondsTimeout))
			{
				// Time out
				return null; 
			}
			return _list;
		}


		/// <summary>
		/// Updates the events and unlocks the list.
		/// </summary>
		public void Release()
		{
			// The events are updated while the mutex is still held, so waiters never see an event
			// that disagrees with the list contents.
			UpdateEvents();
			_mutex.ReleaseMutex();
		}


		/// <summary>
		/// Not thread-safe! Best used when the list can only be written to from outside,
		/// but read from any thread, which is the case with most ThreadSafeList's.
		/// </summary>
		/// <param name="index"></param>
		public T GetAt(int index)
		{
			// No lock is taken. A concurrent Remove or Insert can shift indexes or throw
			// ArgumentOutOfRangeException.
			return _list[index];
		}


		/// <summary>
		/// Copies all items into the given list.
		/// </summary>
		public void GetAll(List<T> list)
		{
			Claim();
			foreach(T item in _list)
			{
				list.Add(item);
			}
			Release();
		}


		/// <summary>
		/// Returns the first item that matches the predicate.
		/// </summary>
		/// <param name="match"></param>
		public T Find(Predicate<T> match)
		{
			Claim();
			// The predicate runs while the mutex is held. If it waits on another thread that uses
			// this list, both threads block.
			T item;
			try
			{
				item = _list.Find(match);
			}
			finally
			{
				Release();
			}
			return item;
		}


		/// <summary>
		/// Returns all items for which the predicate returns true.
		/// </summary>
		/// <param name="binaryPredicate"></param>
		/// <param name="match"></param>
		public List<T> FindAll(BinaryPredicate binaryPredicate, object match)
		{
			List<T> items = new List<T>();
			Claim();
			try
			{
				foreach(T item in _list)
				{
					// The predicate runs under the lock. The returned list is a new copy, so callers
					// can change it freely.
					if(binaryPredicate(item, match))
					{
						items.Add(item);
					}
				}
			}
			finally
			{
				Release();
			}
			return items;
		}


		// ======================================================
		//
		// Events
		//
		// ======================================================

		/// <summary>
		/// Signals the empty or not-empty event, depending on the number of items.
		/// </summary>
		private void UpdateEvents()
		{
			if(_list.Count == 0)
			{
				Empty();
			}
			else
			{
				NotEmpty();
			}
		}


		/// <summary>
		/// Signals that the list is empty.
		/// </summary>
		private void Empty()
		{
			_notEmptyEvent.Reset();
			_emptyEvent.Set();
		}


		/// <summary>
		/// Signals that the list is not empty.
		/// </summary>
		private void NotEmpty()
		{
			_notEmptyEvent.Set();
			_emptyEvent.Reset();
		}


		/// <summary>
		/// Wait until there are no more items in the list.
		/// </summary>
		/// <param name="millisecondsTimeout"></param>
		/// <returns>True if successful, false if timed out</returns>
		public bool WaitForEmpty(int millisecondsTimeout = System.Threading.Timeout.Infinite)
		{
			return _emptyEvent.WaitOne(millisecondsTimeout);
		}


		/// <summary>
		/// Wait until there is at least one item in the list.
		/// </summary>
		/// <param name="millisecondsTimeout"></param>
		/// <returns>True if successful, false if timed out</returns>
		public bool WaitForNotEmpty(int millisecondsTimeout = System.Threading.Timeout.Infinite)
		{
			return _notEmptyEvent.WaitOne(millisecondsTimeout);
		}
	}
}
