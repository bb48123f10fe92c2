// Stand-in for the Spine runtime: animation tracks that play, queue and loop animations and raise their events.
using System;
using System.Collections.Generic;

namespace Spine {
public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

/// <summary>Plays animations on numbered tracks. Animations key no bones here; what matters is their time,
/// their events and which one is current.</summary>
public class AnimationState {
	readonly List<TrackEntry> tracks = new List<TrackEntry>();

	public AnimationState (SkeletonData data) {
		Data = data ?? throw new ArgumentNullException("data");
	}

	public SkeletonData Data { get; private set; }

	/// <summary>Raised for every event whose time a track passes during Update.</summary>
	public event TrackEntryEventDelegate Event;

	/// <summary>Plays the animation on the track at once, dropping the current entry and everything queued.</summary>
	public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
		var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
		SetCurrent(trackIndex, entry);
		return entry;
	}

	/// <summary>Queues the animation after the last entry of the track. With delay &lt;= 0 it starts when that
	/// entry ends (a looping one: at the end of its current loop), delay seconds earlier; with delay &gt; 0 it
	/// starts delay seconds after that entry starts. On an empty track it starts at once (after delay, if &gt; 0).</summary>
	public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
		var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
		TrackEntry last = GetCurrent(trackIndex);
		if (last == null) {
			entry.Delay = Math.Max(delay, 0);
			SetCurrent(trackIndex, entry);
			return entry;
		}
		while (last.next != null) last = last.next;
		if (delay <= 0) {
			float duration = last.Animation.Duration;
			if (duration <= 0)
				delay += last.TrackTime;
			else if (last.Loop)
				delay += duration * (1 + (int)(last.TrackTime / duration));
			else
				delay += Math.Max(duration, last.TrackTime);
		}
		entry.Delay = delay;
		last.next = entry;
		return entry;
	}

	/// <summary>Empties the track, dropping what is queued on it.</summary>
	public void ClearTrack (int trackIndex) {
		if (trackIndex < tracks.Count) tracks[trackIndex] = null;
	}

	/// <summary>The track's current entry, or null.</summary>
	public TrackEntry GetCurrent (int trackIndex) {
		return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
	}

	/// <summary>Advances every track by delta seconds, moving on to queued entries, then raises the events passed
	/// (in order) once all tracks are updated, so handlers may change the tracks.</summary>
	public void Update (float delta) {
		var fired = new List<(TrackEntry, Event)>();
		for (int i = 0; i < tracks.Count; i++) {
			TrackEntry current = tracks[i];
			if (current == null) continue;
			float time = delta;
			if (current.Delay > 0) {
				// An entry added to an empty track with a delay waits before it starts.
				if (time < current.Delay) {
					current.Delay -= time;
					continue;
				}
				time -= current.Delay;
				current.Delay = 0;
			}
			while (true) {
				TrackEntry next = current.next;
				float end = current.TrackTime + time;
				if (next == null || end < next.Delay) {
					Advance(current, end, false, fired);
					break;
				}
				// The queued entry starts within this step: play the current one up to there, carry the rest over.
				float start = Math.Max(next.Delay, current.TrackTime);
				Advance(current, start, true, fired);
				time = end - start;
				next.Delay = 0;
				tracks[i] = current = next;
			}
		}
		foreach (var (entry, e) in fired) Event?.Invoke(entry, e);
	}

	/// <summary>Moves the entry's time on to 'to' and collects the events in (old time, to]; on its first step
	/// the start is included, so an event at time 0 fires when the animation starts. A looping entry raises
	/// its events again each loop (unless it ends right where a new loop would start); a one-shot holds its
	/// last frame after its end.</summary>
	static void Advance (TrackEntry entry, float to, bool ending, List<(TrackEntry, Event)> fired) {
		float from = entry.TrackTime;
		bool first = !entry.started;
		entry.started = true;
		entry.TrackTime = to;
		Event[] events = entry.Animation.Events;
		float duration = entry.Animation.Duration;
		bool loop = entry.Loop && duration > 0;
		for (int loopIndex = loop ? (int)Math.Floor(from / duration) : 0; ; loopIndex++) {
			float offset = loopIndex * duration;
			if (offset > to || ending && loopIndex > 0 && offset >= to) break;
			foreach (Event e in events) {
				float t = offset + e.Time;
				if ((t > from || first && t >= from) && t <= to) fired.Add((entry, e));
			}
			if (!loop) break;
		}
	}

	void SetCurrent (int trackIndex, TrackEntry entry) {
		if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
		while (tracks.Count <= trackIndex) tracks.Add(null);
		tracks[trackIndex] = entry;
	}

	Animation FindAnimation (string animationName) {
		Animation animation = Data.FindAnimation(animationName);
		if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
		return animation;
	}
}

/// <summary>An animation played or queued on a track.</summary>
public class TrackEntry {
	internal TrackEntry next;
	internal bool started;

	internal TrackEntry (int trackIndex, Animation animation, bool loop) {
		TrackIndex = trackIndex;
		Animation = animation;
		Loop = loop;
	}

	public int TrackIndex { get; private set; }
	public Animation Animation { get; private set; }
	public bool Loop { get; set; }
	/// <summary>Seconds played since the entry started (keeps growing past the end).</summary>
	public float TrackTime { get; set; }
	/// <summary>For a queued entry: the previous entry's TrackTime at which this one starts. For a current one:
	/// seconds left before it starts.</summary>
	public float Delay { get; set; }

	override public string ToString () {
		return Animation.Name;
	}
}
}
