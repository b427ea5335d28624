/*
 * Holds one hidden instance that queues change notifications (file or directory created, deleted
 * or updated) reported by a file system and later passes each one on to every registered file
 * system of the same kind. The public static methods forward to that instance. Its instance
 * methods write a debug line and enqueue an event object. HandleEvents drains the queue, claiming
 * the registry while each event collects its targets and calls the matching callback on each. For
 * a local source the targets are the local file systems; for a remote source they are the remote
 * ones whose client matches its hostname and port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obnenex
{
	public class FileSystemsManager : IDisposable
	{
		private FileSystemsManager()
		{
		}
		
		/// <summary>
		/// Base event: keeps the file system that reported the change, finds the file systems like
		/// it and signals each one through SendSignal.
		/// </summary>
		private class FileSystemEvent
		{
			private FileSystem _fileSystem;
			
			public FileSystemEvent(FileSystem fileSystem)
			{
				_fileSystem= fileSystem;
			}
			
			public FileSystem FileSystem
			{ 
				get
				{
					return _fileSystem;
				}
			}
			
			/// <summary>
			/// Collects every target before the first signal is sent, so the callbacks run over a
			/// fixed set. For a local source, the source itself is among the targets when it is
			/// registered, so it also receives its own notification.
			/// </summary>
			public void HandleEvent()
			{
				List<FileSystem> fileSystems= new List<FileSystem>();
				
				foreach( FileSystem fileSystem in TheOne.GetFileSystems( _fileSystem ) )
				{
					fileSystems.Add( fileSystem );
				}
				
				foreach( FileSystem fileSystem in fileSystems )
				{
					SendSignal( fileSystem );
				}
			}
			
			/// <summary>
			/// Does nothing here; each subclass overrides it to call the one FileSystem callback
			/// that matches its kind of change.
			/// </summary>
			protected virtual void SendSignal( FileSystem fileSystem )
			{
			}
		}

		private class FileCreatedEvent : FileSystemEvent
		{
			private FileSystem.Path _path;
			
			public FileCreatedEvent( FileSystem fileSystem, FileSystem.Path path )
				: base( fileSystem )
			{
				_path= path;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.FileCreated( _path );
			}
		}
		
		private class FileDeletedEvent : FileSystemEvent
		{
			private FileSystem.Path _path;
			
			public FileDeletedEvent( FileSystem fileSystem, FileSystem.Path path )
				: base( fileSystem )
			{
				_path= path;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.FileDeleted( _path );
			}
		}
		
		/// <summary>
		/// Carries the FileInfo along with the path so that each target gets the same snapshot that
		/// was reported.
		/// </summary>
		private class FileUpdatedEvent : FileSystemEvent
		{
			private FileSystem.Path     _path;
			private FileSystem.FileInfo _fileInfo;
			
			public FileUpdatedEvent( FileSystem fileSystem, FileSystem.Path path, FileSystem.FileInfo fileInfo )
				: base( fileSystem )
			{
				_path     = path;
				_fileInfo = fileInfo;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.FileUpdated( _path, _fileInfo );
			}
		}
		
		private class DirectoryCreatedEvent : FileSystemEvent
		{
			private FileSystem.Path _path;
			
			public DirectoryCreatedEvent( FileSystem fileSystem, FileSystem.Path path )
				: base( fileSystem )
			{
				_path= path;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.DirectoryCreated( _path );
			}
		}
		
		private class DirectoryDeletedEvent : FileSystemEvent
		{
			private FileSystem.Path _path;
			
			public DirectoryDeletedEvent( FileSystem fileSystem, FileSystem.Path path )
				: base( fileSystem )
			{
				_path= path;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.DirectoryDeleted( _path );
			}
		}
		
		private class DirectoryUpdatedEvent : FileSystemEvent
		{
			private FileSystem.Path          _path;
			private FileSystem.DirectoryInfo _directoryInfo;
			
			public DirectoryUpdatedEvent( FileSystem fileSystem, FileSystem.Path path, FileSystem.DirectoryInfo directoryInfo )
				: base( fileSystem )
			{
				_path        = path;
				_directoryInfo = directoryInfo;
			}
			
			protected override void SendSignal( FileSystem fileSystem )
			{
				fileSystem.DirectoryUpdated( _path, _directoryInfo );
			}
		}
		
		/// <summary>
		/// Registry of file systems that receive notifications, and the queue of events waiting for
		/// HandleEvents; both are shared by every caller of the static methods.
		/// </summary>
		private ThreadSafeList<FileSystem>                    _fileSystems   = new ThreadSafeList<FileSystem>();
		private ThreadSafeQueue<FileSystemsManager.FileSystemEvent> _fileSystemEvents= new ThreadSafeQueue<FileSystemsManager.FileSystemEvent>();

		/// <summary>
		/// Created once by the static initializer. The private constructor keeps any other instance
		/// from being made, so every static method works on this one.
		/// </summary>
		private static FileSystemsManager TheOne = new FileSystemsManager();
		
		private Log _log= null;

		private bool _disposed= false;

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		
		/// <summary>
		/// Only the queue is released. An exception from its Dispose is ignored, the field is set
		/// to null, and _disposed makes later calls do nothing.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if ( !_disposed )
			{
				if ( disposing )
				{
					try
					{
						_fileSystemEvents.Dispose();
					}
					catch ( Exception )
					{
					}
					
					_fileSystemEvents= null;
				}

				_disposed = true;
			}
		}

		/// <summary>
		/// Releases nothing; it only logs an error when the object is collected without Dispose
		/// having run.
		/// </summary>
		~FileSystemsManager()
		{
			if ( !_disposed )
			{
				SystemLog.Error( string.Format( "Obnenex.~FileSystemsManager: not disposed!" ) );
			}
		}
		
		/// <summary>
		/// Shared log for the manager; while it is null, the Log helpers below write nothing.
		/// </summary>
		public static Log Log
		{
			get
			{
				return TheOne._log;
			}
			set
			{
				TheOne._log= value;
			}
		}


		private void LogDebug( string line, bool noTimeStamp= false )
		{
			if ( _log != null )
				_log.Debug( line, noTimeStamp );
		}

		private void LogInfo( string line, bool noTimeStamp= false )
		{
			if ( _log != null )
				_log.Info( line, noTimeStamp );
		}

		private void LogWarning( string line, bool noTimeStamp= false )
		{
			if ( _log != null )
				_log.Warning( line, noTimeStamp );
		}

		private void LogError( string line, bool noTimeStamp= false )
		{
			if ( _log != null )
				_log.Error( line, noTimeStamp );
		}

		/// <summary>
		/// Runs until Dequeue returns null. The registry is claimed for one event at a time and
		/// released in finally, even if a callback throws. Such an exception leaves this method,
		/// and the events still queued wait for the next call.
		/// </summary>
		public static void HandleEvents()
		{
			FileSystemEvent fileSystemEvent;
			
			while ( (fileSystemEvent= TheOne._fileSystemEvents.Dequeue()) != null )
			{
				TheOne._fileSystems.Claim();
				
				try
				{
					fileSystemEvent.HandleEvent();
				}
				finally
				{
					TheOne._fileSystems.Release();
				}
			}
		}

		public static void RegisterFileSystem( FileSystem fileSystem )
		{
			TheOne._RegisterFileSystem( fileSystem );
		}
		
		public void _RegisterFileSystem( FileSystem fileSystem )
		{
			_fileSystems.Add( fileSystem );
		}

		public static void UnregisterFileSystem( FileSystem fileSystem )
		{
			TheOne._UnregisterFileSystem( fileSystem );
		}
		
		public void _UnregisterFileSystem( FileSystem fileSystem )
		{
			_fileSystems.Remove( fileSystem );
		}

		/// <summary>
		/// Walks the registry by index with Count and GetAt, so callers hold its claim. Example:
		/// the source is remote with hostname h and port p. A registered remote file system whose
		/// client accepts h and p is added; local ones and remote ones for other hosts are skipped.
		/// </summary>
		private List<FileSystem> GetFileSystems( FileSystem likeFileSystem )
		{
			List<FileSystem> fileSystems= new List<FileSystem>();
			
			if ( likeFileSystem.IsLocal() )
			{
				for ( int i= 0; i < _fileSystems.Count; i++ )
				{
					LocalFileSystem localFileSystem= _fileSystems.GetAt( i ) as LocalFileSystem;
					
					if ( localFileSystem != null )
					{
						fileSystems.Add( localFileSystem );
					}
				}
			}
			else
			{
				// The hostname and port are read once from the source and then compared with each
				// candidate's client through HasHostname and HasPort.
				string hostname= (likeFileSystem as RemoteFileSystem).Client.Hostname;
				int    port    = (likeFileSystem as RemoteFileSystem).Client.Port;
				
				for ( int i= 0; i < _fileSystems.Count; i++ )
				{
					RemoteFileSystem remoteFileSystem= _fileSystems.GetAt( i ) as RemoteFileSystem;
					
					if ( remoteFileSystem != null && remoteFileSystem.Client.HasHostname( hostname ) && remoteFileSystem.Client.HasPort( port ) )
					{
						fileSystems.Add( remoteFileSystem );
					}
				}
			}
			
			return fileSystems;
		}
		
		public static void FileCreated( FileSystem fileSystem, FileSystem.Path path )
		{
			TheOne._FileCreated( fileSystem, path );
		}
		
		/// <summary>
		/// Only enqueues the event. No file system hears of the change until HandleEvents runs, and
		/// events are handled in the order they were enqueued.
		/// </summary>
		public void _FileCreated( FileSystem fileSystem, FileSystem.Path path )
		{
			LogDebug( string.Format( "FileSystemsManager.FileCreated( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new FileCreatedEvent( fileSystem, path ) );
		}

		public static void FileDeleted( FileSystem fileSystem, FileSystem.Path path )
		{
			TheOne._FileDeleted( fileSystem, path );
		}
		
		public void _FileDeleted( FileSystem fileSystem, FileSystem.Path path )
		{
			LogDebug( string.Format( "FileSystemsManager.FileDeleted( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new FileDeletedEvent( fileSystem, path ) );
		}

		public static void FileUpdated( FileSystem fileSystem, FileSystem.Path path, FileSystem.FileInfo fileInfo )
		{
			TheOne._FileUpdated( fileSystem, path, fileInfo );
		}
		
		/// <summary>
		/// The debug line names only the file system and the path; the FileInfo goes into the event
		/// but not into the log.
		/// </summary>
		public void _FileUpdated( FileSystem fileSystem, FileSystem.Path path, FileSystem.FileInfo fileInfo )
		{
			LogDebug( string.Format( "FileSystemsManager.FileUpdated( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new FileUpdatedEvent( fileSystem, path, fileInfo ) );
		}
		
		public static void DirectoryCreated( FileSystem fileSystem, FileSystem.Path path )
		{
			TheOne._DirectoryCreated( fileSystem, path );
		}
		
		public void _DirectoryCreated( FileSystem fileSystem, FileSystem.Path path )
		{
			LogDebug( string.Format( "FileSystemsManager.DirectoryCreated( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new DirectoryCreatedEvent( fileSystem, path ) );
		}

		public static void DirectoryDeleted( FileSystem fileSystem, FileSystem.Path path )
		{
			TheOne._DirectoryDeleted( fileSystem, path );
		}
		
		public void _DirectoryDeleted( FileSystem fileSystem, FileSystem.Path path )
		{
			LogDebug( string.Format( "FileSystemsManager.DirectoryDeleted( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new DirectoryDeletedEvent( fileSystem, path ) );
		}

		public static void DirectoryUpdated( FileSystem fileSystem, FileSystem.Path path, FileSystem.DirectoryInfo directoryInfo )
		{
			TheOne._DirectoryUpdated( fileSystem, path, directoryInfo );
		}
		
		public void _DirectoryUpdated( FileSystem fileSystem, FileSystem.Path path, FileSystem.DirectoryInfo directoryInfo )
		{
			LogDebug( string.Format( "FileSystemsManager.DirectoryUpdated( {0}, {1} )", fileSystem, path ) );
			
			_fileSystemEvents.Enqueue( new DirectoryUpdatedEvent( fileSystem, path, directoryInfo ) );
		}
	}
}
