/*
 * Shows a small window that lists the .wav files in the wave folder next to the executable and
 * plays the chosen one through the shared sound library. On load it builds a two-column DataTable
 * holding each file name and its full path, and binds it to the list box. Each selected item is
 * therefore a DataRowView whose ValuMember is the path. The play button passes that path to
 * PlaySound asynchronously. The stop and close buttons pass null instead, and close then shuts the
 * form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Common.Base;

namespace PeriodicTimer
{
    /// <summary>
    /// FormTestPlay の概要の説明です。
    /// </summary>
    public class FormTestPlay : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        //***** ログライターと補助ライブラリ *********
        private LogWriter logger=null;
        private WinTools win    =null;
        private XmlSubs  xmlsub =null;
        private SoundLib sound  =null;
        //*********************************************
        // 必要なデザイナ変数です。
        private System.ComponentModel.Container components = null;

        public FormTestPlay()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Helpers are obtained from shared GetInstance calls rather than created here; of
            // these, only sound is used by this form.
            xmlsub  = XmlSubs.GetInstance();
            logger  = LogWriter.GetInstance();
            win     = WinTools.GetInstance();
            sound   = SoundLib.GetInstance();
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
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.listBox1.ItemHeight = 12;
            this.listBox1.Location = new System.Drawing.Point(16, 16);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(288, 136);
            this.listBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.button1.Location = new System.Drawing.Point(312, 16);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(120, 30);
            this.button1.TabIndex = 1;
            this.button1.Text = "再生";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.button2.Location = new System.Drawing.Point(312, 56);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(120, 30);
            this.button2.TabIndex = 2;
            this.button2.Text = "ＳＴＯＰ";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom);
            this.button3.Location = new System.Drawing.Point(160, 168);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(120, 30);
            this.button3.TabIndex = 3;
            this.button3.Text = "閉じる";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // FormTestPlay
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(440, 206);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.listBox1);
            this.Name = "FormTestPlay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormTestPlay";
            this.Load += new System.EventHandler(this.FormTestPlay_Load);
            this.ResumeLayout(false);

        }
        #endregion


        private void button3_Click(object sender, System.EventArgs e)
        {
            // Makes the same null PlaySound call as the stop button before the form closes.
            sound.PlaySound(null,SoundType.SND_ASYNC);
            Close();
        }

        private void FormTestPlay_Load(object sender, System.EventArgs e)
        {
            System.Data.DataSet     ds  = new System.Data.DataSet("listdata");
            System.Data.DataTable   dt  = new System.Data.DataTable("list_source");
            // The table's locale is fixed to Japanese regardless of the machine's culture.
            dt.Locale    = new System.Globalization.CultureInfo("ja-JP");
            dt.Columns.Add(new System.Data.DataColumn("DispMember"));
            dt.Columns.Add(new System.Data.DataColumn("ValuMember"));

            // Attribute mapping only affects how the column would appear if the table were written
            // as XML; binding to the list box ignores it.
            dt.Columns["DispMember"].ColumnMapping  = System.Data.MappingType.Attribute;
            dt.Columns["DispMember"].DataType       = System.Type.GetType("System.String");
            dt.Columns["DispMember"].Caption        = "DispMember";

            dt.Columns["ValuMember"].ColumnMapping  = System.Data.MappingType.Attribute;
            dt.Columns["ValuMember"].DataType       = System.Type.GetType("System.String");
            dt.Columns["ValuMember"].Caption        = "ValuMember";

            // Only files ending in .wav directly inside the wave folder under the startup path are
            // listed, and subfolders are not searched. For example, the file chime.wav in that
            // folder gives display text chime.wav and a value holding its full path.
            string[] str = System.IO.Directory.GetFiles(Application.StartupPath +"\\wave","*.wav");
            foreach(string tmpstr in str){
                System.Data.DataRow dr  = dt.NewRow();
                dr["DispMember"]    = System.IO.Path.GetFileName(tmpstr);
                dr["ValuMember"]    = tmpstr;
                dt.Rows.Add(dr);
            }
            // DisplayMember and ValueMember name the two columns added above, so renaming a column
            // means changing these strings too.
            listBox1.DataSource     = dt;
            listBox1.DisplayMember  = "DispMember";
            listBox1.ValueMember    = "ValuMember";
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            sound.PlaySound(null,SoundType.SND_ASYNC);
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // データの取得
            System.Data.DataRowView drv   = (System.Data.DataRowView)listBox1.SelectedItem;
            // With nothing selected, SelectedItem is null and the button does nothing.
            if(drv==null){
                return;
            }
            System.Data.DataRow     dr    = drv.Row;
            // ValuMember holds the full path stored at load, so playback does not depend on the
            // current directory.
            sound.PlaySound(dr["ValuMember"].ToString(),SoundType.SND_ASYNC);
        }
    }
}
