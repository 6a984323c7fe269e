// Stand-in for the engine's audio and animation: sources advance their sample position with time
// and clips fire their events as time passes them. No sound is made and no curve is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples, frequency = 44100;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			// The channels, 3D and stream arguments are dropped in this stub, so the clip keeps
			// only its name, length and frequency, unlike Unity, where the created clip keeps its
			// channel count.
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		float m_fVolume = 1;
		[NonSerialized] bool m_bPlaying;
		[NonSerialized] double m_dPosition, m_dDelay;

		public float volume { get { return m_fVolume; } set { m_fVolume = Mathf.Clamp01(value); } }
		public bool isPlaying { get { return m_bPlaying; } }
		public int timeSamples
		{
			get { return (int)m_dPosition; }
			set { m_dPosition = clip != null && clip.samples > 0 ? Math.Max(0, Math.Min(value, clip.samples - 1)) : 0; }
		}
		public void Play() { m_bPlaying = true; m_dDelay = 0; }
		/// <summary>The delay is counted in samples at 44100 Hz.</summary>
		public void Play(ulong delay) { m_bPlaying = true; m_dDelay = delay / 44100.0; }
		public void Stop() { m_bPlaying = false; m_dPosition = 0; }
		public void Pause() { m_bPlaying = false; }

		internal void Advance(float dt)
		{
			if (!m_bPlaying || clip == null || clip.samples <= 0) return;
			double d = dt;
			if (m_dDelay > 0) { double w = Math.Min(m_dDelay, d); m_dDelay -= w; d -= w; }
			m_dPosition += d * clip.frequency;
			if (m_dPosition >= clip.samples)
			{
				if (loop) m_dPosition %= clip.samples;
				else Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000;
	}

	public class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Once;
		internal List<AnimationEvent> m_vEvents = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { m_vEvents.Add(evt); }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		List<AnimationClip> m_vClips = new List<AnimationClip>();
		List<string> m_vNames = new List<string>();
		[NonSerialized] AnimationClip m_Playing;
		[NonSerialized] float m_fTime, m_fPrevTime;
		[NonSerialized] bool m_bFresh;

		public bool isPlaying { get { return m_Playing != null; } }
		public void AddClip(AnimationClip clip, string newName)
		{
			m_vClips.Add(clip);
			m_vNames.Add(newName);
			if (this.clip == null) this.clip = clip;
		}
		public bool Play() { return Start(clip); }
		public bool Play(string animation)
		{
			int i = m_vNames.IndexOf(animation);
			return i >= 0 && Start(m_vClips[i]);
		}
		bool Start(AnimationClip c)
		{
			if (c == null) return false;
			m_Playing = c;
			Rewind();
			return true;
		}
		public void Stop() { m_Playing = null; }
		public void Rewind() { m_fTime = 0; m_fPrevTime = -1; m_bFresh = true; }

		/// <summary>Moves the playing clip on and sends the events passed to the object's scripts.</summary>
		internal void Advance(float dt)
		{
			if (m_Playing == null) return;
			AnimationClip c = m_Playing;
			if (!m_bFresh) m_fTime += dt;
			m_bFresh = false;
			bool bEnd = m_fTime >= c.length;
			float fUpTo = bEnd ? c.length : m_fTime;
			foreach (AnimationEvent e in c.m_vEvents.ToArray())
				if (e.time > m_fPrevTime && e.time <= fUpTo)
					foreach (Component comp in gameObject.m_vComponents.ToArray())
						if (comp is MonoBehaviour) Engine.Send(comp, e.functionName);
			m_fPrevTime = fUpTo;
			if (!bEnd || m_Playing != c) return;
			if (c.wrapMode == WrapMode.Loop && c.length > 0)
			{
				m_fTime -= c.length;
				m_fPrevTime = -1;
			}
			else Stop();
		}
	}
}
