using System;
using System.Collections;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// ServerSideTours is the ordered set of server side tours of one device. A tour taken out of
	/// the set, and every tour when the set is disposed, is stopped.
	/// </summary>
	public class ServerSideTours : IEnumerable<ServerSideTour>, IDisposable, ICloneable
	{
		private List<ServerSideTour> _tours = new List<ServerSideTour>();

		// ============================
		////// INSTANCE CONSTRUCTION //
		// ============================

		/// <summary>
		/// Constructor
		/// </summary>
		public ServerSideTours()
		{
		}

		/// <summary>
		/// Clone: a deep copy, every tour copied idle.
		/// </summary>
		public ServerSideTours(ServerSideTours tours)
		{
			foreach (ServerSideTour tour in tours._tours)
				_tours.Add(tour.Clone() as ServerSideTour);
		}

		/// <summary>
		/// Clone
		/// </summary>
		public virtual object Clone()
		{
			return new ServerSideTours(this);
		}

		private bool _disposed;

		/// <summary>
		/// IDisposable implementation: stops and disposes the tours.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed) {
				if (disposing) { // free managed resources
					foreach (ServerSideTour tour in _tours) {
						try { tour.Dispose(); } catch { }
					}
					_tours.Clear();
				}
				_disposed = true;
			}
		}

		// ============================
		//// COLLECTION //
		// ============================

		public IEnumerator<ServerSideTour> GetEnumerator()
		{
			return _tours.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _tours.GetEnumerator();
		}

		public void Add(ServerSideTour tour)
		{
			_tours.Add(tour);
		}

		public void Insert(int index, ServerSideTour tour)
		{
			_tours.Insert(index, tour);
		}

		/// <summary>
		/// Takes the tour at index out of the set and stops it.
		/// </summary>
		public void RemoveAt(int index)
		{
			ServerSideTour tour = _tours[index];
			_tours.RemoveAt(index);
			tour.Dispose();
		}

		/// <summary>
		/// Takes every tour with the given key (see ServerSideTour.HasKey) out of the set and stops
		/// it. Returns whether any was removed.
		/// </summary>
		public bool Remove(PtzTour key)
		{
			bool removed = false;

			for (int i = _tours.Count - 1; i >= 0; i--) {
				if (_tours[i].HasKey(key)) {
					RemoveAt(i);
					removed = true;
				}
			}

			return removed;
		}

		/// <summary>
		/// The first tour with the given key, or null.
		/// </summary>
		public ServerSideTour Find(PtzTour key)
		{
			foreach (ServerSideTour tour in _tours) {
				if (tour.HasKey(key))
					return tour;
			}
			return null;
		}

		/// <summary>
		/// Stops every tour of the set.
		/// </summary>
		public void Stop()
		{
			foreach (ServerSideTour tour in _tours)
				tour.Stop();
		}

		// ============================
		//// XML CODING //
		// ============================

		public const string Tag = "ServerSideTours";

		/// <summary>
		/// Encodes the tours, in order, under a new node in parentNode.
		/// </summary>
		public MyXmlNode Encode(MyXmlNode parentNode)
		{
			MyXmlNode toursNode = new MyXmlNode(Tag, null);

			foreach (ServerSideTour tour in _tours)
				tour.Encode(toursNode);

			parentNode.AddChild(toursNode);

			return toursNode;
		}

		/// <summary>
		/// Decodes the tours written by Encode; tours that fail to decode are dropped. Null when
		/// the node is missing.
		/// </summary>
		public static ServerSideTours Decode(MyXmlNode toursNode)
		{
			if (toursNode == null || toursNode.Name != Tag)
				return null;

			ServerSideTours tours = new ServerSideTours();
			foreach (MyXmlNode tourNode in toursNode.GetChildren(ServerSideTour.Tag)) {
				ServerSideTour tour = ServerSideTour.Decode(tourNode);
				if (tour != null)
					tours.Add(tour);
			}

			return tours;
		}
	}
}
