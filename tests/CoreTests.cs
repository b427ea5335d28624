using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Obnenex;
using Path = System.IO.Path;
using Xunit;

// Several tests start the program's global managers (devices, MX channel): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class MyXmlTests
	{
		[Fact]
		public void ReadsAndWritesTextAndFileWithPathAccessors()
		{
			MyXml xml = new MyXml();
			Assert.True(xml.ReadText("<?xml version=\"1.0\"?><ResponseStatus><statusCode>1</statusCode><sub a=\"x\"><name>cam</name></sub></ResponseStatus>"));
			Assert.Equal(1, xml.GetInt("ResponseStatus/statusCode"));
			Assert.True(xml.Root.GetChild("sub").TryGetString("/name", out string name));
			Assert.Equal("cam", name);
			Assert.True(xml.Root.GetChild("sub").TryGetAttribute("a", out string a));
			Assert.Equal("x", a);
			Assert.False(xml.TryGetString("ResponseStatus/missing", out string _));

			xml.WriteInt("ResponseStatus/new/deep", 42);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				Assert.True(xml.WriteFile(file));
				MyXml back = new MyXml();
				Assert.True(back.ReadFile(file));
				Assert.Equal(42, back.GetInt("ResponseStatus/new/deep"));
				Assert.Equal("cam", back.GetString("ResponseStatus/sub/name"));
			}
			finally { File.Delete(file); }
			Assert.False(new MyXml().ReadText("<open><unclosed></open>"));
		}

		[Fact]
		public void ReadStreamReadsOneDocumentAtATime()
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes("<a><b>1</b></a><c x=\"/>\"/>");
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				MyXml first = new MyXml(), second = new MyXml(), third = new MyXml();
				Assert.True(first.ReadStream(stream, out Exception x1));
				Assert.Equal("a", first.Root.Name);
				Assert.True(second.ReadStream(stream, out Exception x2));
				Assert.Equal(">", second.Root.GetAttribute("x").Substring(1));
				Assert.False(third.ReadStream(stream, out Exception x3));
				Assert.Null(x3);
			}
		}
	}

	public class LogTests
	{
		[Fact]
		public void KeepsLinesAndStaticHelpersAcceptNull()
		{
			Log log = new Log();
			log.Info("first");
			log.Error("second");
			string text = log.ToString();
			Assert.Contains("first", text);
			Assert.Contains("ERROR", text);
			Log.Info(null, "nothing");
			Log.Error(null, "nothing");
			Log.WriteLine(null, "nothing");
			Log.Append(null, log);

			Log target = new Log();
			Log.Append(target, log);
			Assert.Contains("second", target.ToString());
			log.Clear();
			Assert.DoesNotContain("first", log.ToString());
		}
	}

	public class SchedulerTests
	{
		private class CountingTask : Obnenex.Task
		{
			public int Count;
			public override void Run()
			{
				Interlocked.Increment(ref Count);
				base.Run();
			}
		}

		private class FailingTask : Obnenex.Task
		{
			public override void Run()
			{
				throw new InvalidOperationException("boom");
			}
		}

		[Fact]
		public void RunsTasksUntilReadyAndReportsAThrow()
		{
			using (Obnenex.Task.Scheduler scheduler = new Obnenex.Task.Scheduler(2))
			{
				Assert.True(scheduler.Start());
				CountingTask task = new CountingTask();
				FailingTask failing = new FailingTask();
				Assert.True(scheduler.RunRequest(task));
				Assert.True(scheduler.RunRequest(failing));
				Assert.True(task.WaitUntilReady(5000));
				Assert.True(failing.WaitUntilReady(5000));
				Assert.Equal(1, task.Count);
				Assert.True(task.IsOK());
				Assert.True(failing.HasError());
				scheduler.Stop();
			}
		}
	}

	public class PersistentSettingsTests
	{
		[Fact]
		public void WritesASettingAndReadsItBackFromItsFile()
		{
			PersistentSettings settings = new PersistentSettings();
			string value = Guid.NewGuid().ToString();
			settings.WriteString("Tests/Value", value);
			settings.WriteInt("Tests/Number", 7);
			settings.Flush();
			string file = Directory.GetFiles(settings.WriteFolder, "*.xml").First(f => File.ReadAllText(f).Contains(value));
			PersistentSettings back = new PersistentSettings();
			Assert.Equal(value, back.GetString("Tests/Value"));
			Assert.Equal(7, back.GetInt("Tests/Number"));
			Assert.Equal(3, back.GetInt("Tests/Missing", 3));
			back.RemoveNode("Tests");
			back.Flush();
			Assert.DoesNotContain(value, File.ReadAllText(file));
		}
	}

	public class NetUtilsTests
	{
		[Fact]
		public void ListsTheTestNamespaceAdapters()
		{
			// The tests run in the program's namespace (stubs/netns.sh app): 10.77.0.1/24.
			NetUtils.Network network = NetUtils.Network.Adapters.FindNetworkByInterfaceAddress(IPAddress.Parse("10.77.0.1"));
			Assert.NotNull(network);
			Assert.Equal(IPAddress.Parse("255.255.255.0"), network.SubnetMask);
			Assert.Equal(IPAddress.Parse("10.77.0.255"), network.BroadcastAddress);
			Assert.True(network.HasHostAddress(IPAddress.Parse("10.77.0.3")));
			Assert.Same(network, NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress.Parse("10.77.0.4")));
			Assert.Null(NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress.Parse("192.0.2.1")));
		}
	}

	public class PtzSpaceTests
	{
		[Fact]
		public void DcSpaceConvertsToAndFromTheGenericSpace()
		{
			Assert.Equal(-0.5, DcSpace.Pan.Position.ConvertToGeneric(-90), 6);
			Assert.Equal(-90, DcSpace.Pan.Position.ConvertFromGeneric(-0.5), 6);
			Assert.Equal(-0.25, DcSpace.Tilt.Position.ConvertToGeneric(45), 6);
			Assert.Equal(0.5, DcSpace.Pan.Speed.ConvertToGeneric(50), 6);
		}
	}

	public class ServicesTests
	{
		[Fact]
		public void RefusesAServiceWithoutAServicesFile()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			try
			{
				Services services = new Services();
				Assert.False(services.Read(folder));
				Assert.False(services.GetAccess("Scripting"));
				Assert.False(services.GetAccess("SqrfwNoRules"));
			}
			finally { Directory.Delete(folder, true); }
		}
	}

	public class QueueAndValueTests
	{
		[Fact]
		public void ANewQueueOrListIsAlreadyEmptyForWaitForEmpty()
		{
			using (ThreadSafeQueue<int> queue = new ThreadSafeQueue<int>())
				Assert.True(queue.WaitForEmpty(1000));
			using (ThreadSafeList<int> list = new ThreadSafeList<int>())
				Assert.True(list.WaitForEmpty(1000));
		}

		[Fact]
		public void AnAddressThatFailsToParseLeavesAUsableValue()
		{
			IPAddressValue value = new IPAddressValue("10.1.2.3");
			Assert.ThrowsAny<Exception>(() => value.Assign("not an address"));
			Assert.Equal("0.0.0.0", value.CastToString().Value);
		}
	}
}
