/*
 * Holds a looping sequence of PTZ items for a device, reads and writes it as XML nodes and as
 * "Type( args )" strings, and plays it through a background callback registered on the device.
 * Start puts the tour in the running state and registers HandleThis. On each callback, once the
 * activation time has passed, the previous item is ended, the next one is run, and the next
 * activation is scheduled after that item's dwell time, wrapping back to the first item. Stop and
 * Dispose unregister the callback. The finalizer only warns and stops if Dispose was never called.
 * Item and its five subclasses carry the per-step data and the device commands.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// ServerSideTour plays a sequence of PTZ items on a device
	/// </summary>
	public class ServerSideTour : IDisposable, ICloneable
	{
		/// <summary>
		/// Item type string
		/// </summary>
		public const string ItemType = "Tour";

		/// <summary>
		/// Tour key
		/// </summary>
		public PtzTour Key { get; protected set; }

		/// <summary>
		/// Tour items
		/// </summary>
		public List<Item> Items { get; set; }


		// ============================
		////// INSTANCE CONSTRUCTION //
		// ============================

		/// <summary>
		/// Constructor
		/// </summary>
		public ServerSideTour(PtzTour key, List<Item> items)
		{
			// The list reference is stored as given, not copied, so later changes the caller makes
			// to it are seen by playback, which indexes Items on each activation.
			Key = key;
			Items = items;
		}

		/// <summary>
		/// Clone
		/// </summary>
		public ServerSideTour(ServerSideTour tour)
		{
			// Deep copy: the key and every item go through their own Clone. The playback fields
			// (_state, _device, cursor) are not copied, so the clone starts Idle even if the
			// source is running.
			Key = tour.Key.Clone() as PtzTour;
			Items = new List<Item>();
			foreach (Item item in tour.Items)
			{
				Items.Add(item.Clone() as Item);
			}
		}

		/// <summary>
		/// Clone
		/// </summary>
		public virtual object Clone()
		{
			// Uses the copy constructor, so the result is a deep copy in the Idle state.
			return new ServerSideTour(this);
		}

		/// <summary>
		/// Set once by Dispose(bool), so a second Dispose call, or the finalizer after a dispose,
		/// does nothing.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// IDisposable implementation
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the explicit Dispose path stops playback. Exceptions from Stop are swallowed so
		/// disposing never throws from here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed) {
				if (disposing) { // free managed resources
					try { Stop(); } catch { }
				}
				// free native resources
				_disposed = true;
			}
		}

		/// <summary>
		/// Runs only when Dispose was not called, because Dispose suppresses finalization. It logs
		/// a warning and calls the private StopThis rather than the virtual Stop, swallowing any
		/// exception.
		/// </summary>
		~ServerSideTour()
		{
			if (!_disposed) {
				SystemLog.Warning($"{nameof(GARTETRO)}.~{nameof(ServerSideTour)}: not disposed!");
				try { StopThis(); } catch { }
			}
		}

		public override string ToString()
		{
			// Produces e.g. "Tour( <key arguments> )" using the key's encoded Arguments.
			return $"{ItemType}( {Arguments.Encode()} )";
		}

		/// <summary>
		/// Numbers take priority: if both keys have a number, names are ignored. For example,
		/// number 3 and name "A" against number 4 and name "A" gives false. Names are compared only
		/// when one side lacks a number, and false is returned when neither pair is available.
		/// </summary>
		public virtual bool HasKey(PtzTour key)
		{
			if (key == null)
				return false;

			if (key.HasNumber && Key.HasNumber)
				return Key.Number == key.Number;
			else if (key.HasName && Key.HasName)
				return Key.Name == key.Name;
			else
				return false;
		}

		public Arguments Arguments
		{
			// Taken straight from the key, so a tour's string form carries only key data, not its
			// items.
			get { return Key.Arguments; }
		}

		// ============================
		//// XML CODING //
		// ============================

		public const string Tag = "ServerSideTour";

		/// <summary>
		/// Child element that groups the item nodes under the tour node.
		/// </summary>
		private const string Tag_Items = "Items";

		/// <summary>
		/// ServerSideTours can be encoded in SdmServer settings.
		/// </summary>
		public MyXmlNode Encode(MyXmlNode parentNode)
		{
			// The tour node is filled with its key and its Items child before it is attached to
			// parentNode. The new node is returned so callers can add more to it.
			MyXmlNode tourNode = new MyXmlNode(Tag, null);

			Key.Encode(tourNode, null);

			MyXmlNode itemsNode = new MyXmlNode(Tag_Items, null);
			foreach (ServerSideTour.Item item in Items)
				item.Encode(itemsNode);
			tourNode.AddChild(itemsNode);

			parentNode.AddChild(tourNode);

			return tourNode;
		}

		/// <summary>
		/// ServerSideTours can be decoded from SdmServer settings.
		/// </summary>
		public static ServerSideTour Decode(MyXmlNode tourNode)
		{
			// Returns null for a null node, a wrong element name, or a key that does not decode. A
			// missing Items element gives an empty tour, and items that fail to decode are skipped
			// without error.
			if (tourNode == null || tourNode.Name != Tag)
				return null;

			PtzTour key = PtzTour.Decode(tourNode.GetChild(PtzTour.Tag), null);
			if (key == null)
				return null;

			List<ServerSideTour.Item> items = new List<ServerSideTour.Item>();
			MyXmlNode itemsNode = tourNode.GetChild(Tag_Items);
			if (itemsNode != null) {
				foreach (MyXmlNode itemNode in itemsNode.GetChildren(ServerSideTour.Item.Tag)) {
					ServerSideTour.Item item = ServerSideTour.Item.Decode(itemNode);
					if (item != null)
						items.Add(item);
				}
			}

			return new ServerSideTour(key, items);
		}

		// ============================
		//// INSTANCE STATE MANAGEMENT //
		// ============================

		/// <summary>
		/// Start playing this tour
		/// </summary>
		public virtual bool Start(Device device)
		{
			// Returns false without changing anything when the tour is already running.
			return StartThis(device);
		}

		/// <summary>
		/// Stop playing this tour
		/// </summary>
		public virtual void Stop()
		{
			// Does nothing when the tour is idle.
			StopThis();
		}

		// ============================
		//// VIRTUAL IMPLEMENTATIONS //
		// ============================

		enum States { Idle, Running };

		/// <summary>
		/// Defaults to Idle, the first enum value, so a new or cloned tour is not running.
		/// </summary>
		private States _state;
		/// <summary>
		/// Holds the device only while running; StopThis sets it back to null.
		/// </summary>
		private Device _device;

		private bool StartThis(Device device)
		{
			bool success = false;

			// Guards against registering the callback twice and against replacing the device of a
			// tour that is already running.
			if (!IsThisStarted()) {
				_device = device;
				EnterRunningState();
				// EnterRunningState runs first, so the very first callback already sees Running
				// and an activation time of "now".
				_device.AddBackgroundProcess(HandleThis);
				success = true;
			}

			return success;
		}

		private void StopThis()
		{
			// The item that last ran is left in _runningItem without End being called.
			// EnterRunningState clears it on the next start.
			if (IsThisStarted()) {
				_device.RemoveBackgroundProcess(HandleThis);
				_state = States.Idle;
				_device = null;
			}
		}

		private bool IsThisStarted()
		{
			return _state != States.Idle;
		}

		/// <summary>
		/// Invoked repeatedly by the device's background processing. In the Idle state it does
		/// nothing.
		/// </summary>
		private void HandleThis()
		{
			switch (_state) {
				case States.Idle: break;
				case States.Running: HandleRunningState(); break;
			}
		}

		/// <summary>
		/// Playback cursor: the item that ran last, the index to run next, and the time at which to
		/// advance.
		/// </summary>
		private Item _runningItem;
		private int _nextItemIndex;
		private DateTime _nextItemActivationTime;

		private void EnterRunningState()
		{
			_state = States.Running;
			_runningItem = null;
			_nextItemIndex = 0;
			// Setting the activation time to now makes the first item start on the first callback
			// after this moment.
			_nextItemActivationTime = DateTime.Now;
		}

		private void HandleRunningState()
		{
			// Strict comparison: advancing happens only once the activation time has passed, so
			// the callback rate bounds how precisely dwell times are kept.
			if (DateTime.Now > _nextItemActivationTime) {
				ActivateNextItem();
			}
		}

		private void ActivateNextItem()
		{
			// The previous item's End runs before the next item starts. Unlike Run, End is not
			// wrapped in try/catch, so its exceptions reach the caller of HandleThis.
			if (_runningItem != null) {
				_runningItem.End(_device);
				_runningItem = null;
			}

			int runningItemIndex = _nextItemIndex;
			// Wraps the index around. With 3 items the order is 0,1,2,0,… With 0 items the index
			// stays 0, nothing runs, and the check repeats every 1000 ms.
			_nextItemIndex = _nextItemIndex + 1 < Items.Count ? _nextItemIndex + 1 : 0;
			// Fallback wait used when runningItemIndex is out of range, e.g. after Items shrank.
			// The next attempt then starts again at index 0.
			int dwellTime = 1000;
			if (runningItemIndex < Items.Count) {
				_runningItem = Items[runningItemIndex];
				dwellTime = _runningItem.DwellTime;
				// Exceptions from Run are swallowed. The item still counts as running, its dwell
				// time still applies, and its End is called on the next advance.
				try { _runningItem.Run(_device); }
				catch { /* ignore */ }
			}

			// The dwell time is measured from after Run returns. For example, a 5000 ms dwell
			// advances about 5 s later. A negative dwell puts the time in the past, so the next
			// callback advances at once.
			_nextItemActivationTime = DateTime.Now + TimeSpan.FromMilliseconds(dwellTime);
		}


		// ============================
		//// NESTED CLASSES //
		// ============================

		/// <summary>
		/// The Item class is the base for all subclasses
		/// </summary>
		public class Item : ICloneable
		{
			/// <summary>
			/// Element name for one item.
			/// </summary>
			public const string Tag = "Item";

			/// <summary>
			/// Attribute holding the subclass type string; subclasses add it and Decode dispatches
			/// on it.
			/// </summary>
			public const string Attr_ItemType = "Type";

			const string Attr_DwellTime = "DwellTime";


			// ============================
			////// INSTANCE CONSTRUCTION //
			// ============================

			/// <summary>
			/// Clone
			/// </summary>
			public virtual object Clone()
			{
				// The base copy keeps only the dwell time; each subclass overrides this to copy
				// its own data.
				return new Item(this);
			}

			public override string ToString()
			{
				return EncodeString();
			}

			/// <summary>
			/// The dwell time is stored without any range check and is used directly in
			/// milliseconds by the tour.
			/// </summary>
			public Item(int dwellTime)
			{
				DwellTime = dwellTime;
			}

			public Item(Item item)
			{
				// A null source makes the read throw, and the catch then falls back to
				// DefaultDwellTime.
				try { DwellTime = item.DwellTime; }
				catch { DwellTime = DefaultDwellTime; }
			}



			// ============================
			//// XML ENCODING //
			// ============================

			public virtual MyXmlNode Encode(MyXmlNode parentNode)
			{
				// The base writes only DwellTime. Subclasses add the Type attribute and their own
				// child nodes to the node returned here.
				MyXmlNode itemNode = new MyXmlNode(Tag, null);

				itemNode.AddAttribute(Attr_DwellTime, DwellTime.ToString());

				parentNode.AddChild(itemNode);

				return itemNode;
			}

			/// <summary>
			/// Requires both an integer DwellTime and a Type attribute. The exact Type value
			/// selects the subclass decoder, and an unknown type returns null.
			/// </summary>
			public static Item Decode(MyXmlNode itemNode)
			{
				if (itemNode == null || itemNode.Name != Tag)
					return null;

				int dwellTime;
				if (!itemNode.TryGetIntAttribute(Attr_DwellTime, out dwellTime))
					return null;

				string type;
				if (!itemNode.TryGetAttribute(Attr_ItemType, out type))
					return null;

				switch (type) {
					case DwellItem.ItemType: return DwellItem.Decode(itemNode, dwellTime);
					case GotoPresetItem.ItemType: return GotoPresetItem.Decode(itemNode, dwellTime);
					case AbsoluteMoveItem.ItemType: return AbsoluteMoveItem.Decode(itemNode, dwellTime);
					case RelativeMoveItem.ItemType: return RelativeMoveItem.Decode(itemNode, dwellTime);
					case ContinuousMoveItem.ItemType: return ContinuousMoveItem.Decode(itemNode, dwellTime);
				}

				return null;
			}

			/// <summary>
			/// The base has no arguments and an empty string form; every subclass overrides both.
			/// </summary>
			public virtual Arguments Arguments
			{
				get { return null; }
			}

			public virtual string EncodeString()
			{
				return "";
			}

			/// <summary>
			/// Dispatch is by prefix only. None of the five type strings is a prefix of another, so
			/// the order of tests does not change the result. Each subclass decoder then checks the
			/// length and parses the rest.
			/// </summary>
			public static Item Decode(string encoded)
			{
				if (string.IsNullOrEmpty(encoded))
					return null;

				if (encoded.StartsWith(DwellItem.ItemType))
					return DwellItem.Decode(encoded);
				else if (encoded.StartsWith(GotoPresetItem.ItemType))
					return GotoPresetItem.Decode(encoded);
				else if (encoded.StartsWith(AbsoluteMoveItem.ItemType))
					return AbsoluteMoveItem.Decode(encoded);
				else if (encoded.StartsWith(RelativeMoveItem.ItemType))
					return RelativeMoveItem.Decode(encoded);
				else if (encoded.StartsWith(ContinuousMoveItem.ItemType))
					return ContinuousMoveItem.Decode(encoded);

				return null;
			}

			// ============================
			//// ITEM CONTENTS IMPLEMENTATION //
			// ============================

			/// <summary>
			/// DwellTime
			/// </summary>
			public int DwellTime { get; protected set; }

			/// <summary>
			/// Argument key under which the dwell time appears in the string form.
			/// </summary>
			public const string KeyDwellTime = "DwellTime";

			/// <summary>
			/// Used when cloning fails to read a source dwell time, and as the initial value before
			/// int.TryParse overwrites it.
			/// </summary>
			public const int DefaultDwellTime = 1000; // ms

			// ============================
			////// ITEM VIRTUAL IMPLEMENTATION //
			// ============================

			public virtual void Run(Device device)
			{
			}

			/// <summary>
			/// Called by the tour just before the next item runs; the base does nothing.
			/// </summary>
			public virtual void End(Device device)
			{
			}
		} // Item


		public class DwellItem : Item
		{
			public const string ItemType = "Dwell";

			/// <summary>
			/// A dwell item sends no device command; it only holds the tour at its current step for
			/// DwellTime ms.
			/// </summary>
			public DwellItem(int dwellTime)
				: base(dwellTime)
			{ }

			public DwellItem(DwellItem item)
				: base(item)
			{ }

			public override object Clone()
			{
				return new DwellItem(this);
			}

			public override MyXmlNode Encode(MyXmlNode parentNode)
			{
				MyXmlNode itemNode = base.Encode(parentNode);
				// Type is added after the base attributes so XML Decode can dispatch back to this
				// class.
				itemNode.AddAttribute(Attr_ItemType, ItemType);
				return itemNode;
			}

			/// <summary>
			/// The node is ignored; only the dwell time read by the base decoder is needed.
			/// </summary>
			public static Item Decode(MyXmlNode itemNode, int dwellTime)
			{
				return new DwellItem(dwellTime);
			}

			public override Arguments Arguments
			{
				get
				{
					// A fresh Arguments holding just the dwell time.
					Arguments arguments = new Arguments();
					arguments.Add(new KeyValuePair<string, string>(KeyDwellTime, DwellTime.ToString()));
					return arguments;
				}
			}

			public override string EncodeString()
			{
				return $"{ItemType}( {Arguments.Encode()} )";
			}

			public static new Item Decode(string encoded)
			{
				// Strips ItemType plus two characters at the front and two at the end by position,
				// without matching them. For example, "Dwell( X )" has length 10, giving
				// Substring(7, 1) = "X". Anything shorter than 9 is rejected.
				if (encoded.Length < ItemType.Length + 2 + 2)
					return null;
				Arguments arguments = Arguments.Decode(encoded.Substring(ItemType.Length + 2, encoded.Length - (ItemType.Length + 2 + 2)));
				if (arguments == null)
					return null;

				string dwellTime_str = arguments.GetValue(KeyDwellTime);
				int dwellTime = DefaultDwellTime;
				// A missing or non-integer DwellTime makes the whole item fail to decode instead
				// of using the default.
				if (string.IsNullOrEmpty(dwellTime_str) || !int.TryParse(dwellTime_str, out dwellTime))
					return null;

				return new DwellItem(dwellTime);
			}

			// ============================
			////// ITEM VIRTUAL IMPLEMENTATION //
			// ============================

			public override void Run(Device device)
			{
			}
		} // DwellItem


		public class GotoPresetItem : Item
		{
			public const string ItemType = "GotoPreset";

			/// <summary>
			/// Target PTZ preset
			/// </summary>
			public PtzPreset Preset { get; protected set; }

			public GotoPresetItem(PtzPreset preset, int dwellTime)
				: base(dwellTime)
			{
				// A null preset is replaced by a default PtzPreset, so Encode, Arguments and Run
				// can use Preset without a null check.
				Preset = preset ?? new PtzPreset();
			}

			public GotoPresetItem(GotoPresetItem item)
				: base(item)
			{
				// Any exception while copying, including a null source preset, falls back to a
				// default preset.
				try
				{ Preset = new PtzPreset(item.Preset); }
				catch
				{ Preset = new PtzPreset(); }
			}

			public override object Clone()
			{
				return new GotoPresetItem(this);
			}

			public override MyXmlNode Encode(MyXmlNode parentNode)
			{
				MyXmlNode itemNode = base.Encode(parentNode);
				itemNode.AddAttribute(Attr_ItemType, ItemType);
				// The preset is written as a child node after the Type attribute; XML Decode reads
				// it back by PtzPreset.Tag.
				Preset.Encode(itemNode, null);
				return itemNode;
			}

			public static Item Decode(MyXmlNode itemNode, int dwellTime)
			{
				// The item is rejected when the preset child does not decode.
				PtzPreset preset = PtzPreset.Decode(itemNode.GetChild(PtzPreset.Tag), null);
				if (preset == null)
					return null;

				return new GotoPresetItem(preset, dwellTime);
			}

			public override Arguments Arguments
			{
				get
				{
					// Preset arguments plus the dwell time, so the string form round-trips through
					// Decode(string).
					Arguments arguments = Preset.Arguments;
					arguments.Add(new KeyValuePair<string, string>(KeyDwellTime, DwellTime.ToString()));
					return arguments;
				}
			}

			public override string EncodeString()
			{
				return $"{ItemType}( {Arguments.Encode()} )";
			}

			public static new Item Decode(string encoded)
			{
				if (encoded.Length < ItemType.Length + 2 + 2)
					return null;
				Arguments arguments = Arguments.Decode(encoded.Substring(ItemType.Length + 2, encoded.Length - (ItemType.Length + 2 + 2)));
				if (arguments == null)
					return null;

				// Both the preset and the dwell time must be present in the arguments, or the item
				// is rejected.
				PtzPreset preset = PtzPreset.DecodeArguments(arguments);
				if (preset == null)
					return null;

				string dwellTime_str = arguments.GetValue(KeyDwellTime);
				int dwellTime = DefaultDwellTime;
				if (string.IsNullOrEmpty(dwellTime_str) || !int.TryParse(dwellTime_str, out dwellTime))
					return null;

				return new GotoPresetItem(preset, dwellTime);
			}

			// ============================
			//// ITEM VIRTUAL IMPLEMENTATIONS //
			// ============================

			public override void Run(Device device)
			{
				// Only the goto is sent. End is not overridden, so nothing is checked when the
				// dwell ends.
				device.PtzGotoPreset(Preset);
			}
		} // GotoPresetItem


		public class AbsoluteMoveItem : Item
		{
			public const string ItemType = "AbsoluteMove";

			public PtzVector Position { get; protected set; }

			public PtzSpeed Speed { get; protected set; }

			public AbsoluteMoveItem(PtzVector position, PtzSpeed speed, int dwellTime)
				: base(dwellTime)
			{
				// Position is defaulted when null, but Speed may stay null. A null speed means no
				// speed node and no speed arguments.
				Position = position ?? new PtzVector();
				Speed = speed;
			}

			public AbsoluteMoveItem(AbsoluteMoveItem item)
				: base(item)
			{
				try { Position = item.Position.Clone() as PtzVector; }
				catch { Position = new PtzVector(); }

				// A null source speed throws on Clone, and the catch keeps the copy's speed null.
				try { Speed = item.Speed.Clone() as PtzSpeed; }
				catch { Speed = null; }
			}

			public override object Clone()
			{
				return new AbsoluteMoveItem(this);
			}

			public override MyXmlNode Encode(MyXmlNode parentNode)
			{
				MyXmlNode itemNode = base.Encode(parentNode);
				itemNode.AddAttribute(Attr_ItemType, ItemType);
				Position.Encode(itemNode, null);
				// The speed child is written only when a speed is set; XML Decode treats it as
				// optional.
				if (Speed != null)
					Speed.Encode(itemNode, null);
				return itemNode;
			}

			public static Item Decode(MyXmlNode itemNode, int dwellTime)
			{
				PtzVector position = PtzVector.Decode(itemNode.GetChild(PtzVector.Tag), null);
				if (position == null)
					return null;

				// No null check, so a missing or undecodable speed yields an item with a null
				// Speed.
				PtzSpeed speed = PtzSpeed.Decode(itemNode.GetChild(PtzSpeed.Tag), null);

				return new AbsoluteMoveItem(position, speed, dwellTime);
			}

			public override Arguments Arguments
			{
				get
				{
					// Position arguments, then optional speed arguments, then the dwell time,
					// wrapped in a new Arguments.
					Arguments arguments = Position.Arguments;
					if (Speed != null)
						arguments.Add(Speed.Arguments);
					arguments.Add(new KeyValuePair<string, string>(KeyDwellTime, DwellTime.ToString()));
					return new Arguments(arguments);
				}
			}

			public override string EncodeString()
			{
				return $"{ItemType}( {Arguments.Encode()} )";
			}

			public static new Item Decode(string encoded)
			{
				if (encoded.Length < ItemType.Length + 2 + 2)
					return null;
				Arguments arguments = Arguments.Decode(encoded.Substring(ItemType.Length + 2, encoded.Length - (ItemType.Length + 2 + 2)));
				if (arguments == null)
					return null;

				PtzVector position = PtzVector.DecodeArguments(arguments);
				if (position == null)
					return null;
				// Speed is optional here as well; only position and dwell time are required.
				PtzSpeed speed = PtzSpeed.DecodeArguments(arguments);

				string dwellTime_str = arguments.GetValue(KeyDwellTime);
				int dwellTime = DefaultDwellTime;
				if (string.IsNullOrEmpty(dwellTime_str) || !int.TryParse(dwellTime_str, out dwellTime))
					return null;

				return new AbsoluteMoveItem(position, speed, dwellTime);
			}

			// ============================
			//// ITEM VIRTUAL IMPLEMENTATIONS //
			// ============================

			public override void Run(Device device)
			{
				// Position and speed are converted from their GUI form to the device's generic
				// form before the move is sent.
				device.PtzAbsoluteMove(
					PtzVector.ConvertFromGuiToGenericPosition(Position, false),
					PtzSpeed.ConvertFromGuiToGenericSpeed(Speed));
			}

			/// <summary>
			/// Runs after the dwell, before the next item. It reads the actual position, converts
			/// both actual and target to the same form, and compares them within a tolerance. A
			/// mismatch or a failed read is only logged; playback continues either way.
			/// </summary>
			public override void End(Device device)
			{
				PtzVector ptzActualVector;
				if (device.PtzGetStatus(true, out ptzActualVector))
				{
					ptzActualVector = PtzVector.ConvertFromGenericToGuiPosition(ptzActualVector, true);

					// The target goes through the same conversion round trip as the actual value,
					// so both are compared in one form.
					PtzVector ptzTargetVector = PtzVector.ConvertFromGenericToGuiPosition(
						PtzVector.ConvertFromGuiToGenericPosition(Position ,false),
						true);
					// Per-component tolerance passed to PtzVector.Equals for the comparison below.
					PtzVector differenceVector = new PtzVector(
						new Vector2D(0.1, 0.1),
						new Vector1D(0.1));
					if (!PtzVector.Equals(ptzTargetVector, ptzActualVector, differenceVector))
						SystemLog.Warning($"{this}.End: actual position is wrong ({ptzActualVector})");
				} else
				{
					SystemLog.Warning($"{this}.End: failed to get ptz position");
				}
			}
		} // AbsoluteMoveItem


		public class RelativeMoveItem : Item
		{
			public const string ItemType = "RelativeMove";

			public PtzVector Translation { get; protected set; }

			public PtzSpeed Speed { get; protected set; }

			public RelativeMoveItem(PtzVector translation, PtzSpeed speed, int dwellTime)
				: base(dwellTime)
			{
				// Translation is defaulted when null; Speed may stay null, as in AbsoluteMoveItem.
				Translation = translation ?? new PtzVector();
				Speed = speed;
			}

			public RelativeMoveItem(RelativeMoveItem item)
				: base(item)
			{
				try { Translation = item.Translation.Clone() as PtzVector; }
				catch { Translation = new PtzVector(); }

				// A null source speed makes Clone throw, and the catch keeps the copy's speed
				// null.
				try { Speed = item.Speed.Clone() as PtzSpeed; }
				catch { Speed = null; }
			}

			public override object Clone()
			{
				return new RelativeMoveItem(this);
			}

			public override MyXmlNode Encode(MyXmlNode parentNode)
			{
				MyXmlNode itemNode = base.Encode(parentNode);
				itemNode.AddAttribute(Attr_ItemType, ItemType);
				Translation.Encode(itemNode, null);
				if (Speed != null)
					Speed.Encode(itemNode, null);
				return itemNode;
			}

			public static Item Decode(MyXmlNode itemNode, int dwellTime)
			{
				// The translation is stored as a PtzVector node, so it is found by PtzVector.Tag.
				PtzVector translation = PtzVector.Decode(itemNode.GetChild(PtzVector.Tag), null);
				if (translation == null)
					return null;

				PtzSpeed speed = PtzSpeed.Decode(itemNode.GetChild(PtzSpeed.Tag), null);

				return new RelativeMoveItem(translation, speed, dwellTime);
			}

			public override Arguments Arguments
			{
				get
				{
					// Translation arguments, then optional speed arguments, then the dwell time.
					Arguments arguments = Translation.Arguments;
					if (Speed != null)
						arguments.Add(Speed.Arguments);
					arguments.Add(new KeyValuePair<string, string>(KeyDwellTime, DwellTime.ToString()));
					return new Arguments(arguments);
				}
			}

			public override string EncodeString()
			{
				return $"{ItemType}( {Arguments.Encode()} )";
			}

			public static new Item Decode(string encoded)
			{
				if (encoded.Length < ItemType.Length + 2 + 2)
					return null;
				Arguments arguments = Arguments.Decode(encoded.Substring(ItemType.Length + 2, encoded.Length - (ItemType.Length + 2 + 2)));
				if (arguments == null)
					return null;

				PtzVector translation = PtzVector.DecodeArguments(arguments);
				if (translation == null)
					return null;
				PtzSpeed speed = PtzSpeed.DecodeArguments(arguments);

				string dwellTime_str = arguments.GetValue(KeyDwellTime);
				int dwellTime = DefaultDwellTime;
				if (string.IsNullOrEmpty(dwellTime_str) || !int.TryParse(dwellTime_str, out dwellTime))
					return null;

				return new RelativeMoveItem(translation, speed, dwellTime);
			}

			// ============================
			////// ITEM VIRTUAL IMPLEMENTATION //
			// ============================

			public override void Run(Device device)
			{
				// Sends a relative move. End is not overridden, so the reached position is not
				// checked.
				device.PtzRelativeMove(
					PtzVector.ConvertFromGuiToGenericTranslation(Translation),
					PtzSpeed.ConvertFromGuiToGenericSpeed(Speed));
			}
		} // RelativeMoveItem


		public class ContinuousMoveItem : Item
		{
			public const string ItemType = "ContinuousMove";

			public PtzSpeed Speed { get; protected set; }

			public ContinuousMoveItem(PtzSpeed speed, int dwellTime)
				: base(dwellTime)
			{
				// A null speed is replaced by a default, so Speed is never null after this
				// constructor.
				Speed = speed ?? new PtzSpeed();
			}

			public ContinuousMoveItem(ContinuousMoveItem item)
				: base(item)
			{
				// Unlike the other copy constructors, this has no try/catch, so a null source item
				// or speed throws.
				Speed = item.Speed.Clone() as PtzSpeed;
			}

			public override object Clone()
			{
				return new ContinuousMoveItem(this);
			}

			public override MyXmlNode Encode(MyXmlNode parentNode)
			{
				MyXmlNode itemNode = base.Encode(parentNode);
				itemNode.AddAttribute(Attr_ItemType, ItemType);
				// Speed is written unconditionally, and XML Decode requires it.
				Speed.Encode(itemNode, null);
				return itemNode;
			}

			public static Item Decode(MyXmlNode itemNode, int dwellTime)
			{
				PtzSpeed speed = PtzSpeed.Decode(itemNode.GetChild(PtzSpeed.Tag), null);
				if (speed == null)
					return null;

				return new ContinuousMoveItem(speed, dwellTime);
			}

			public override Arguments Arguments
			{
				get
				{
					// Speed arguments plus the dwell time; a speed is required when decoding the
					// string form.
					Arguments arguments = Speed.Arguments;
					arguments.Add(new KeyValuePair<string, string>(KeyDwellTime, DwellTime.ToString()));
					return new Arguments(arguments);
				}
			}

			public override string EncodeString()
			{
				return $"{ItemType}( {Arguments.Encode()} )";
			}

			public static new Item Decode(string encoded)
			{
				if (encoded.Length < ItemType.Length + 2 + 2)
					return null;
				Arguments arguments = Arguments.Decode(encoded.Substring(ItemType.Length + 2, encoded.Length - (ItemType.Length + 2 + 2)));
				if (arguments == null)
					return null;

				PtzSpeed speed = PtzSpeed.DecodeArguments(arguments);
				if (speed == null)
					return null;

				string dwellTime_str = arguments.GetValue(KeyDwellTime);
				int dwellTime = DefaultDwellTime;
				if (string.IsNullOrEmpty(dwellTime_str) || !int.TryParse(dwellTime_str, out dwellTime))
					return null;

				return new ContinuousMoveItem(speed, dwellTime);
			}

			// ============================
			////// ITEM VIRTUAL IMPLEMENTATION //
			// ============================

			public override void Run(Device device)
			{
				// Starts a continuous move. This item sends no stop command when its dwell ends;
				// the next item's command is the next thing sent to the device.
				device.PtzContinuousMove(
					PtzSpeed.ConvertFromGuiToGenericSpeed(Speed));
			}
		} // ContinuousMoveItem
	}
}
