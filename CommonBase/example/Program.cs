/*
 * Prints each command-line argument on its own line, followed by tab-separated results of the four
 * Checker tests, its ToXmlText conversion and its ToInt32 conversion called with -1 as second
 * argument.
 */
using System;
using Common.Base;

namespace Example
{
	/// <summary>
	/// コマンドラインの各文字列を Checker、stringConversion、DataConversion に通して表示します。
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			Checker checker = Checker.GetInstance();
			foreach (string arg in args)
			{
				Console.WriteLine(arg
					+ "\t全角=" + checker.IsZenkaku(arg)
					+ "\t半角=" + checker.IsHankaku(arg)
					+ "\t数値=" + checker.IsNumeric(arg)
					+ "\t禁則=" + checker.IsMark(arg)
					+ "\tXML=" + stringConversion.ToXmlText(arg)
					+ "\tint=" + DataConversion.ToInt32(arg, -1));
			}
		}
	}
}
