/*
 * Shows an alarm message in a top-most window until it is dismissed. The caller sets sMessage, and
 * optionally nonStop, before showing the form, and Load puts the message into the label. With
 * nonStop set, the Closing handler cancels any close that did not come from the stop button; that
 * button sets nStatus first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PeriodicTimer
{
	/// <summary>
	/// FormWarning の概要の説明です。アラームのメッセージを表示します。
	/// </summary>
	public class FormWarning : System.Windows.Forms.Form
	{
		/// <summary>trueなら停止ボタンでしか閉じません。</summary>
		public bool nonStop=false;
		/// <summary>
		/// Text for the label. It is read only on Load, so later changes are not shown.
		/// </summary>
		public string sMessage=string.Empty;
		/// <summary>停止ボタンで閉じたときtrueです。</summary>
		public bool nStatus=false;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormWarning()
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
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label1.Font = new System.Drawing.Font("MS UI Gothic", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 72);
			this.label1.TabIndex = 0;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.button1.Location = new System.Drawing.Point(136, 100);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 30);
			this.button1.TabIndex = 1;
			this.button1.Text = "停止";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// FormWarning
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(392, 142);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.label1});
			this.Name = "FormWarning";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "あらーむ";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormWarning_Closing);
			this.Load += new System.EventHandler(this.FormWarning_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormWarning_Load(object sender, System.EventArgs e)
		{
			label1.Text=sMessage;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// This must be set before Close so that the Closing handler lets a nonStop window go.
			nStatus=true;
			this.Close();
		}

		private void FormWarning_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The cancel applies to every other way of closing, including the title bar.
			if(nonStop && !nStatus){
				///止めないアラームは停止ボタンでのみ閉じる
				e.Cancel=true;
			}
		}
	}
}
