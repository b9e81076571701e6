/*
 * Pairs a display string with an option_struct so one alarm setting can sit in a list control. The
 * two properties read and write the same public fields.
 */
namespace PeriodicTimer
{
	/// <summary>
	/// Cls の概要の説明です。
	/// </summary>
	internal class combocls
	{
		public string        disp;
		public option_struct data;

		public combocls()
		{
			disp = string.Empty;
			data = null;
		}
		public combocls(string ttl, option_struct opt)
		{
			disp = ttl;
			data = opt;
		}
		public string pDisplayMember{
			get{return disp;}
			set{disp = value;}
		}
		public option_struct pValueMember{
			get{return data;}
			set{data = value;}
		}
	}
}
