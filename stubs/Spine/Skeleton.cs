// Stand-in for the Spine runtime: a skeleton instance (bones with world transforms, slots with attachments, skins).
using System;
using System.Collections.Generic;

namespace Spine {
public class Skeleton {
	public Skeleton (SkeletonData data) {
		Data = data ?? throw new ArgumentNullException("data");
		Bones = new List<Bone>();
		foreach (BoneData boneData in data.Bones)
			Bones.Add(new Bone(boneData, boneData.Parent == null ? null : Bones[boneData.Parent.Index]));
		Slots = new List<Slot>();
		foreach (SlotData slotData in data.Slots) {
			var slot = new Slot(slotData, Bones[slotData.BoneData.Index]);
			if (slotData.AttachmentName != null) slot.attachment = GetAttachment(slotData.Index, slotData.AttachmentName);
			Slots.Add(slot);
		}
	}

	public SkeletonData Data { get; private set; }
	public List<Bone> Bones { get; private set; }
	public List<Slot> Slots { get; private set; }
	public Skin Skin { get; private set; }

	/// <summary>Returns null if there is no such bone.</summary>
	public Bone FindBone (string boneName) {
		foreach (Bone bone in Bones) if (bone.Data.Name == boneName) return bone;
		return null;
	}

	/// <summary>Returns null if there is no such slot.</summary>
	public Slot FindSlot (string slotName) {
		foreach (Slot slot in Slots) if (slot.Data.Name == slotName) return slot;
		return null;
	}

	/// <summary>Changes the skin; throws ArgumentException if the skeleton data has no skin with this name.</summary>
	public void SetSkin (string skinName) {
		Skin skin = Data.FindSkin(skinName);
		if (skin == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
		SetSkin(skin);
	}

	/// <summary>Without a skin yet, each slot gets the new skin's attachment for its setup attachment name; after
	/// that, each slot showing an attachment of the old (or default) skin gets the new skin's one of the same
	/// name. Slots the new skin has nothing for keep what they show.</summary>
	public void SetSkin (Skin newSkin) {
		if (newSkin != null) {
			foreach (Slot slot in Slots) {
				int index = slot.Data.Index;
				string name = Skin == null ? slot.Data.AttachmentName : Skin.FindName(index, slot.attachment);
				if (name == null && Skin != null && Data.DefaultSkin != null) name = Data.DefaultSkin.FindName(index, slot.attachment);
				Attachment attachment = name == null ? null : newSkin.GetAttachment(index, name);
				if (attachment != null) slot.attachment = attachment;
			}
		}
		Skin = newSkin;
	}

	/// <summary>The current skin's attachment, else the default skin's, else null.</summary>
	public Attachment GetAttachment (int slotIndex, string attachmentName) {
		Attachment attachment = Skin != null ? Skin.GetAttachment(slotIndex, attachmentName) : null;
		if (attachment == null && Data.DefaultSkin != null) attachment = Data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
		return attachment;
	}

	/// <summary>Computes every bone's world values from its parent's (bones are kept parents first).</summary>
	public void UpdateWorldTransform () {
		foreach (Bone bone in Bones) bone.UpdateWorldTransform();
	}
}

/// <summary>A bone: local x, y, rotation (degrees) relative to its parent; world values in skeleton space,
/// updated by Skeleton.UpdateWorldTransform.</summary>
public class Bone {
	internal float x, y, rotation;
	float worldX, worldY, worldRotation;

	public Bone (BoneData data, Bone parent) {
		Data = data ?? throw new ArgumentNullException("data");
		Parent = parent;
		x = data.X;
		y = data.Y;
		rotation = data.Rotation;
	}

	public BoneData Data { get; private set; }
	public Bone Parent { get; private set; }
	public float X { get { return x; } set { x = value; } }
	public float Y { get { return y; } set { y = value; } }
	public float Rotation { get { return rotation; } set { rotation = value; } }
	public float WorldX { get { return worldX; } }
	public float WorldY { get { return worldY; } }
	/// <summary>World rotation in degrees: the parent's world rotation plus this bone's rotation.</summary>
	public float WorldRotationX { get { return worldRotation; } }

	public void UpdateWorldTransform () {
		if (Parent == null) {
			worldX = x;
			worldY = y;
			worldRotation = rotation;
			return;
		}
		double r = Parent.worldRotation * Math.PI / 180;
		float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
		worldX = Parent.worldX + x * cos - y * sin;
		worldY = Parent.worldY + x * sin + y * cos;
		worldRotation = Parent.worldRotation + rotation;
	}

	override public string ToString () {
		return Data.Name;
	}
}

public class Slot {
	internal Attachment attachment;

	public Slot (SlotData data, Bone bone) {
		Data = data ?? throw new ArgumentNullException("data");
		Bone = bone ?? throw new ArgumentNullException("bone");
	}

	public SlotData Data { get; private set; }
	public Bone Bone { get; private set; }
	/// <summary>The shown attachment, or null for none.</summary>
	public Attachment Attachment { get { return attachment; } set { attachment = value; } }

	override public string ToString () {
		return Data.Name;
	}
}
}
