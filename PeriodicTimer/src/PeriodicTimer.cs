/*
 * Declares the enums, the per-alarm settings class and a constant phone book file name shared by
 * the timer's forms.
 */
using Common.Base;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PeriodicTimer
{
	#region "enums and structs"
	/// <summary>
	/// Values start at 1, so a zero-initialised RunProgramMode matches neither member.
	/// </summary>
	public enum RunProgramMode
	{
		runAll =1,
		exitall =2,
	}
	public enum OptionEditMode
	{
		addNew	=0,
		editData=1,
	}
	/// <summary>
	/// Like RunProgramMode, AlarmMode has no member for 0; a new option_struct starts as alarm.
	/// </summary>
	public enum AlarmMode
	{
		alarm=1,
		start_time=2,
		stop_time=3,
	}
	/// <summary>
	/// アラーム１件分の設定です。hourは0で毎時、それ以外は時刻＋１です。
	/// </summary>
	public class option_struct
	{
		public int				hour			= 0;
		public int				minute			= 0;
		public AlarmMode		mode			= AlarmMode.alarm;
		public bool				activate_alarm	= true;
		public string			wavefile		= string.Empty;
		public string			message			= string.Empty;
		public bool				dont_stop		= false;
		public bool				mute			= false;
		public bool				max_volume		= false;
		public bool				runProgram		= false;
		public RunProgramMode	program_mode	= RunProgramMode.runAll;
		public string			program_1		= string.Empty;
		public string			program_2		= string.Empty;
		public string			program_3		= string.Empty;
	}
	public struct sysconst
	{
		public const string phonebook = @"ras_phonebook.pbk";
	}
	#endregion
}
