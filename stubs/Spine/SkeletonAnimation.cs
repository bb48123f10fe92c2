// Stand-in for the Spine runtime: the engine components (SkeletonRenderer, SkeletonAnimation) and SpineAttachment.
using System;

namespace Spine.Unity {
public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);

public interface ISkeletonAnimation {
}

/// <summary>Holds a skeleton built from skeletonData when the component wakes.</summary>
public class SkeletonRenderer : UnityEngine.MonoBehaviour {
	/// <summary>The placeholder art, set by the host on the prefab and shared by its copies.</summary>
	public SkeletonData skeletonData;
	/// <summary>Skin set when the skeleton is built; none if empty.</summary>
	public string initialSkinName;
	[NonSerialized] public Skeleton skeleton;

	// Protected so that the engine finds it on SkeletonAnimation too.
	protected void Awake () {
		Initialize();
	}

	/// <summary>(Re)builds the skeleton from skeletonData (nothing if it is null). The host calls it if it
	/// sets skeletonData after the component has woken.</summary>
	public virtual void Initialize () {
		skeleton = null;
		if (skeletonData == null) return;
		skeleton = new Skeleton(skeletonData);
		if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
		skeleton.UpdateWorldTransform();
	}
}

/// <summary>A skeleton with an AnimationState, advanced every frame.</summary>
public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
	/// <summary>Animation set on track 0 when the skeleton is built; none if empty.</summary>
	public string startingAnimation;
	public bool startingLoop;
	[NonSerialized] public AnimationState state;

	/// <summary>Raised each Update after the world transform; bones changed here move their children.</summary>
	[field: NonSerialized] public event UpdateBonesDelegate UpdateWorld;

	/// <summary>Name of track 0's current animation, or null.</summary>
	public string AnimationName {
		get {
			TrackEntry entry = state != null ? state.GetCurrent(0) : null;
			return entry != null ? entry.Animation.Name : null;
		}
	}

	override public void Initialize () {
		base.Initialize();
		state = null;
		if (skeleton == null) return;
		state = new AnimationState(skeletonData);
		if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
	}

	void Update () {
		if (skeleton == null || state == null) return;
		state.Update(UnityEngine.Time.deltaTime);
		skeleton.UpdateWorldTransform();
		if (UpdateWorld != null) {
			UpdateWorld(this);
			skeleton.UpdateWorldTransform();
		}
	}
}

public static class SpineAttachment {
	/// <summary>Path "skin/slot/name" (the slot name may itself contain '/'): that skin's attachment of that
	/// name for that slot, or null if any part is missing.</summary>
	public static Attachment GetAttachment (string attachmentPath, SkeletonData skeletonData) {
		if (attachmentPath == null || skeletonData == null) return null;
		int first = attachmentPath.IndexOf('/'), last = attachmentPath.LastIndexOf('/');
		if (first < 0 || last <= first) return null;
		Skin skin = skeletonData.FindSkin(attachmentPath.Substring(0, first));
		SlotData slot = skeletonData.FindSlot(attachmentPath.Substring(first + 1, last - first - 1));
		if (skin == null || slot == null) return null;
		return skin.GetAttachment(slot.Index, attachmentPath.Substring(last + 1));
	}
}
}
