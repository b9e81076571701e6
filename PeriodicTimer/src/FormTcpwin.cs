/*
 * Sends a one-line text command over TCP to a remote listener and shows the single-line reply. The
 * host and port fields are public, so the caller can preset them before showing the form and read
 * the edited values back after it closes. Load copies them into the text boxes, and Closing copies
 * them back. All four command buttons share one handler that sends the button's own caption.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.Text;
using Common.Base;

namespace PeriodicTimer
{
	/// <summary>
	/// FormTcpwin の概要の説明です。別のあらーむへTCPでコマンドを送ります。
	/// </summary>
	public class FormTcpwin : System.Windows.Forms.Form
	{
		public string strHostName=string.Empty;
		public string strPortNumb=string.Empty;
		/// <summary>
		/// Shared WinTools instance, used here only to show connection errors.
		/// </summary>
		private WinTools win=null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button5;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormTcpwin()
		{
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();
			win=WinTools.GetInstance();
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 20);
			this.label1.Text = "ホスト";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 20);
			this.label2.Text = "ポート";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(104, 16);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(200, 19);
			this.textBox1.TabIndex = 0;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(104, 48);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(80, 19);
			this.textBox2.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(16, 84);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(90, 28);
			this.button1.TabIndex = 2;
			this.button1.Text = "SUSPEND";
			this.button1.Click += new System.EventHandler(this.button_Command_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(112, 84);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(90, 28);
			this.button2.TabIndex = 3;
			this.button2.Text = "RESUME";
			this.button2.Click += new System.EventHandler(this.button_Command_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(208, 84);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(90, 28);
			this.button3.TabIndex = 4;
			this.button3.Text = "STATUS";
			this.button3.Click += new System.EventHandler(this.button_Command_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(304, 84);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(90, 28);
			this.button4.TabIndex = 5;
			this.button4.Text = "TERMINATE";
			this.button4.Click += new System.EventHandler(this.button_Command_Click);
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label3.Location = new System.Drawing.Point(16, 124);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(378, 24);
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(160, 160);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(90, 28);
			this.button5.TabIndex = 6;
			this.button5.Text = "閉じる";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// FormTcpwin
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(410, 200);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button5,
																		  this.label3,
																		  this.button4,
																		  this.button3,
																		  this.button2,
																		  this.button1,
																		  this.textBox2,
																		  this.textBox1,
																		  this.label2,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormTcpwin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "リモート制御";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormTcpwin_Closing);
			this.Load += new System.EventHandler(this.FormTcpwin_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormTcpwin_Load(object sender, System.EventArgs e)
		{
			textBox1.Text=strHostName;
			textBox2.Text=strPortNumb;
		}

		private void FormTcpwin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			strHostName=textBox1.Text;
			strPortNumb=textBox2.Text;
		}

		/// <summary>
		/// ボタンの文字をコマンドとして送り、返事を表示します。
		/// </summary>
		private void button_Command_Click(object sender, System.EventArgs e)
		{
			// The caption is the command, so renaming a button changes what is sent: SUSPEND,
			// RESUME, STATUS or TERMINATE.
			string cmd=((Button)sender).Text;
			// The fields are refreshed here so the values kept at close match the last attempt.
			strHostName=textBox1.Text;
			strPortNumb=textBox2.Text;
			// Cleared first so a failed send does not leave the previous reply showing.
			label3.Text=string.Empty;
			try{
				// A non-numeric or empty port makes Convert.ToInt32 throw, and that ends in the
				// catch just as a refused connection does.
				using(TcpClient tc=new TcpClient(strHostName,Convert.ToInt32(strPortNumb))){
					NetworkStream ns=tc.GetStream();
					// The command goes out as UTF-8 ending in CRLF. The reply is read as one UTF-8
					// line and shown as, for example, "STATUS : " followed by the answer.
					byte[] buf=Encoding.UTF8.GetBytes(cmd+"\r\n");
					ns.Write(buf,0,buf.Length);
					StreamReader sr=new StreamReader(ns,Encoding.UTF8);
					label3.Text=cmd+" : "+sr.ReadLine();
				}
			}catch(Exception ex){
				// The error message names the target as host:port, then gives the exception text.
				win.ErrorMessage(strHostName+":"+strPortNumb+" "+ex.Message);
			}
		}

		private void button5_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
