// Stand-in for the Spine runtime: skeleton data (bones, slots, skins, animations with events) built by the host as placeholder art.
using System;
using System.Collections.Generic;

namespace Spine {
/// <summary>Setup data of a skeleton. The host builds it with AddBone, AddSlot, AddSkin and AddAnimation.</summary>
public class SkeletonData {
	public string Name { get; set; }
	public List<BoneData> Bones { get; } = new List<BoneData>();
	public List<SlotData> Slots { get; } = new List<SlotData>();
	public List<Skin> Skins { get; } = new List<Skin>();
	public List<EventData> Events { get; } = new List<EventData>();
	public List<Animation> Animations { get; } = new List<Animation>();

	public SkeletonData (string name = null) {
		Name = name;
	}

	/// <summary>The skin named "default", whose attachments are used when the current skin lacks one.</summary>
	public Skin DefaultSkin { get { return FindSkin("default"); } }

	/// <summary>Adds a bone; parentName is null for the root and must name a bone added earlier.
	/// x, y and rotation (degrees) are relative to the parent.</summary>
	public BoneData AddBone (string name, string parentName, float x = 0, float y = 0, float rotation = 0) {
		if (name == null) throw new ArgumentNullException("name");
		if (FindBone(name) != null) throw new ArgumentException("Bone already exists: " + name, "name");
		BoneData parent = null;
		if (parentName != null) {
			parent = FindBone(parentName);
			if (parent == null) throw new ArgumentException("Parent bone not found: " + parentName, "parentName");
		}
		var bone = new BoneData(Bones.Count, name, parent) { X = x, Y = y, Rotation = rotation };
		Bones.Add(bone);
		return bone;
	}

	/// <summary>Adds a slot on a bone; attachmentName is the attachment it shows in the setup pose (looked up in the skins).</summary>
	public SlotData AddSlot (string name, string boneName, string attachmentName = null) {
		if (name == null) throw new ArgumentNullException("name");
		if (FindSlot(name) != null) throw new ArgumentException("Slot already exists: " + name, "name");
		BoneData bone = FindBone(boneName);
		if (bone == null) throw new ArgumentException("Bone not found: " + boneName, "boneName");
		var slot = new SlotData(Slots.Count, name, bone) { AttachmentName = attachmentName };
		Slots.Add(slot);
		return slot;
	}

	/// <summary>Returns the skin with this name, adding it if there is none yet.</summary>
	public Skin AddSkin (string name) {
		Skin skin = FindSkin(name);
		if (skin == null) {
			skin = new Skin(name, this);
			Skins.Add(skin);
		}
		return skin;
	}

	/// <summary>Adds an animation lasting duration seconds that raises the named events at the given times (0..duration).</summary>
	public Animation AddAnimation (string name, float duration, params (string eventName, float time)[] events) {
		if (name == null) throw new ArgumentNullException("name");
		if (FindAnimation(name) != null) throw new ArgumentException("Animation already exists: " + name, "name");
		if (duration < 0) throw new ArgumentOutOfRangeException("duration");
		var list = new List<Event>();
		foreach (var (eventName, time) in events) {
			if (time < 0 || time > duration) throw new ArgumentOutOfRangeException("events", "Event " + eventName + " at " + time + " is outside 0.." + duration + " of " + name);
			EventData data = FindEvent(eventName);
			if (data == null) {
				data = new EventData(eventName);
				Events.Add(data);
			}
			list.Add(new Event(time, data));
		}
		list.Sort((a, b) => a.Time.CompareTo(b.Time));
		var animation = new Animation(name, duration, list.ToArray());
		Animations.Add(animation);
		return animation;
	}

	public BoneData FindBone (string name) {
		foreach (var b in Bones) if (b.Name == name) return b;
		return null;
	}

	public SlotData FindSlot (string name) {
		foreach (var s in Slots) if (s.Name == name) return s;
		return null;
	}

	public Skin FindSkin (string name) {
		foreach (var s in Skins) if (s.Name == name) return s;
		return null;
	}

	public EventData FindEvent (string name) {
		foreach (var e in Events) if (e.Name == name) return e;
		return null;
	}

