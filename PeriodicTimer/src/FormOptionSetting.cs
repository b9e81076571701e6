/*
 * Edits the alarm list in opt_array and keeps alarm_setting.xml next to the executable in step
 * with it. The constructor reads the file, Load fills the choice lists and the list box, and each
 * add, change or delete rewrites the whole file through sub_save and rebuilds the list through
 * sub_list. sub_get and sub_disp convert between option_struct and the input controls, using the
 * same index offsets for hour, mode and program_mode.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Common.Base;

namespace PeriodicTimer
{
	/// <summary>
	/// FormOptionSetting の概要の説明です。アラームの追加・変更・削除を行い、
	/// 実行ファイルの隣の alarm_setting.xml に保存します。
	/// </summary>
	public class FormOptionSetting : System.Windows.Forms.Form
	{
		public ArrayList opt_array=null;
		private XmlSubs xmlsub=null;
		private string xml_file=string.Empty;
		/// <summary>
		/// These are the column names in write order; the object array in sub_save must follow this
		/// order, and the constructor reads the same names back.
		/// </summary>
		private static readonly string[] columns={"hour","minute","mode","activate_alarm","wavefile","message",
			"dont_stop","mute","max_volume","runProgram","program_mode","program_1","program_2","program_3"};
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormOptionSetting()
		{
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();
			xmlsub=XmlSubs.GetInstance();
			xml_file=Application.StartupPath+"/alarm_setting.xml";
			opt_array=new ArrayList();
			DataTable dt=xmlsub.XmlLoad(xml_file).Tables["alarm"];
			if(dt!=null){
				foreach(DataRow dr in dt.Rows){
					option_struct opts=new option_struct();
					// sub_col turns missing columns and DBNull into empty strings, so none of the
					// string fields set below is ever null.
					opts.hour=DataConversion.ToInt32(sub_col(dr,"hour"),0);
					opts.minute=DataConversion.ToInt32(sub_col(dr,"minute"),0);
					opts.mode=(AlarmMode)DataConversion.ToInt32(sub_col(dr,"mode"),(int)AlarmMode.alarm);
					// Booleans are compared with "True", the text a true bool becomes in
					// sub_save's string columns, so any other text reads as false.
					opts.activate_alarm=sub_col(dr,"activate_alarm").Equals("True");
					opts.wavefile=sub_col(dr,"wavefile");
					opts.message=sub_col(dr,"message");
					opts.dont_stop=sub_col(dr,"dont_stop").Equals("True");
					opts.mute=sub_col(dr,"mute").Equals("True");
					opts.max_volume=sub_col(dr,"max_volume").Equals("True");
					opts.runProgram=sub_col(dr,"runProgram").Equals("True");
					opts.program_mode=(RunProgramMode)DataConversion.ToInt32(sub_col(dr,"program_mode"),(int)RunProgramMode.runAll);
					opts.program_1=sub_col(dr,"program_1");
					opts.program_2=sub_col(dr,"program_2");
					opts.program_3=sub_col(dr,"program_3");
					opt_array.Add(opts);
				}
			}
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
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.comboBox4 = new System.Windows.Forms.ComboBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "時刻";
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(72, 14);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(72, 20);
			this.comboBox1.TabIndex = 1;
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(152, 14);
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(48, 19);
			this.numericUpDown1.TabIndex = 2;
			this.numericUpDown1.Maximum = new decimal(new int[] {59, 0, 0, 0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(204, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 20);
			this.label2.TabIndex = 3;
			this.label2.Text = "分";
			// 
			// comboBox2
			// 
			this.comboBox2.Location = new System.Drawing.Point(232, 14);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(96, 20);
			this.comboBox2.TabIndex = 4;
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Items.AddRange(new object[] {"アラーム", "開始時刻", "停止時刻"});
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(16, 44);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(160, 20);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "アラームを鳴らす";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 20);
			this.label3.TabIndex = 6;
			this.label3.Text = "音";
			// 
			// comboBox3
			// 
			this.comboBox3.Location = new System.Drawing.Point(72, 70);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(256, 20);
			this.comboBox3.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 100);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 20);
			this.label4.TabIndex = 8;
			this.label4.Text = "メッセージ";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(72, 98);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(256, 19);
			this.textBox1.TabIndex = 9;
			// 
			// checkBox2
			// 
			this.checkBox2.Location = new System.Drawing.Point(16, 126);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(104, 20);
			this.checkBox2.TabIndex = 10;
			this.checkBox2.Text = "止めるまで鳴らす";
			// 
			// checkBox3
			// 
			this.checkBox3.Location = new System.Drawing.Point(124, 126);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(100, 20);
			this.checkBox3.TabIndex = 11;
			this.checkBox3.Text = "ミュート解除";
			// 
			// checkBox4
			// 
			this.checkBox4.Location = new System.Drawing.Point(228, 126);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(100, 20);
			this.checkBox4.TabIndex = 12;
			this.checkBox4.Text = "音量を最大に";
			// 
			// checkBox5
			// 
			this.checkBox5.Location = new System.Drawing.Point(16, 154);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(128, 20);
			this.checkBox5.TabIndex = 13;
			this.checkBox5.Text = "プログラムを起動";
			// 
			// comboBox4
			// 
			this.comboBox4.Location = new System.Drawing.Point(152, 152);
			this.comboBox4.Name = "comboBox4";
			this.comboBox4.Size = new System.Drawing.Size(176, 20);
			this.comboBox4.TabIndex = 14;
			this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox4.Items.AddRange(new object[] {"終了したものだけ外す", "一つ終了で全て終了"});
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(16, 180);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(312, 19);
			this.textBox2.TabIndex = 15;
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(16, 204);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(312, 19);
			this.textBox3.TabIndex = 16;
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(16, 228);
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new System.Drawing.Size(312, 19);
			this.textBox4.TabIndex = 17;
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(344, 16);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(272, 232);
			this.listBox1.TabIndex = 18;
			this.listBox1.ItemHeight = 12;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(344, 260);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(64, 28);
			this.button1.TabIndex = 19;
			this.button1.Text = "追加";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(414, 260);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(64, 28);
			this.button2.TabIndex = 20;
			this.button2.Text = "変更";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(484, 260);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(64, 28);
			this.button3.TabIndex = 21;
			this.button3.Text = "削除";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(554, 260);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(64, 28);
			this.button4.TabIndex = 22;
			this.button4.Text = "閉じる";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// FormOptionSetting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(632, 300);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
														  this.button4,
														  this.button3,
														  this.button2,
														  this.button1,
														  this.listBox1,
														  this.textBox4,
														  this.textBox3,
														  this.textBox2,
														  this.comboBox4,
														  this.checkBox5,
														  this.checkBox4,
														  this.checkBox3,
														  this.checkBox2,
														  this.textBox1,
														  this.label4,
														  this.comboBox3,
														  this.label3,
														  this.checkBox1,
														  this.comboBox2,
														  this.label2,
														  this.numericUpDown1,
														  this.comboBox1,
														  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormOptionSetting";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "アラーム設定";
			this.Load += new System.EventHandler(this.FormOptionSetting_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private static string sub_col(DataRow dr,string col)
		{
			// Checking for the column first lets files written without that column still load.
			if(!dr.Table.Columns.Contains(col) || dr[col]==DBNull.Value){
				return string.Empty;
			}
			return dr[col].ToString();
		}

		private void FormOptionSetting_Load(object sender, System.EventArgs e)
		{
			// Index 0 is 毎時 and index h+1 is hour h, so the combo index is stored directly as
			// hour: 0 means every hour, and 8 means 7時.
			comboBox1.Items.Add("毎時");
			for(int i=0;i<24;i++){
				comboBox1.Items.Add(i.ToString()+"時");
			}
			// Only file names are listed, and comboBox3 is an editable drop-down, so wavefile may
			// also hold typed text.
			string wave_dir=Application.StartupPath+"\\wave";
			if(Directory.Exists(wave_dir)){
				foreach(string tmpstr in Directory.GetFiles(wave_dir,"*.wav")){
					comboBox3.Items.Add(Path.GetFileName(tmpstr));
				}
			}
			// Runs after the items exist, because sub_disp selects by index in comboBox1,
			// comboBox2 and comboBox4.
			sub_disp(new option_struct());
			sub_list();
		}

		/// <summary>一覧を作り直します。</summary>
		private void sub_list()
		{
			listBox1.Items.Clear();
			foreach(option_struct opts in opt_array){
				// Removes the hour offset for display: hour 0 with minute 5 shows 毎時 05分, and hour
				// 8 with minute 5 shows 07:05.
				string tm=(opts.hour==0) ? "毎時 "+opts.minute.ToString("00")+"分"
					: (opts.hour-1).ToString("00")+":"+opts.minute.ToString("00");
				// mode is stored as the comboBox2 index plus one, so mode 2 shows 開始時刻; each item
				// keeps its option_struct for listBox1_SelectedIndexChanged.
				listBox1.Items.Add(new combocls(tm+" "+comboBox2.Items[(int)opts.mode-1].ToString()+" "+opts.message,opts));
			}
			listBox1.DisplayMember="pDisplayMember";
			listBox1.ValueMember="pValueMember";
		}

		/// <summary>アラームの内容を入力欄に表示します。</summary>
		private void sub_disp(option_struct opts)
		{
			comboBox1.SelectedIndex=opts.hour;
			numericUpDown1.Value=opts.minute;
			comboBox2.SelectedIndex=(int)opts.mode-1;
			checkBox1.Checked=opts.activate_alarm;
			comboBox3.Text=opts.wavefile;
			textBox1.Text=opts.message;
			checkBox2.Checked=opts.dont_stop;
			checkBox3.Checked=opts.mute;
			checkBox4.Checked=opts.max_volume;
			checkBox5.Checked=opts.runProgram;
			comboBox4.SelectedIndex=(int)opts.program_mode-1;
			textBox2.Text=opts.program_1;
			textBox3.Text=opts.program_2;
			textBox4.Text=opts.program_3;
		}

		/// <summary>入力欄からアラームを作ります。</summary>
		private option_struct sub_get()
		{
			option_struct opts=new option_struct();
			opts.hour=comboBox1.SelectedIndex;
			opts.minute=(int)numericUpDown1.Value;
			// Adding one keeps mode and program_mode one above their combo indexes, as sub_disp
			// and sub_list expect.
			opts.mode=(AlarmMode)(comboBox2.SelectedIndex+1);
			opts.activate_alarm=checkBox1.Checked;
			opts.wavefile=comboBox3.Text;
			opts.message=textBox1.Text;
			opts.dont_stop=checkBox2.Checked;
			opts.mute=checkBox3.Checked;
			opts.max_volume=checkBox4.Checked;
			opts.runProgram=checkBox5.Checked;
			opts.program_mode=(RunProgramMode)(comboBox4.SelectedIndex+1);
			opts.program_1=textBox2.Text;
			opts.program_2=textBox3.Text;
			opts.program_3=textBox4.Text;
			return opts;
		}

		/// <summary>一覧を alarm_setting.xml に保存します。</summary>
		private void sub_save()
		{
			DataSet ds=new DataSet("alarm_setting");
			DataTable dt=ds.Tables.Add("alarm");
			foreach(string col in columns){
				dt.Columns.Add(col);
			}
			foreach(option_struct opts in opt_array){
				// Values go in columns order; bools and enums become text in the string columns,
				// which the constructor parses back.
				dt.Rows.Add(new object[] {opts.hour,opts.minute,(int)opts.mode,opts.activate_alarm,opts.wavefile,opts.message,
					opts.dont_stop,opts.mute,opts.max_volume,opts.runProgram,(int)opts.program_mode,opts.program_1,opts.program_2,opts.program_3});
			}
			xmlsub.XmlWrite(xml_file,ds);
		}

		/// <summary>
		/// Add appends the entered fields and selects the new last entry (with three alarms, idx
		/// becomes 3); change replaces the selected entry and does nothing when none is selected.
		/// </summary>
		private void sub_update(OptionEditMode mode)
		{
			int idx=listBox1.SelectedIndex;
			if(mode==OptionEditMode.addNew){
				opt_array.Add(sub_get());
				idx=opt_array.Count-1;
			}else{
				if(idx<0){
					return;
				}
				opt_array[idx]=sub_get();
			}
			// The file is rewritten before the list is rebuilt. The rebuild clears the selection,
			// so idx is selected again, which raises SelectedIndexChanged and redisplays that
			// entry.
			sub_save();
			sub_list();
			listBox1.SelectedIndex=idx;
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			combocls cls=listBox1.SelectedItem as combocls;
			// The null check covers changes that leave no item selected; the input fields keep
			// their contents then.
			if(cls!=null && cls.pValueMember!=null){
				sub_disp(cls.pValueMember);
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			sub_update(OptionEditMode.addNew);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			sub_update(OptionEditMode.editData);
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			int idx=listBox1.SelectedIndex;
			if(idx<0){
				return;
			}
			// After the removal, the rebuilt list has no selection, and the input fields still
			// show the removed alarm until another one is picked.
			opt_array.RemoveAt(idx);
			sub_save();
			sub_list();
		}

		private void button4_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
