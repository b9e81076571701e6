/*
 * Loads program settings from ptimer_config.ini beside the executable into a hashtable and writes
 * them back. getInstance creates a single instance lazily, and its constructor reads eight keys
 * from the config section with defaults, logging each result. Callers then read through getString,
 * getInt or getSwitch, which return empty, 0 or false when a key is absent. They change values
 * with setStr or setInt. saveData writes every hashtable entry, including keys added only by the
 * setters, back to the same section.
 */
using System;
using System.Collections;
using Common.Base;
using System.Windows.Forms;
using System.Text;

namespace PeriodicTimer
{
	/// <summary>
	/// localConfigManager の概要の説明です。
	/// </summary>
	public class localConfigManager
	{
		/// <summary>
		/// Each constant serves as both the INI key and the hashtable key, because the constructor
		/// passes it twice.
		/// </summary>
		public const string     cnf_rcvport="recv_port";
		public const string     cnf_fontsiz="font_size";
		public const string     win_widthsz="window_width";
		public const string		win_heigtsz="window_height";
		public const string		win_topwnsz="window_top";
		public const string		win_leftwsz="window_left";
		public const string		his_lasthst="history_last_host";
		public const string		his_lastprt="history_last_port";
		//*** SINGLETON　を実現するためのお作法　*****
		private static localConfigManager pInstance=null;
		/// <summary>
		/// The full path of ptimer_config.ini next to the executable.
		/// </summary>
		private string			ini_path = string.Empty;
		//******************************************************
		private Common.Base.LogWriter		logger=null;
		public Hashtable	htconf = null;
		//******************************************************
		/// <summary>
		/// LocalConfigフォーム用コンストラクタ
		/// </summary>
		private localConfigManager()
		{
			//**ログライタのインスタンスを取得**
			logger  = Common.Base.LogWriter.GetInstance();
			logger.ForceNormalLog(false);
			htconf = new Hashtable();
			//***** 実行ファイルの検索パス　******
			ini_path = System.IO.Path.GetDirectoryName(Application.ExecutablePath)
				+ @"/ptimer_config.ini";
			//****** 以降、設定項目の取得 ***
			readIni("config",cnf_rcvport,"8000",cnf_rcvport);
			readIni("config",cnf_fontsiz,"36"  ,cnf_fontsiz);
			readIni("config",win_widthsz,"641" ,win_widthsz);
			readIni("config",win_heigtsz,"128" ,win_heigtsz);
			readIni("config",win_topwnsz,"0"   ,win_topwnsz);
			readIni("config",win_leftwsz,"0"   ,win_leftwsz);
			// With an empty default and no entry in the file, zero characters are copied. These
			// two keys are then left out of htconf, NOT FOUND is logged, and getString returns
			// empty for them.
			readIni("config",his_lasthst,""    ,his_lasthst);
			readIni("config",his_lastprt,""    ,his_lastprt);
		}
		/// <summary>
		/// INIファイルから設定項目を取得
		/// </summary>
		/// <param name="app"></param>
		/// <param name="key"></param>
		/// <param name="defaultval"></param>
		/// <param name="hashname"></param>
		private void readIni(string app,string key,string defaultval,string hashname)
		{
			// The buffer holds 1024 characters including the terminator, so longer values come
			// back cut short by the API.
			StringBuilder retval = new StringBuilder( 1024 );
			// The API returns the count of characters copied, so nonzero means either the file
			// value or the default was stored.
			if ( InifileAcc.GetPrivateProfileString(app,key,defaultval,retval,(uint)retval.Capacity,ini_path) != 0 ){
				htconf[hashname] = retval.ToString();
				logger.NormalLog("CONFIG:" + hashname + "=" + retval.ToString());
			}else{
				logger.NormalLog("CONFIG:" + hashname + "= NOT FOUND");
			}
		}
		/// <summary>
		/// 設定項目をINIファイルに保存
		/// </summary>
		public void saveData()
		{
			// Hashtable order is not defined, so keys are written in no particular order; each
			// entry becomes one key in the config section.
			System.Collections.IDictionaryEnumerator idenum = htconf.GetEnumerator();
			while(idenum.MoveNext()){ 
				InifileAcc.WritePrivateProfileString("config",idenum.Key.ToString(),idenum.Value.ToString(),ini_path);
			}
		}
		/// <summary>
		///クラスのインスタンス取得(SINGLETON風の実装)
		/// </summary>
		/// <returns></returns>
		public static localConfigManager getInstance()
		{
			// The first call builds the instance and reads the file; later calls return that
			// instance without rereading.
			if(pInstance==null){
				pInstance = new localConfigManager();
			}
			return pInstance;
		}
		/// <summary>
		/// 真偽値で取得
		/// </summary>
		/// <param name="keyval"></param>
		/// <returns></returns>
		public bool getSwitch(string keyval)
		{
			// hashの項目が存在するか
			if(!htconf.ContainsKey(keyval))
				return false;
			// ON Trueの場合は true：　それ以外の場合はfalse
			string tmpstr = htconf[keyval].ToString();
			// The comparison ignores case, so "ON" and "True" give true, while "yes" or "1" give
			// false.
			if( tmpstr.ToLower().Equals("on") || tmpstr.ToLower().Equals("true") ){
				return true;
			}else{
				return false;
			}
		}
		/// <summary>
		/// 文字列で取得
		/// </summary>
		/// <param name="keyval"></param>
		/// <returns></returns>
		public string getString(string keyval)
		{
			// hashの項目が存在するか
			if(!htconf.ContainsKey(keyval)){
				return string.Empty;
			}else{
				return htconf[keyval].ToString();
			}
		}
		/// <summary>
		/// 整数値で取得
		/// </summary>
		/// <param name="keyval"></param>
		/// <returns></returns>
		public int getInt(string keyval)
		{
			// hashの項目が存在するか
			if(!htconf.ContainsKey(keyval)){
				return 0;
			}else{
				try{
					// Non-numeric text falls to the catch and yields 0. For example, "8000" gives
					// 8000, while "" or "abc" give 0.
					return System.Convert.ToInt32(htconf[keyval].ToString());
				}catch(Exception){
					return 0;
				}
			}
		}
		/// <summary>
		/// 整数値を設定
		/// </summary>
		/// <param name="keyval"></param>
		/// <param name="data"></param>
		public void setInt(string keyval,int data)
		{
			// The value is stored as text, matching values read from the file, so getInt and
			// saveData handle it the same way.
			htconf[keyval] = data.ToString();
		}
		/// <summary>
		/// 文字列を設定
		/// </summary>
		/// <param name="keyval"></param>
		/// <param name="data"></param>
		public void setStr(string keyval,string data)
		{
			// The change stays in memory until saveData is called.
			htconf[keyval] = data;
		}
	}
}
