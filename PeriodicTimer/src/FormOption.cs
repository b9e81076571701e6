/*
 * Dialog for a font size and a receive port. The caller sets font_size and recv_port before
 * showing it, reads them afterwards, and should use them only when status is true.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PeriodicTimer
{
	/// <summary>
	/// FormOption の概要の説明です。時計の文字サイズと受信ポートを設定します。
	/// </summary>
	public class FormOption : System.Windows.Forms.Form
	{
		public int font_size=0;
		public int recv_port=0;
		public bool status=false;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.NumericUpDown numericUpDown2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormOption()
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
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 20);
			this.label1.Text = "文字サイズ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 20);
			this.label2.Text = "受信ポート";
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(144, 16);
			this.numericUpDown1.Minimum = new decimal(new int[] {6, 0, 0, 0});
			this.numericUpDown1.Maximum = new decimal(new int[] {200, 0, 0, 0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(100, 19);
			this.numericUpDown1.TabIndex = 0;
			// 
			// numericUpDown2
			// 
			this.numericUpDown2.Location = new System.Drawing.Point(144, 48);
			this.numericUpDown2.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpDown2.Maximum = new decimal(new int[] {65535, 0, 0, 0});
			this.numericUpDown2.Name = "numericUpDown2";
			this.numericUpDown2.Size = new System.Drawing.Size(100, 19);
			this.numericUpDown2.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(40, 88);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(90, 28);
			this.button1.TabIndex = 2;
			this.button1.Text = "ＯＫ";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(144, 88);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(90, 28);
			this.button2.TabIndex = 3;
			this.button2.Text = "キャンセル";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// FormOption
			// 
			this.AcceptButton = this.button1;
			this.CancelButton = this.button2;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(268, 128);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button2,
																		  this.button1,
																		  this.numericUpDown2,
																		  this.numericUpDown1,
																		  this.label2,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormOption";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "オプション";
			this.Load += new System.EventHandler(this.FormOption_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void FormOption_Load(object sender, System.EventArgs e)
		{
			// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
			// the fields are clamped first; for example, the initial recv_port of 0 shows as 1,
			// and a font_size of 300 shows as 200.
			numericUpDown1.Value=Math.Max(numericUpDown1.Minimum,Math.Min(numericUpDown1.Maximum,font_size));
			numericUpDown2.Value=Math.Max(numericUpDown2.Minimum,Math.Min(numericUpDown2.Maximum,recv_port));
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			font_size=(int)numericUpDown1.Value;
			recv_port=(int)numericUpDown2.Value;
			// status is set to true only here, so closing with the title-bar button leaves it
			// unchanged.
			status=true;
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves font_size and recv_port as the caller set them.
			status=false;
			this.Close();
		}
	}
}