	public Animation FindAnimation (string name) {
		foreach (var a in Animations) if (a.Name == name) return a;
		return null;
	}

	override public string ToString () {
		return Name ?? base.ToString();
	}
}

public class BoneData {
	public BoneData (int index, string name, BoneData parent) {
		Index = index;
		Name = name ?? throw new ArgumentNullException("name");
		Parent = parent;
	}

	public int Index { get; private set; }
	public string Name { get; private set; }
	public BoneData Parent { get; private set; }
	public float X { get; set; }
	public float Y { get; set; }
	/// <summary>Degrees, relative to the parent.</summary>
	public float Rotation { get; set; }

	override public string ToString () {
		return Name;
	}
}

public class SlotData {
	public SlotData (int index, string name, BoneData boneData) {
		Index = index;
		Name = name ?? throw new ArgumentNullException("name");
		BoneData = boneData ?? throw new ArgumentNullException("boneData");
	}

	public int Index { get; private set; }
	public string Name { get; private set; }
	public BoneData BoneData { get; private set; }
	/// <summary>Name of the attachment shown in the setup pose, or null.</summary>
	public string AttachmentName { get; set; }

	override public string ToString () {
		return Name;
	}
}

/// <summary>Attachments by slot index and attachment name.</summary>
public class Skin {
	readonly SkeletonData data;
	readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

	internal Skin (string name, SkeletonData data) {
		Name = name ?? throw new ArgumentNullException("name");
		this.data = data;
	}

	public string Name { get; private set; }

	public Skin SetAttachment (int slotIndex, string name, Attachment attachment) {
		if (name == null) throw new ArgumentNullException("name");
		attachments[(slotIndex, name)] = attachment ?? throw new ArgumentNullException("attachment");
		return this;
	}

	/// <summary>Puts an attachment in the named slot of this skin's skeleton data; returns the skin for chaining.</summary>
	public Skin SetAttachment (string slotName, string name, Attachment attachment) {
		SlotData slot = data.FindSlot(slotName);
		if (slot == null) throw new ArgumentException("Slot not found: " + slotName, "slotName");
		return SetAttachment(slot.Index, name, attachment);
	}

	/// <summary>Returns the attachment, or null.</summary>
	public Attachment GetAttachment (int slotIndex, string name) {
		Attachment attachment;
		attachments.TryGetValue((slotIndex, name), out attachment);
		return attachment;
	}

	/// <summary>The name under which this skin holds the attachment in the slot, or null.</summary>
	internal string FindName (int slotIndex, Attachment attachment) {
		if (attachment == null) return null;
		foreach (var pair in attachments)
			if (pair.Key.Item1 == slotIndex && pair.Value == attachment) return pair.Key.Item2;
		return null;
	}

	override public string ToString () {
		return Name;
	}
}

/// <summary>The one concrete attachment of the stand-in: a named image placeholder.</summary>
public class RegionAttachment : Attachment {
	public RegionAttachment (string name) : base(name) {
	}
}

public class EventData {
	public EventData (string name) {
		Name = name ?? throw new ArgumentNullException("name");
	}

	public string Name { get; private set; }

	override public string ToString () {
		return Name;
	}
}

/// <summary>An event fired at a time of an animation. ToString gives the event's name.</summary>
public class Event {
	public Event (float time, EventData data) {
		Time = time;
		Data = data ?? throw new ArgumentNullException("data");
	}

	public EventData Data { get; private set; }
	/// <summary>Seconds from the start of the animation.</summary>
	public float Time { get; private set; }

	override public string ToString () {
		return Data.Name;
	}
}

/// <summary>An animation with a duration and events at times (sorted by time). It keys no bones.</summary>
public class Animation {
	public Animation (string name, float duration, Event[] events) {
		Name = name ?? throw new ArgumentNullException("name");
		Duration = duration;
		Events = events ?? new Event[0];
	}

	public string Name { get; private set; }
	public float Duration { get; set; }
	public Event[] Events { get; private set; }

	override public string ToString () {
		return Name;
	}
}
}
