// Stand-in for the wrapper of the Windows sound mixer, a device that is not here. One playback
// mixer whose user lines are the speakers and the wave output, each with mute and volume. The
// settings are kept between new Mixers() calls, as a device keeps them, and every change is
// reported on standard error. Only the members that PeriodicTimer calls.
using System;
using System.Collections;

namespace Common.Base
{
	public enum MIXERLINE_COMPONENTTYPE
	{
		DST_SPEAKERS = 4,
		SRC_WAVEOUT = 0x1008,
	}

	public class MixerLine
	{
		private string name;
		private MIXERLINE_COMPONENTTYPE type;
		private bool mute = false;
		private int volume = 32768;

		internal MixerLine(string name, MIXERLINE_COMPONENTTYPE type)
		{
			this.name = name;
			this.type = type;
		}

		public string Name { get { return name; } }
		public MIXERLINE_COMPONENTTYPE ComponentType { get { return type; } }
		public bool ContainsMute { get { return true; } }
		public uint VolumeMax { get { return 65535; } }

		public bool Mute
		{
			get { return mute; }
			set { mute = value; Console.Error.WriteLine("mixer " + name + ": Mute=" + value); }
		}

		public int Volume
		{
			get { return volume; }
			set { volume = value; Console.Error.WriteLine("mixer " + name + ": Volume=" + value); }
		}
	}

	public class MixerLines
	{
		private ArrayList lines = new ArrayList();

		internal MixerLines()
		{
			lines.Add(new MixerLine("Speakers", MIXERLINE_COMPONENTTYPE.DST_SPEAKERS));
			lines.Add(new MixerLine("Wave", MIXERLINE_COMPONENTTYPE.SRC_WAVEOUT));
		}

		public int Count { get { return lines.Count; } }
		public MixerLine this[int index] { get { return (MixerLine)lines[index]; } }
	}

	public class Mixer
	{
		private static MixerLines userLines = new MixerLines();
		public int DeviceId = -1;
		public MixerLines UserLines { get { return userLines; } }
	}

	public class Mixers
	{
		private Mixer playback = new Mixer();
		public Mixer Playback { get { return playback; } }
	}
}
