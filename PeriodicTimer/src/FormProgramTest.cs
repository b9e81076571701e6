/*
 * Lists the alarm settings whose runProgram flag is set, launches the up to three programs of the
 * chosen setting on request, and logs each launch, end and launch failure in the lower list. The
 * caller must fill optionTable before the form loads, because the Load handler walks it. Each
 * click builds a new ProcessControlClass, subscribes to its ended and error events, registers
 * every non-empty program path and then starts monitoring. The event handlers write through
 * addLog, which moves the work onto the UI thread when it is called from another thread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Common.Base;

namespace PeriodicTimer
{
	/// <summary>
	/// FormProgramTest の概要の説明です。アラームのプログラムをその場で起動して終了を表示します。
	/// </summary>
	public class FormProgramTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// Alarm settings, each an option_struct. This must be set before the form is shown,
		/// because foreach over a null list throws.
		/// </summary>
		public ArrayList optionTable=null;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.ListBox listBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormProgramTest()
		{
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.listBox2 = new System.Windows.Forms.ListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.ItemHeight = 12;
			this.listBox1.Location = new System.Drawing.Point(16, 16);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(288, 100);
			this.listBox1.TabIndex = 0;
			// 
			// listBox2
			// 
			this.listBox2.ItemHeight = 12;
			this.listBox2.Location = new System.Drawing.Point(16, 124);
			this.listBox2.Name = "listBox2";
			this.listBox2.Size = new System.Drawing.Size(416, 100);
			this.listBox2.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(312, 16);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 30);
			this.button1.TabIndex = 2;
			this.button1.Text = "起動";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(160, 236);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(120, 30);
			this.button2.TabIndex = 3;
			this.button2.Text = "閉じる";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// FormProgramTest
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(448, 276);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button2,
																		  this.button1,
																		  this.listBox2,
																		  this.listBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormProgramTest";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "プログラム起動テスト";
			this.Load += new System.EventHandler(this.FormProgramTest_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormProgramTest_Load(object sender, System.EventArgs e)
		{
			foreach(option_struct opts in optionTable){
				if(opts.runProgram){
					// The label is the minute padded to two digits followed by the three program
					// paths, e.g. minute 5 gives "05分 a.exe b.exe c.exe". The setting itself is
					// stored in the combocls and read back on click as pValueMember.
					listBox1.Items.Add(new combocls(opts.minute.ToString("00")+"分 "+opts.program_1+" "+opts.program_2+" "+opts.program_3,opts));
				}
			}
			// Tells the list which combocls properties hold the shown text and the value.
			listBox1.DisplayMember="pDisplayMember";
			listBox1.ValueMember="pValueMember";
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			combocls cls=listBox1.SelectedItem as combocls;
			// With nothing selected, the click does nothing.
			if(cls==null){
				return;
			}
			option_struct opts=cls.pValueMember;
			ProcessControlClass prc=new ProcessControlClass();
			// Subscribing before StartMonitoring lets the form hear about programs that end or
			// fail straight away.
			prc.eventThreadEndedEvent+=new ProcessControlClass.eventMonitorEnded(prc_eventThreadEndedEvent);
			prc.eventThreadErrorEvent+=new ProcessControlClass.eventMonitorError(prc_eventThreadErrorEvent);
			foreach(string prg in new string[] {opts.program_1,opts.program_2,opts.program_3}){
				// Empty slots are skipped. Each path is split into folder and file name and
				// registered under "test" with no arguments and a normal window.
				if(prg.Length>0){
					prc.sub_set_program("test",Path.GetDirectoryName(prg),Path.GetFileName(prg),string.Empty,ProcessWindowStyle.Normal,true);
					listBox2.Items.Add("起動:"+prg);
				}
			}
			prc.StartMonitoring();
		}

		private delegate void addLogDelegate(string msg);
		/// <summary>
		/// Adds a line to the lower list from any thread. Off the UI thread it re-posts itself with
		/// BeginInvoke, which throws InvalidOperationException once the window is gone, so endings
		/// reported after closing are dropped.
		/// </summary>
		private void addLog(string msg){
			if(this.InvokeRequired){
				try{
					this.BeginInvoke(new addLogDelegate(addLog),new object[] {msg});
				}catch(InvalidOperationException){
					// ウィンドウを閉じた後に終わったプログラムは表示しません。
				}
			}else{
				listBox2.Items.Add(msg);
			}
		}

		private void prc_eventThreadEndedEvent(object me, object sender)
		{
			// The sender is a program_control_class, and the Name of its thread becomes the log
			// text.
			addLog("終了:"+((program_control_class)sender).th.Name);
		}

		private void prc_eventThreadErrorEvent(object me, object sender)
		{
			addLog("起動失敗:"+((program_control_class)sender).th.Name);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
