using System;
using System.IO;
using System.Linq;
using System.Net;
using Obnenex;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	// An RcCommandServer and a client on 127.0.0.1 of the program's test namespace.
	public class RemoteFileSystemTests : IDisposable
	{
		/// <summary>
		/// A fixed port is reused by each test's server. Each test's Dispose must free it before
		/// the next constructor starts.
		/// </summary>
		private const int Port = 18654;
		private readonly string _root = Path.Combine(Path.GetTempPath(), "rcfs-" + Guid.NewGuid().ToString("N"));
		private readonly RcCommandServer _server;

		public RemoteFileSystemTests()
		{
			Directory.CreateDirectory(Path.Combine(_root, "server"));
			Directory.CreateDirectory(Path.Combine(_root, "client"));
			FileSystemMessage.RegisterService();
			UserMessage.RegisterService();
			// alice holds all four file system rights; bob can only read.
			User.Manager users = new User.Manager(
				new User("alice", "secret", FileSystemMessage.ReadDirectoryRight, FileSystemMessage.ModifyDirectoryRight, FileSystemMessage.ReadFileRight, FileSystemMessage.ModifyFileRight),
				new User("bob", "pw", FileSystemMessage.ReadDirectoryRight, FileSystemMessage.ReadFileRight));
			_server = new RcCommandServer(IPAddress.Loopback, Port, users, new Log());
			Assert.True(_server.Start());
			_server.AutoExecuteReceivedCommandEnabled = true;
		}

		public void Dispose()
		{
			_server.Dispose();
			Directory.Delete(_root, true);
		}

		[Fact]
		public void CopiesAFileCreatesAndDeletesAFolderAndListsFiles()
		{
			string serverDir = Path.Combine(_root, "server");
			string source = Path.Combine(_root, "client", "a.bin");
			// 300 000 bytes of (i × 7) mod 256; for example, byte 40 is 280 − 256 = 24.
			byte[] data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
			File.WriteAllBytes(source, data);
			using (RemoteFileSystem remote = new RemoteFileSystem("127.0.0.1", Port))
			{
				// A refused login leaves the connection usable for the next attempt.
				Assert.False(remote.Login("alice", "wrong"));
				Assert.True(remote.Login("alice", "secret"));
				FileSystem.Path target = new FileSystem.Path(Path.Combine(serverDir, "copy.bin"));
				new FileSystemOperation(null, null).CopyFile(new LocalFileSystem(), new FileSystem.Path(source), remote, target, true);
				Assert.Equal(data, File.ReadAllBytes(Path.Combine(serverDir, "copy.bin")));

				FileSystem.Path folder = new FileSystem.Path(Path.Combine(serverDir, "folder"));
				remote.CreateDirectory(folder);
				Assert.True(Directory.Exists(Path.Combine(serverDir, "folder")));
				Assert.True(remote.DirectoryExists(folder));
				remote.DeleteDirectory(folder, true);
				Assert.False(Directory.Exists(Path.Combine(serverDir, "folder")));

				File.WriteAllText(Path.Combine(serverDir, "b.txt"), "x");
				FileSystem.Path[] files = remote.GetFiles(new FileSystem.Path(serverDir));
				// Sorted, since the server's listing order is not fixed.
				Assert.Equal(new[] { "b.txt", "copy.bin" }, files.Select(f => f.Name).OrderBy(n => n).ToArray());
				remote.Logout();
			}
		}

		[Fact]
		public void RefusesACommandWithoutItsRight()
		{
			string folder = Path.Combine(_root, "server", "refused");
			using (RemoteFileSystem remote = new RemoteFileSystem("127.0.0.1", Port))
			{
				Assert.True(remote.Login("bob", "pw"));
				// bob lacks ModifyDirectoryRight. The refusal reaches the client as an exception,
				// and nothing is created.
				Assert.ThrowsAny<Exception>(() => remote.CreateDirectory(new FileSystem.Path(folder)));
				Assert.False(Directory.Exists(folder));
				// Each test has its own _root, so bob sees an empty server folder.
				Assert.Empty(remote.GetFiles(new FileSystem.Path(Path.Combine(_root, "server"))));
			}
		}
	}
}
