/*
 * Plays sound through the winmm PlaySound function, called from a single instance built by the
 * static constructor.
 */
using System.Runtime.InteropServices;


using Common.Base;

namespace Common.Base
{
	/// <summary>
	/// SoundLib の概要の説明です。
	/// </summary>
	public class SoundLib
	{

		[DllImport("winmm.dll")]
		private static extern bool PlaySound(string pszSound, int hmod, int fdwsound);	

		[DllImport("winmm.dll")]
		private static extern int PlaySound(byte[] pszSound, int hModule, int dwFlags);

        private static SoundLib AppInstance;
        private LogWriter logger = null;

        private SoundLib()
        {
            logger = LogWriter.GetInstance();
        }

        static SoundLib()
        {
            AppInstance = null;

            if (AppInstance == null)
            {
                AppInstance = new SoundLib();
            }
        }

        public static SoundLib GetInstance()
        {
            return AppInstance;
        }

		/// <summary>
		/// 音声ファイルを再生
		/// </summary>
		/// <param name="sPath"></param>
		/// <param name="nst"></param>
		public void PlaySound(string sPath, int nst)
		{
			// Passes the path and the caller's flags unchanged with a zero module handle, which
			// selects the string overload; the result is discarded.
			PlaySound(sPath, 0, nst);
		}



	}


}
