using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace Common.Base
{
	/// <summary>
	/// 画像をデコード/エンコードするクラス。
	/// </summary>
	/// <remarks>
	/// 画像イメージを、XMLの文字列に変換したり、XML文字列になっている画像イメージを元に戻します。
	/// </remarks>

	public class ImageCodec
	{
		#region メソッド

		/// <summary>
		/// 指定したファイルから画像イメージを読み込み、XML文字列に変換します。
		/// </summary>
		/// <param name="s_filnam">エンコードする画像ファイル名</param>
		/// <returns>エンコードした結果のXML文字列</returns>
		/// <example>
		/// 以下はフォームクラスにImageCodecクラスを使用する場合のサンプルコードです。
		/// <code>
		/// using System;
		/// using System.IO;
		/// using System.Xml;
		/// using System.Drawing;
		/// using System.Drawing.Imaging;
		/// using System.Xml.Serialization;
		/// using System.Windows.Forms;
		/// 
		/// using Common.Base;
		/// 
		/// namespace WindowsApplication
		/// {
		///		/// &lt;summary&gt;
		///		/// ImageCodecクラスのサンプルプログラム
		///		/// &lt;/summary&gt;
		///		public class SampleForm : System.Windows.Forms.Form
		///		{
		///			/// &lt;summary&gt; 
		///			/// デコードした画像を表示する
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.PictureBox pictureBox1;
		///
		///			/// &lt;summary&gt; 
		///			/// エンコードした画像ファイル名を入力するテキストボックス
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.TextBox textBox1;
		/// 
		///			/// &lt;summary&gt;
		///			/// エンコードを実行するボタン
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.Button button1;
		/// 
		///			/// &lt;summary&gt;
		///			/// デコードを実行するボタン
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.Button button2;
		/// 
		///			/// &lt;summary&gt;
		///			/// エンコードしたXML文字列を表示するテキストボックス
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.TextBox textBox2;
		///	
		///			/// &lt;summary&gt;
		///			/// 保存先ファイル名を入力するテキストボックス
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.TextBox textBox3;
		///	
		///			/// &lt;summary&gt;
		///			/// 保存を実行するボタン
		///			/// &lt;/summary&gt;
		///			private System.Windows.Forms.Button button3;
		///
		///
		///			/// &lt;summary&gt;Designer support変数&lt;/summary&gt;
		///			private System.ComponentModel.Container components = null;
		///
		///			/// &lt;summary&gt;コンストラクタ&lt;/summary&gt;
		///			public SampleForm()
		///			{
		///				//
		///				// Windows Form Designer support
		///				//
		///				InitializeComponent();
		///			}
		///
		///			/// &lt;summary&gt; 
		///			/// 使用中のリソースをすべてクリーンアップします。
		///			/// &lt;/summary&gt;
		///			protected override void Dispose( bool disposing )
		///			{
		///				if( disposing )
		///					if( components != null )
		///						components.Dispose();
		///				base.Dispose( disposing );
		///			}
		///
		///			/// &lt;summary&gt; 
		///			/// エンコードを行います
		///			/// &lt;/summary&gt;
		///			private void sub_btn_encode()
		///			{
		///				//画像処理クラスを用意します
		///				ImageCodec cg = new ImageCodec();
		///
		///				//エンコード結果をセットしておく
		///				textBox2.Text = cg.sub_encode_image ( textBox1.Text );
		///			}
		///
		///			/// &lt;summary&gt; 
		///			/// デコードを行います
		///			/// &lt;/summary&gt;
		///			private void sub_btn_decode()
		///			{
		///				// デコードした結果をpictureBox1に表示させる
		///
		///				//画像処理クラスを用意します
		///				ImageCodec cg = new ImageCodec();
		///				Bitmap c_pic_data ;
		///
		///				//TextBox2の内容をデコードする
		///				c_pic_data = cg.sub_decode_image( textBox2.Text );
		///				pictureBox1.Image = c_pic_data;
		///			}
		///
		///			/// &lt;summary&gt; 
		///			/// デコード結果を保存します
		///			/// &lt;/summary&gt;
		///			private void sub_btn_save()
		///			{
		///				//画像処理クラスを用意します
		///				ImageCodec cg = new ImageCodec();
		///
		///				// pictureBox1に表示されている画像を保存する
		///				((Bitmap)pictureBox1.Image).Save(textBox3.Text ,ImageFormat.Jpeg);
		///			}
		///
		///		}
		///	}
		///	</code>
		/// </example>

		public string sub_encode_image( string s_filnam )
		{
			//ファイル名から画像を読み込む
			Bitmap c_pic_data = new Bitmap( s_filnam );

			//変数宣言
			XmlSerializer serializer = new XmlSerializer(typeof(BMPXMLSerialization));

			StringWriter stringWriter = new StringWriter();
			// StringWriter reports UTF-16, so the XML declaration produced here says utf-16.
			XmlTextWriter writer = new XmlTextWriter(stringWriter);

			//XMLシリアライザ処理を行う、つまり、読み込んだビットマップイメージをBMPXMLSerialization圧縮する
			serializer.Serialize(writer, new BMPXMLSerialization(c_pic_data));
			c_pic_data.Dispose();
			
			//圧縮されたXMLを得る
			string returnString = stringWriter.ToString();
			writer.Close();

			//圧縮されたXMLを返す
			return returnString;
		}

		/// <summary>
		/// 指定したXML文字列をデコードし、画像イメージに戻します。
		/// </summary>
		/// <param name="s_image_data">デコードするXML文字列</param>
		/// <returns>変換された画像イメージ(Bitmap)</returns>

		public Bitmap sub_decode_image( string s_image_data )
		{
			//変数宣言
			XmlSerializer serializer = new XmlSerializer(typeof(BMPXMLSerialization));
			Bitmap c_pic_data ;

			// DTDs are prohibited and no resolver is set, so input with a DOCTYPE throws instead
			// of expanding entities or loading external resources.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;

			//BMPXMLSerializationクラスのBitmapプロパティを取得する。つまり、圧縮されたXMLをイメージデータに戻す
			c_pic_data = ((BMPXMLSerialization)serializer.Deserialize(XmlReader.Create(new StringReader(s_image_data), settings))).Bitmap;

			// The image comes from the BMPBytes setter run during deserialization. Width and
			// Height are only read back as plain fields.
			return c_pic_data;

		}

		#endregion
	}

	/// <summary>
	/// 指定の画像をXMLに変換するクラスです。
	/// </summary>

	public class BMPXMLSerialization
	{

		#region フィールド

		/// <summary>画像幅</summary>
		public int Width;
		/// <summary>画像高さ</summary>
		public int Height;

		/// <summary>Bitmapオブジェクト</summary>
		private Bitmap bitmapObject;

		#endregion
		
		#region コンストラクタ

		/// <summary>コンストラクタ</summary>
		public BMPXMLSerialization()
		{
			// XmlSerializer needs this parameterless constructor. The bitmap stays null until
			// BMPBytes is assigned.
			bitmapObject = null;
		}

		/// <summary>コンストラクタ</summary>
		/// <param name="bmpToSerialize">変換対象のBitmapオブジェクト</param>
		public BMPXMLSerialization(Bitmap bmpToSerialize)
		{
			// Width and Height are copied only into the XML. The BMPBytes setter never uses them,
			// so they can disagree with the decoded image.
			bitmapObject = bmpToSerialize;
			Width = bmpToSerialize.Width;
			Height = bmpToSerialize.Height;
		}
		#endregion

		#region プロパティ

		/// <summary>画像のbyte配列に対する取得と設定を行います。</summary>
		public byte[] BMPBytes 
		{
			// XmlSerializer writes this byte array as base64. A new encode runs on every get, and
			// the getter throws when no bitmap is set.
			get
			{
				MemoryStream stream = new MemoryStream();
				// The image is always re-encoded as JPEG, whatever the source format. The round
				// trip is lossy and drops transparency.
				bitmapObject.Save(stream, ImageFormat.Jpeg);

				int len = Convert.ToInt32(stream.Length);
				byte[] b = new byte[len];
			
				// Save leaves the position at the end, so without this rewind Read would copy no
				// bytes.
				stream.Position = 0;
				stream.Read(b, 0, len);
				stream.Close();

				return b;
			}
			set
			{
				// GDI+ needs the source stream to stay open for the Bitmap's lifetime, which is
				// why this stream is not closed.
				bitmapObject = new Bitmap(new MemoryStream(value));
			}
		}
		
		/// <summary>Bitmapオブジェクトをもつプロパティ(シリアル化の対象外です)</summary>
		[XmlIgnore]
		public Bitmap Bitmap
		{
			get
			{
				return	bitmapObject;
			}
		}
		#endregion
	}
}
