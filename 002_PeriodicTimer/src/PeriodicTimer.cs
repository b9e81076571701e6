using CommonLib.Base;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PeriodicTimer
{
	#region "enums and structs"
	public enum RunProgramMode
	{
		/// <summary>
		/// This starts at 1, so default(RunProgramMode), which is 0, is not a named member.
		/// </summary>
		runAll =1,
		exitall =2,
	}
	public enum OptionEditMode
	{
		addNew	=0,
		editData=1,
	}
	/// <summary>
	/// AlarmMode starts at 1, so its default of 0 has no name here either.
	/// </summary>
	public enum AlarmMode
	{
		alarm=1,
		start_time=2,
		stop_time=3,
	}
	public struct sysconst
	{
		public const string phonebook = @"ras_phonebook.pbk";
	}
	#endregion
}
