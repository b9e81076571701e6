/*
 * Runs a clock window that checks a list of alarm entries once a second. When an entry is due, it
 * switches the running state, plays a wave file and shows a warning window, or launches up to
 * three programs under a ProcessControlClass monitor. The shared flag flg_run decides whether due
 * alarms act: check_start sets it at load by replaying the day's start and stop entries, the tick
 * flips it on start and stop alarms, and the menu or the SUSPEND, RESUME and TERMINATE requests
 * over a TCP server can also change it. Before a sound plays, speaker and wave-out mixer lines are
 * unmuted or raised to maximum, and the old values are put back when the warning window closes.
 * Window geometry, font size, receive port and the last remote host and port are read from and
 * saved to a local config store.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.IO;
using System.Diagnostics;
using Common.Base;
using CommonLib.Net;
namespace PeriodicTimer
{
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Maps "entryIndex-minute" for hourly-repeat entries and "entryIndex-hour" for clock-hour
		/// entries to the hour or day, stored as a string, when that entry last fired, so each
		/// entry fires at most once per hour or once per day.
		/// </summary>
		private Hashtable pLastRun=null;
		LogWriter logger=null;
		private WinTools win=null;
		private SoundLib sound=null;
		/// <summary>
		/// True while alarms are active. When it is false, due entries other than start entries are
		/// skipped. It is written by check_start, by start and stop alarms, by the pause and resume
		/// menu items and by SUSPEND/RESUME requests.
		/// </summary>
		private bool flg_run=false;
		/// <summary>
		/// Maps a mixer line name plus "_mute" or "_volume" to the value held before the last
		/// sub_correct_sound_device call; sub_resume_sound_device reads these back.
		/// </summary>
		private Hashtable prevsetting=null;
		/// <summary>
		/// List of option_struct alarm entries. An entry's position is part of its pLastRun key, so
		/// replacing the list also requires clearing pLastRun.
		/// </summary>
		private ArrayList optionTable=null;
		private ProcessControlClass prc=null;
		/// <summary>
		/// File names of programs started by an alarm and not yet reported as ended; a name found
		/// here blocks a second launch of the same file.
		/// </summary>
		private Hashtable prcchk=null;
		private SocketServer socManage=null;
		/// <summary>
		/// Set by a TERMINATE request so that Form1_Closing skips the confirmation prompt.
		/// </summary>
		private bool flg_manual_term=false;
		private localConfigManager cnfManage=null;
		private string myip=string.Empty;
		/// <summary>
		/// Last host and port used in the remote control window; they are loaded in Form1_Load and
		/// saved on close.
		/// </summary>
		private string strSaveHost=string.Empty;
		private string strSavePort=string.Empty;
		/// <summary>
		/// Both values are read once in the constructor. Changes from the options window are saved
		/// but only used after a restart, because the port is bound here and the font is applied in
		/// Form1_Load.
		/// </summary>
		private int recv_port=0;
		private int font_size=0;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Form1()
		{
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();

			logger=LogWriter.GetInstance();
			win=WinTools.GetInstance();
			sound=SoundLib.GetInstance();
			cnfManage=localConfigManager.getInstance();

			pLastRun=new Hashtable();
			prevsetting=new Hashtable();
			prcchk=new Hashtable();
			font_size=cnfManage.getInt("font_size");
			recv_port=cnfManage.getInt("recv_port");
			// The setting form is created only to read its opt_array and is never shown here.
			FormOptionSetting frm=new FormOptionSetting();
			optionTable=frm.opt_array;
			socManage=SocketServer.getInstance();
			// The request handler is attached before the server starts, so the first request
			// already reaches it.
			socManage.eventTCPRequestEvent+=new SocketServer.eventTCPRequest(socManage_eventTCPRequestEvent);
			socManage.InitializeManager(recv_port);
			socManage.StartTCPServer();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label1.Font = new System.Drawing.Font("Arial Rounded MT Bold", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(617, 59);
			this.label1.TabIndex = 0;
			this.label1.Text = "label1";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem7,
																					  this.menuItem5});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem10,
																					  this.menuItem3,
																					  this.menuItem4});
			this.menuItem1.Text = "設定";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "アラーム設定";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 1;
			this.menuItem10.Text = "オプション";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "終了";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem8,
																					  this.menuItem14,
																					  this.menuItem15,
																					  this.menuItem9,
																					  this.menuItem11,
																					  this.menuItem12,
																					  this.menuItem13});
			this.menuItem7.Text = "ツール";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 0;
			this.menuItem8.Text = "サウンドテスト";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 1;
			this.menuItem14.Text = "プログラム起動テスト";
			this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 2;
			this.menuItem15.Text = "-";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "リモート制御";
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click_1);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 4;
			this.menuItem11.Text = "-";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 5;
			this.menuItem12.Text = "一時的に停止";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 6;
			this.menuItem13.Text = "再開";
			this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem6});
			this.menuItem5.Text = "About";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 0;
			this.menuItem6.Text = "About Priodic Timer";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(633, 73);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1});
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "あらーむ";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private delegate void closeWinDelegate();
		private void closeWin(){
			if(this.InvokeRequired){
				// When called from a thread other than the form's, Invoke re-runs closeWin on the
				// form's thread so that Close runs there.
				this.Invoke(new closeWinDelegate(closeWin));
			}else{
				this.Close();
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Runs every second because the timer interval is 1000 ms. With an empty alarm list,
			// only the clock and an instruction title are shown.
			label1.Text=DateTime.Now.ToString();
			disp_title();
			if(optionTable.Count<1){
				this.Text="［アラーム設定画面でアラームを設定してください］";
				logger.NormalLog("DataTable is null");
				return;
			}
			foreach(option_struct opts in optionTable){
				string runKey=string.Empty;
				bool flg=false;
				int opIndex=optionTable.IndexOf(opts);
				// An hour of 0 means the entry repeats every hour at opts.minute. Any other hour
				// is stored one higher than the clock hour it fires in, so hour 9 with minute 30
				// fires at 8:30; check_start uses the same offset.
				if(opts.hour==0){
					///分指定の場合
					if(DateTime.Now.Minute==opts.minute){
						///前回と何時で同じ分数が同時刻に起動していないかのチェック
						runKey=opIndex.ToString()+"-"+opts.minute.ToString();
						// Fires only if this entry has not fired in the current hour. Example:
						// minute 15 fires at 10:15 and stores "10", so the other ticks within
						// 10:15 see 10 equal to the hour and are skipped, while at 11:15 the
						// stored 10 differs from 11 and it fires again.
						if(pLastRun.Contains(runKey)){
							int lastRun=Convert.ToInt32(pLastRun[runKey].ToString());
							if(lastRun!=DateTime.Now.Hour){
								flg=true;
							}
						}else{
							flg=true;
						}
					}
					// Recording the hour at once is what blocks the remaining ticks of the same
					// minute.
					if(flg){
						///チェックがOKなので次回分を登録
						pLastRun[runKey]=DateTime.Now.Hour.ToString();
						logger.NormalLog("Alarm Activated:Type=Minute:Now="+DateTime.Now.ToString("u"));
					}
				}else{
					///時刻指定の場合
					if((DateTime.Now.Hour==opts.hour-1) && (DateTime.Now.Minute==opts.minute)){
						///前回と何時で同じ時間数が同時刻に起動していないかのチェック
						runKey=opIndex.ToString()+"-"+opts.hour.ToString();
						// Same guard keyed by entry index and hour, but per day: the stored day of
						// the month must differ from today's.
						if(pLastRun.Contains(runKey)){
							int lastRun=Convert.ToInt32(pLastRun[runKey].ToString());
							if(lastRun!=DateTime.Now.Day){
								flg=true;
							}
						}else{
							flg=true;
						}
					}
					if(flg){
						///チェックがOKなので次回分を登録
						pLastRun[runKey]=DateTime.Now.Day.ToString();
						logger.NormalLog("Alarm Activated:Type=Hour:Now="+DateTime.Now.ToString("u"));
					}
				}
				// Not due, so only the clock colour is set: blue while running, red while stopped.
				// This runs per entry, so a later entry in the same tick can overwrite a colour
				// set earlier.
				if(!flg){
					///時刻があっていないので、
					///稼働中か否かの制御の色決めだけして次にすすむ
					if(flg_run){
						label1.ForeColor=Color.Blue;
					}else{
						label1.ForeColor=Color.Red;
					}
				}else{
					// A due start entry turns flg_run on and goes on to its sound and program
					// actions. A due stop entry turns it off and is skipped by the continue below,
					// as is any other due entry while stopped.
					if(opts.mode==AlarmMode.start_time){
						///このアラームの処理は稼働中に
						///制御を切り替える処理なので次のアラーム
						///チェックを行うようにする
						flg_run=true;
					}else
					if(opts.mode==AlarmMode.stop_time){
						flg_run=false;
					}
					if(!flg_run){
						logger.NormalLog("Alaram Deactivating waiting for recovery");
						continue;
					}
					label1.ForeColor=Color.Green;
					if(opts.activate_alarm){
						// Mixer lines are adjusted before playback so the sound is audible;
						// frm_Closed restores them.
						sub_correct_sound_device(opts.mute,opts.max_volume);
						int mode_flg=SoundType.SND_ASYNC;
						// With SND_LOOP the sound repeats until stopped; frm_Closed stops it by
						// playing null when the warning's nStatus is set.
						if(opts.dont_stop){
							mode_flg|=SoundType.SND_LOOP;		///ループフラグを立てる
						}
						// Wave files are looked up in a wave folder beside the executable.
						string fname=Application.StartupPath+"\\wave\\"+opts.wavefile;
						sound.PlaySound(fname,mode_flg);
						FormWarning frmWarn=new FormWarning();
						frmWarn.nonStop=opts.dont_stop;
						frmWarn.sMessage=opts.message;
						frmWarn.Closed+=new EventHandler(frm_Closed);
						frmWarn.Show();
					}
					if(opts.runProgram){
						// A new monitor is made for each firing. Its a_tag carries the entry's
						// program mode, which prc_eventThreadEndedEvent reads to choose between
						// clearing all of prcchk or one entry.
						prc=new ProcessControlClass();
						prc.a_tag=opts.program_mode;
						prc.eventThreadEndedEvent+=new ProcessControlClass.eventMonitorEnded(prc_eventThreadEndedEvent);
						prc.eventThreadErrorEvent+=new ProcessControlClass.eventMonitorError(prc_eventThreadErrorEvent);
						// Up to three programs per entry. Each is skipped when its path is empty
						// or when the same file name is still marked in prcchk, so two paths with
						// the same file name count as one program.
						if(opts.program_1.Length>0){
							if(!prcchk.Contains(Path.GetFileName(opts.program_1))){
								logger.NormalLog("Activating Program (" + Path.GetFileName(opts.program_1) + ")");
								Debug.WriteLine(opts.program_1);
								prc.sub_set_program("prg1",Path.GetDirectoryName(opts.program_1),Path.GetFileName(opts.program_1),string.Empty,ProcessWindowStyle.Normal,true);
								prcchk[Path.GetFileName(opts.program_1)]="TRUE";
							}else{
								logger.NormalLog("Program (" + Path.GetFileName(opts.program_1) + ") already running");
							}
						}
						if(opts.program_2.Length>0){
							if(!prcchk.Contains(Path.GetFileName(opts.program_2))){
								logger.NormalLog("Activating Program (" + Path.GetFileName(opts.program_2) + ")");
								Debug.WriteLine(opts.program_2);
								prc.sub_set_program("prg2",Path.GetDirectoryName(opts.program_2),Path.GetFileName(opts.program_2),string.Empty,ProcessWindowStyle.Normal,true);
								prcchk[Path.GetFileName(opts.program_2)]="TRUE";
							}else{
								logger.NormalLog("Program (" + Path.GetFileName(opts.program_2) + ") already running");
							}
						}
						if(opts.program_3.Length>0){
							if(!prcchk.Contains(Path.GetFileName(opts.program_3))){
								logger.NormalLog("Activating Program (" + Path.GetFileName(opts.program_3) + ")");
								Debug.WriteLine(opts.program_3);
								prc.sub_set_program("prg3",Path.GetDirectoryName(opts.program_3),Path.GetFileName(opts.program_3),string.Empty,ProcessWindowStyle.Normal,true);
								prcchk[Path.GetFileName(opts.program_3)]="TRUE";
							}else{
								logger.NormalLog("Program (" + Path.GetFileName(opts.program_3) + ") already running");
							}
						}
						// Monitoring starts even when all three programs were skipped.
						prc.StartMonitoring();
					}
				}
			}
		}

		private void prc_eventThreadErrorEvent(object me, object sender)
		{
			// Any program error drops all threads of that monitor and clears prcchk completely, so
			// every program can be launched again at the next firing.
			ProcessControlClass me_class=(ProcessControlClass)me;
			program_control_class sender_class=(program_control_class)sender;
			logger.NormalLog("Detected Program Abort:"+sender_class.th.Name);
			me_class.RemoveAllThreads();
			prcchk.Clear();
		}

		private void prc_eventThreadEndedEvent(object me, object sender)
		{
			// With exitall, the first program to end closes the rest and clears prcchk. Otherwise
			// only the entry whose key equals the ended thread's Name is removed, and prcchk keys
			// are file names.
			ProcessControlClass me_class=(ProcessControlClass)me;
			program_control_class sender_class=(program_control_class)sender;
			logger.NormalLog("Detected Program End:"+sender_class.th.Name);
			RunProgramMode md_flg=(RunProgramMode)me_class.a_tag;
			if(md_flg==RunProgramMode.exitall){
				me_class.RemoveAllThreads();
				prcchk.Clear();
			}else{
				if(prcchk.Contains(sender_class.th.Name)){
					prcchk.Remove(sender_class.th.Name);
				}
			}
		}

		private void sub_resume_sound_device()
		{
			// Restores mute and volume on the default playback device (DeviceId -1) for speaker
			// and wave-out lines that have a mute control. Values not present in prevsetting are
			// left unchanged.
			Mixers ms=new Mixers();
			ms.Playback.DeviceId=(-1);
			MixerLines mixerLineCollection=ms.Playback.UserLines;
			for(int i=0;i<mixerLineCollection.Count;i++){
				MixerLine ml=mixerLineCollection[i];
				if(ml.ComponentType==MIXERLINE_COMPONENTTYPE.DST_SPEAKERS
					|| ml.ComponentType==MIXERLINE_COMPONENTTYPE.SRC_WAVEOUT){
					if(ml.ContainsMute){
						if(prevsetting.Contains(ml.Name+"_mute")){
							ml.Mute=(bool)prevsetting[ml.Name+"_mute"];
						}
						if(prevsetting.Contains(ml.Name+"_volume")){
							ml.Volume=(int)prevsetting[ml.Name+"_volume"];
						}
					}
				}
			}
		}

		private void sub_correct_sound_device(bool flg_mute,bool flg_vmax)
		{
			// Clears the previous snapshot first. Then, for each speaker or wave-out line with a
			// mute control, it saves the mute state and unmutes when flg_mute is set, and saves
			// the volume and sets VolumeMax when flg_vmax is set.
			Mixers ms=new Mixers();
			prevsetting.Clear();
			ms.Playback.DeviceId=(-1);
			MixerLines mixerLineCollection=ms.Playback.UserLines;
			for(int i=0;i<mixerLineCollection.Count;i++){
				MixerLine ml=mixerLineCollection[i];
				Debug.WriteLine("Line Name="+ml.Name);
				Debug.WriteLine("Component="+ml.ComponentType);
				if(ml.ComponentType==MIXERLINE_COMPONENTTYPE.DST_SPEAKERS
					|| ml.ComponentType==MIXERLINE_COMPONENTTYPE.SRC_WAVEOUT){
					if(ml.ContainsMute){
						if(flg_mute){
							prevsetting[ml.Name+"_mute"]=ml.Mute;
							ml.Mute=false;
						}
						if(flg_vmax){
							prevsetting[ml.Name+"_volume"]=ml.Volume;
							ml.Volume=(int)ml.VolumeMax;
						}
					}
				}
			}
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			label1.Text=DateTime.Now.ToString();
			// Sets the starting run state, then restores window geometry and font from config.
			// myip takes the first address from GetMyIpList and is shown in the title.
			check_start();
			NetTools nt=new NetTools();
			ArrayList ar=nt.GetMyIpList();
			myip=ar[0].ToString();
			int wd=cnfManage.getInt("window_width");
			int hi=cnfManage.getInt("window_height");
			this.Size=new Size(wd,hi);
			int top=cnfManage.getInt("window_top");
			int lft=cnfManage.getInt("window_left");
			this.Location=new Point(lft,top);
			label1.Font=new Font("Arial Rounded MT Bold",font_size,FontStyle.Regular,GraphicsUnit.Point,0);
			strSaveHost=cnfManage.getString("history_last_host");
			strSavePort=cnfManage.getString("history_last_port");
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A close requested by TERMINATE skips the prompt; otherwise a negative answer cancels
			// the close. The server is stopped and the settings are saved only when the close goes
			// ahead.
			if(!flg_manual_term){
				if(!win.MessageShow(3,"終了してよろしいですか？")){
					e.Cancel=true;
					return;
				}
			}
			socManage.StopSocketServer();
			cnfManage.setInt("window_height",this.Size.Height);
			cnfManage.setInt("window_width",this.Size.Width);
			cnfManage.setInt("window_top",this.Location.Y);
			cnfManage.setInt("window_left",this.Location.X);
			cnfManage.setStr("history_last_host",strSaveHost);
			cnfManage.setStr("history_last_port",strSavePort);
			cnfManage.saveData();
		}

		private void frm_Closed(object sender, System.EventArgs e)
		{
			FormWarning frmWarn=(FormWarning)sender;
			// A set nStatus means the user stopped the alarm early, so the sound is stopped by
			// playing null. Mixer settings are restored either way.
			if(frmWarn.nStatus){
				///途中でストップ押してきた
				sound.PlaySound(null,SoundType.SND_ASYNC);
			}
			sub_resume_sound_device();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Top-level menus stay disabled while the settings window is open and are re-enabled
			// in frmAlmSet_Closed.
			enableMenu(false);
			FormOptionSetting frmAlmSet=new FormOptionSetting();
			frmAlmSet.FormClosed+=new FormClosedEventHandler(frmAlmSet_Closed);
			frmAlmSet.Show();
		}

		private void frmAlmSet_Closed(object sender, EventArgs e)
		{
			FormOptionSetting frm=sender as FormOptionSetting;
			// The new list replaces the old one. pLastRun is cleared because its keys use list
			// positions, the mixer snapshot is dropped, and check_start recomputes the run state
			// for the new schedule.
			prevsetting.Clear();
			pLastRun.Clear();
			optionTable=frm.opt_array;
			check_start();
			enableMenu(true);
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			enableMenu(false);
			FormAbout frmMenu=new FormAbout();
			frmMenu.Closed+=new EventHandler(frmMenu_Closed);
			frmMenu.Show();
		}

		private void frmMenu_Closed(object sender, System.EventArgs e)
		{
			enableMenu(true);
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			enableMenu(false);
			FormTestPlay frmTest=new FormTestPlay();
			frmTest.Closed+=new EventHandler(frmTest_Closed);
			frmTest.Show();
		}

		private void frmTest_Closed(object sender, System.EventArgs e)
		{
			enableMenu(true);
		}

		private void menuItem9_Click_1(object sender, System.EventArgs e)
		{
			FormTcpwin frm=new FormTcpwin();
			frm.strHostName=this.strSaveHost;
			frm.strPortNumb=this.strSavePort;
			// The dialog is modal, so host and port copied back after it closes are what
			// Form1_Closing saves.
			frm.ShowDialog();
			strSaveHost=frm.strHostName;
			strSavePort=frm.strPortNumb;
		}

		private void socManage_eventTCPRequestEvent(System.Net.Sockets.Socket sc, string recvstr)
		{
			logger.NormalLog("TCP/IP request detected:"+recvstr);
			// Commands are matched exactly and case-sensitively. SUSPEND and RESUME set flg_run
			// and reply OK, STATUS replies "True" or "False", and TERMINATE replies OK and closes
			// without the prompt. Any other text gets no reply.
			if(recvstr.Equals("SUSPEND")){
				/// 稼働停止
				socManage.send_reply(sc,"OK");
				flg_run=false;
			}else if(recvstr.Equals("RESUME")){
				/// 稼働
				socManage.send_reply(sc,"OK");
				flg_run=true;
			}else if(recvstr.Equals("STATUS")){
				/// 稼働中チェック					
				socManage.send_reply(sc,flg_run.ToString());
			}else if(recvstr.Equals("TERMINATE")){
				socManage.send_reply(sc,"OK");
				flg_manual_term=true;
				closeWin();
			}
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			FormOption frm=new FormOption();
			frm.font_size=this.font_size;
			frm.recv_port=recv_port;
			frm.ShowDialog();
			// Saves only when the window reports status true; the new values take effect after a
			// restart.
			if(!frm.status){
				return;
			}
			font_size=frm.font_size;
			recv_port=frm.recv_port;
			cnfManage.setInt("font_size",font_size);
			cnfManage.setInt("recv_port",recv_port);
			cnfManage.saveData();
			MessageBox.Show("設定はプログラムを再起動すると有効になります",
							"確認",
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk);
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			// Manual pause; the next due start entry turns running on again.
			flg_run=false;
		}

		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			// Manual resume; the next due stop entry turns running off.
			flg_run=true;
		}

		private void menuItem14_Click(object sender, System.EventArgs e)
		{
			enableMenu(false);
			FormProgramTest frm=new FormProgramTest();
			frm.FormClosed+=new FormClosedEventHandler(frm_FormClosed);
			// The test window gets a reference to the same ArrayList, not a copy.
			frm.optionTable=optionTable;
			frm.Show();
		}

		private void frm_FormClosed(object sender, FormClosedEventArgs e)
		{
			enableMenu(true);
		}
		private void enableMenu(bool nflag){
			MenuItem.MenuItemCollection menuCollection=mainMenu1.MenuItems;
			// Only the three top-level menus are toggled, which keeps their submenus from opening
			// while a child window is open.
			foreach(MenuItem mim in menuCollection){
				mim.Enabled=nflag;
			}
		}
		private void disp_title(){
			// The title shows the short time, the run state and the first local IP address.
			if(flg_run){
				this.Text=DateTime.Now.ToString("t") + " [稼働中] " + myip;
			}else{
				this.Text=DateTime.Now.ToString("t") + " [停止中] " + myip;
			}
		}
		private void check_start(){
			///昨日からの件を加味してスタート状態を推定してみる
			/// 昨日の記録から確認

			//--------------------------
			// B.2010.5.6
			//--------------------------
			/// 07:30 this alarm are not ran.During "START ACTIVE" status
			///  First lets run with Yesterdays notification end time
			/// 07:40	--
			/// 07:50	--
			/// 08:00	--
			/// 08:10 Start Time
			/// 08:20	--
			/// 08:30 Stop Time
			/// 08:40	--
			/// 08:50 this alarm not ran.
			/// 09:00 Start Time
			/// 09:10	--
			/// 09:20	--
			/// 09:30 Stop Time
			/// 09:40	--
			///	9:50	--
			///	Result is Running.it is wrong.
			///	It should be STOP.
			///--------------------------

			bool startTimeStatus=false;
			// Estimates whether alarms should be running now by replaying start and stop entries
			// minute by minute. Hour-0 entries map to hour -1 and never match here.
			if(optionTable.Count<1){
				///キーが未登録の場合のエラー表示
				this.Text="［アラーム設定画面でアラームを設定してください］";
				logger.NormalLog("DataTable is null");
				return;
			}
			
			bool chkFind=false;
			// First pass replays a whole day, so the state left at the end of the schedule carries
			// into today as yesterday's result.
			for(int i=0;i<=24;i++){
				int tmlim=59;
				logger.NormalLog("HOUR=" + i.ToString() +":TIMLIM="+tmlim.ToString());
				for(int j=0;j<=tmlim;j++){
					foreach(option_struct opts in optionTable){
						if(opts.mode==AlarmMode.start_time){
							if((i==opts.hour-1) && (j==opts.minute)){
								logger.NormalLog("START TIME DETECETD");
								startTimeStatus=true;
							}
						}else if(opts.mode==AlarmMode.stop_time){
							if((i==opts.hour-1) && (j==opts.minute)){
								logger.NormalLog("STOP TIME DETECETD");
								startTimeStatus=false;
							}
						}
					}
				}
			}
			// Second pass replays today from 0:00 up to the current minute, and within one minute
			// later list entries win. Example: start at hour 9 minute 10 and stop at hour 9 minute
			// 30 fire at 8:10 and 8:30. At 8:20 the first pass ends false, the second sets true at
			// 8:10 and ends before 8:30, so the result is running; at 8:40 it is stopped.
			for(int i=0;i<=DateTime.Now.Hour;i++){
				int tmlim=(i==DateTime.Now.Hour) ? DateTime.Now.Minute : 59;
				logger.NormalLog("HOUR=" + i.ToString() +":TIMLIM="+tmlim.ToString());
				for(int j=0;j<=tmlim;j++){
					foreach(option_struct opts in optionTable){
						if(opts.mode==AlarmMode.start_time){
							// chkFind becomes true whenever any start entry exists, whether or not
							// its time has passed.
							chkFind=true;
							if((i==opts.hour-1) && (j==opts.minute)){
								logger.NormalLog("START TIME DETECETD");
								startTimeStatus=true;
							}
						}else if(opts.mode==AlarmMode.stop_time){
							if((i==opts.hour-1) && (j==opts.minute)){
								logger.NormalLog("STOP TIME DETECETD");
								startTimeStatus=false;
							}
						}
					}
				}
			}
			logger.NormalLog("CHECK FLAG = "+startTimeStatus.ToString());
			// Without any start entry, running is forced on.
			if(chkFind){
				///スタートの指定があれば、当日の確認まで行った
				///結果をサービスの稼働状態に反映させる
				logger.NormalLog("START TIME setting detected");
				flg_run=startTimeStatus;
			}else{
				///当日を確認してスタートの指定がなければ
				///期間（夜１２時）種痘開始ということなので
				///強制起動
				logger.NormalLog("START TIME setting not found force run");
				flg_run=true;
			}
			logger.NormalLog("RUN FLAG = "+flg_run.ToString());
		}
	}
}
