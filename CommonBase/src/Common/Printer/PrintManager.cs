/*
 * Prints record tables and form snapshots through System.Drawing.Printing. PrintManager instances
 * are kept one per title in a static table. A caller fills Fields, FieldStrings and TotalRecords,
 * plus either PrintWidths for aligned mode or each field's Length for unaligned mode, then prints
 * the PrintDocument from GetPrintDocument. Each PrintPage event lays out column positions with
 * PrintPosition, draws the title and header with PrintHeader, then draws rows from the shared
 * index cursor and finally the grid with DrawKEISEN. The cursor carries over between page events,
 * so each page continues where the last one stopped. PrintForm takes a separate path: it copies
 * the form's pixels into a bitmap and prints that on one page.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Common.Base;


using System.Windows.Forms;

namespace Common.Printer {
    /// <summary>
    /// //‰Šú’l
    /// </summary>
    public struct INIT {
        /// <summary>
        /// //ã
        /// </summary>
        public const int TOP = 10;
        /// <summary>
        ///  //¶
        /// </summary>
        public const int LEFT = 10;
        /// <summary>
        /// // ‚³
        /// </summary>
        public const int HEIGHT = 900;
        /// <summary>
        /////•
        /// </summary>
        public const int WIDTH = 600;
        /// <summary>
        /// // ã•
        /// </summary>
        public const int MARGIN_TOP = 50;
        /// <summary>
        // Œ•
        /// </summary>
        public const int MARGIN_BOTTOM = 50;
        /// <summary>
        /// //¶•
        /// </summary>
        public const int MARGIN_LEFT = 100;
        /// <summary>
        /// //‰E•
        /// </summary>
        public const int MARGIN_RIGHT = 100;
        /// <summary>
        /// //š‚Ì“ü—ÍÅ‘å’l
        /// </summary>
        public const int LIMIT_SIZE = 20000;
        /// <summary>
        /// //ƒtƒHƒ“ƒgƒTƒCƒY
        /// </summary>
        public const float FONT_SIZE = 9.0f;
        /// <summary>
        /// //ƒtƒHƒ“ƒgƒf[ƒ^
        /// </summary>
        public const string FONT_NAME = "MS UI Gothic";
        /// <summary>
        /// //‚»‚Ì‘¼‚P
        /// </summary>
        public const int PORT_NO = 4222;
        /// <summary>
        /// //‚»‚Ì‘¼‚Q
        /// </summary>
        public const string SERVER_NAME = "SMC";
        /// <summary>
        /// //ŽèŽ®”õ‚¦
        /// </summary>
        public const string PAPER_SIZE = "A4";
        /// <summary>
        /// //‚»‚Ì‘¼‚R
        /// </summary>
        public const decimal ZOOM = 1.0m;
    }

    /// <summary>
    /// //ˆóü€–Ú
    /// </summary>
    public class PrintField {
        /// <summary>
        /// When true, PrintPosition narrows this field's column to 80 percent in unaligned mode,
        /// except for the third field.
        /// </summary>
        private bool modified = false;
        /// <summary>
        /// Width in characters; in unaligned mode PrintPosition turns it into a column width of
        /// Length * 0.9 units, e.g. 100 becomes 90.
        /// </summary>
        private int length = 0;
        private string name = string.Empty;
        /// <summary>
        /// Text that PrintHeader draws for this field in the header row.
        /// </summary>
        private string alias = string.Empty;

        ///	<summary>
        ///	Constructor
        ///	</summary>
        public PrintField() {
        }


        /// <summary>
        /// //‘®«•t‚«ƒRƒ“ƒXƒgƒ‰ƒNƒ^
        /// </summary>
        /// <param name="strName">//–¼‘O </param>
        /// <param name="strAlias">//ˆê——•\Ž¦‚·‚é–¼‘O </param>
        public PrintField(string strName, string strAlias) {
            this.name = strName;
            this.alias = strAlias;
        }

        /// <summary>
        /// //‘®«•t‚«ƒRƒ“ƒXƒgƒ‰ƒNƒ^
        /// </summary>
        /// <param name="strName">//–¼‘O </param>
        /// <param name="strAlias">//ˆê——•\Ž¦‚·‚é–¼‘O </param>
        /// <param name="leng">//ˆóü•¶Žš” </param>
        public PrintField(string strName, string strAlias, int leng) {
            this.name = strName;
            this.alias = strAlias;
            this.length = leng;
        }

        /// <summary>
        /// //•ÏXŽž‚Ìo—Í‚É‚¨‚¢‚Ä‚Ì”»•Ê
        /// </summary>
        public bool Modified {
            get { return this.modified; }
            set { this.modified = value; }
        }

        /// <summary>
        ///  //ƒtƒB[ƒ‹ƒh‚Ì˜g‚ª‚Æ‚Á‚Ä‚¢‚é•¶Žš”
        /// </summary>
        public int Length {
            set { this.length = value; }
            get { return this.length; }
        }

        /// <summary>
        /// //ƒtƒB[ƒ‹ƒh–¼
        /// </summary>
        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        ///  //ˆê——‚É•\Ž¦‚·‚éƒtƒB[ƒ‹ƒh–¼
        /// </summary>
        public string Alias {
            get { return this.alias; }
            set { this.alias = value; }
        }
    }// public class PrintField 


    /// <summary>
    /// PrintManager ‚ÌŠT—v‚Ü‚ÅEBuilder ‚É‚¨‚¯‚é PrintDocument ‚Ì—˜—p‚É‚Â‚¢‚Ä
    /// </summary>
    public class PrintManager {
        /// <summary>
        /// // •¡”‚Ìˆóüƒsƒe[ƒW
        /// </summary>
        /// <param name="hdcDest"></param>
        /// <param name="nXDest"></param>
        /// <param name="nYDest"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <param name="hdcSrc"></param>
        /// <param name="nXSrc"></param>
        /// <param name="nYSrc"></param>
        /// <param name="dwRop"></param>
        /// <returns></returns>
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

        /// <summary>
        /// Snapshot made by CaptureScreen and drawn by PrintDocument_PrintForm; it is kept between
        /// calls and disposed only when a new capture replaces it.
        /// </summary>
        private Bitmap memoryImage = null;

        /// <summary>
        /// next record to print
        /// </summary>
        private int index = 0;

        //----------------------------------------
        //---Baseclass Member
        //----------------------------------------
        /// <summary>
        /// //”{—¦
        /// </summary>
        protected decimal zoomrate = INIT.ZOOM;

        /// <summary>
        /// //”õ——ƒy[ƒp[
        /// </summary>
        protected string paperName = INIT.PAPER_SIZE;

        /// <summary>
        /// //—Ìˆæ‚P@5.25
        /// </summary>
        protected bool landscape = true;

        /// <summary>
        /// //—Ìˆæ‚Q@6.15
        /// </summary>
        protected bool printAlignment = true;

        /// <summary>
        /// //—Ìˆæ‚R@2250
        /// </summary>
        protected int totalRecords = 0;

        /// <summary>
        /// //ˆóü“ú–{—ñŒÅ’è•”
        /// </summary>
        protected int headerLength = 0;

        /// <summary>
        /// // 26,9
        /// </summary>
        protected int[] printWidths = new int[25];

        /// <summary>
        /// //—]”’‚Ì•ÏXŽž
        /// </summary>
        protected Margins margins = new Margins();

        /// <summary>
        /// //ˆó‚©‚ê‚½•¶Žš—ñ
        /// </summary>
        protected PrintField[] fields = null;

        /// <summary>
        /// //PrintCount
        /// </summary>
        protected string[,] fieldStrings = new string[INIT.LIMIT_SIZE, 25];

        /// <summary>
        /// //ƒtƒHƒ“ƒgƒTƒCƒY
        /// </summary>
        protected float fontsize = INIT.FONT_SIZE + 1.0f;

        /// <summary>
        /// //”€ÊŒÅ—LƒIƒuƒWƒFƒNƒg
        /// </summary>
        protected int[] xpositions = new int[25];

        /// <summary>
        /// //ˆóü‚ÌƒJƒ‰ƒ€–¼Ž¦
        /// </summary>
        protected string title = string.Empty;

        //----------------------------------------
        //---Event Executor
        //----------------------------------------
        /// <summary>
        /// //PrintDocument.PrintPage –Þ‚è’l
        /// </summary>
        protected PrintManager(string strTitle) {
            // PrintHeader draws the title at the top-left of the margin area on every page.
            this.title = strTitle;
        }



        /// <summary>
        /// Instances keyed by title; GetInstance adds one on first request, and after Clear the
        /// next GetInstance for that title builds a fresh instance with default settings and cursor
        /// 0.
        /// </summary>
        private static Hashtable table;

        static PrintManager() {
            table = null;
            table = new Hashtable();
        }

        /// <summary>
        /// Uses the application domain's friendly name as the title, so all default calls in one
        /// domain share one instance.
        /// </summary>
        public static PrintManager GetInstance() {
            return GetInstance(AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// Returns the cached instance for the title, creating it on first use; later calls with
        /// the same title get the same object and its current settings.
        /// </summary>
        public static PrintManager GetInstance(string title) {
            if (!table.Contains(title))
                table.Add(title, new PrintManager(title));

            return (PrintManager)table[title];
        }

        public static void Clear() {
            Clear(AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// A title that is not in the table is ignored.
        /// </summary>
        public static void Clear(string title) {
            if (table.Contains(title))
                table.Remove(title);
        }

        /// <summary>
        /// Restores paper, orientation, zoom and margins to the INIT defaults; fields, widths,
        /// records and the print cursor are left as they are.
        /// </summary>
        public void Initialize() {
            this.paperName = INIT.PAPER_SIZE;
            this.landscape = true;

            this.zoomrate = INIT.ZOOM;
            this.margins.Bottom = INIT.MARGIN_BOTTOM;
            this.margins.Top = INIT.MARGIN_TOP;
            this.margins.Left = INIT.MARGIN_LEFT;
            this.margins.Right = INIT.MARGIN_RIGHT;
        }

        /// <summary>
        /// Draws the grid for the header row plus nrow data rows, using the same 14-unit row pitch
        /// as PrintPage. Horizontal lines run at ytop + 14*i for i from 0 to nrow+1, so the last
        /// lands on ybottom; e.g. nrow 3 gives five lines from Top+14 to Top+70, framing the header
        /// and three rows. Vertical lines sit at each column start and at the right edge xright.
        /// </summary>
        public void DrawKEISEN(PrintPageEventArgs e, int nrow) {
            int xleft = e.MarginBounds.Left;
            int ytop = e.MarginBounds.Top + 14;
            int xright = 0;
            int ybottom = 0;
            // Index of the last field; Fields must hold at least one entry.
            int last = fields.Length - 1;

            // In aligned mode the right edge is the end of the last column as PrintPosition lays
            // it out; in unaligned mode it is Length * 0.9 past the last column start, whether or
            // not that field is Modified.
            if (printAlignment)
                xright = xpositions[last] + printWidths[last];
            else
                xright = (int)(xpositions[last] + fields[last].Length * 0.9);

            ybottom = e.MarginBounds.Top + (nrow + 2) * 14;

            for (int j = 0; j <= last; j++)
                e.Graphics.DrawLine(Pens.Black,
                    xpositions[j],
                    ytop,
                    xpositions[j],
                    ybottom);

            e.Graphics.DrawLine(Pens.Black, xright, ytop, xright, ybottom);

            for (int i = 0, offset = ytop; i <= nrow + 1; i++, offset = ytop + 14 * i)
                e.Graphics.DrawLine(Pens.Black, xleft, offset, xright, offset);

        }

        /// <summary>
        /// //PrintDocument ŽæŽ¾
        /// </summary>
        /// <returns> PrintDocument ŒÄ‚Ño‚µŒ³‚Éw’è‚·‚é‚±‚Æ</returns>
        public PrintDocument GetPrintDocument() {
            // Each call returns a new document bound to this instance's page handler; printing it
            // advances the shared index cursor.
            PrintDocument pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(this.PrintDocument_PrintPage);

            return pd;
        }


        /// <summary>
        /// //”ÌŽö‚Æ‚±‚Ì–¼‘O‚ðˆóü
        /// </summary>
        /// <param name="e"> //PrintPageEventArgs </param>
        /// <param name="printFont"> // ˆóüƒtƒHƒ“ƒg </param>
        /// <param name="ix"> // ˆóüˆÊ’u‚w(‚“‚¯‚ê‚Î‚é³’l) </param>
        /// <param name="iy"> // ˆóüˆÊ’u‚x(‚“‚¯‚ê‚Î‚é³’l) </param>
        public void PrintHeader(PrintPageEventArgs e, Font printFont, int ix, int iy) {
            // Column positions come from xpositions, so PrintPosition must run before this.
            string _header;
            e.Graphics.DrawString(this.title, printFont, Brushes.Black,
                Convert.ToSingle(e.MarginBounds.Left), Convert.ToSingle(e.MarginBounds.Top));

            if (printAlignment) {
                Font _font = new Font(INIT.FONT_NAME, INIT.FONT_SIZE);
                for (int i = 0; i < fields.Length; i++) {
                    _header = fields[i].Alias;
                    // Drops trailing characters until the alias fits its column width as measured
                    // in the 9-point font; e.g. an alias measuring 80 units in a 60-unit column
                    // loses one character per pass until it measures 60 or less.
                    while (printWidths[i] < (int)(e.Graphics.MeasureString(_header, _font).Width))
                        _header = _header.Substring(0, _header.Length - 1);

                    e.Graphics.DrawString(_header, printFont, Brushes.Black, Convert.ToSingle(xpositions[i]), Convert.ToSingle(iy));
                }
                _font.Dispose();
            }
            else {
                // Unaligned mode draws the full aliases without trimming.
                for (int i = 0; i < fields.Length; i++)
                    e.Graphics.DrawString(fields[i].Alias, printFont, Brushes.Black, xpositions[i], iy);
            }
        }

        /// <summary>
        /// Fills xpositions from 0 through Fields.Length with column starts from ix; the extra last
        /// entry is the right edge of the last column, so Fields can hold at most 24 entries for
        /// the 25-slot array.
        /// </summary>
        public void PrintPosition(int ix, int iy) {
            xpositions[0] = ix;
            if (!printAlignment) {
                //ƒtƒBƒ‹ƒhƒTƒCƒY‚É‚æ‚é‰Šú’lÝ’è
                for (int i = 1; i <= fields.Length; i++) {
                    // The Modified narrowing skips i == 3, so the field at index 2 keeps its full
                    // width even when Modified. Example: Length 100 gives 90 units, or 72 when
                    // Modified.
                    if (fields[i - 1].Modified && (i != 3))
                        xpositions[i] = xpositions[i - 1] + (int)(fields[i - 1].Length * 0.9 * 0.8);
                    else
                        xpositions[i] = xpositions[i - 1] + (int)(fields[i - 1].Length * 0.9);
                }
            }
            else {
                for (int i = 1; i <= fields.Length; i++) {
                    // Each column is exactly its PrintWidths entry wide; widths 50 and 80 starting
                    // at ix 100 give starts 100 and 150 and an end at 230.
                    xpositions[i] = xpositions[i - 1] + printWidths[i - 1];
                }
            }
        }

        /// <summary>
        /// Prints the form at its outer size; the copied pixels cover only its client rectangle.
        /// </summary>
        public void PrintForm(Form form) {
            PrintForm(form, form.Width, form.Height);
        }

        /// <summary>
        /// Captures first, then prints synchronously with Print; the bitmap stays in memoryImage
        /// after the document is disposed.
        /// </summary>
        public void PrintForm(Form form, int width, int height) {
            CaptureScreen(form, width, height);

            using (PrintDocument pd = new PrintDocument()) {
                pd.PrintPage += new PrintPageEventHandler(this.PrintDocument_PrintForm);
                pd.DefaultPageSettings.Landscape = landscape;
                pd.Print();
            }
        }

        /// <summary>
        /// The bitmap is created from the form's Graphics so its resolution matches the screen; it
        /// is width by height, while the copy fills only the client area from its top-left corner.
        /// </summary>
        private void CaptureScreen(Form form, int width, int height) {
            Graphics formGraphics = form.CreateGraphics();
            if (memoryImage != null)
                memoryImage.Dispose();

            memoryImage = new Bitmap(width, height, formGraphics);

            Graphics memoryGraphics = Graphics.FromImage(memoryImage);
            IntPtr formDc = formGraphics.GetHdc();
            IntPtr memoryDc = memoryGraphics.GetHdc();
            // Copies the form's client pixels into the bitmap through device contexts; each GetHdc
            // is paired with ReleaseHdc before the Graphics objects are disposed.
            BitBlt(memoryDc, 0, 0, form.ClientRectangle.Width, form.ClientRectangle.Height, formDc, 0, 0, 13369376);
            formGraphics.ReleaseHdc(formDc);
            memoryGraphics.ReleaseHdc(memoryDc);
            memoryGraphics.Dispose();
            formGraphics.Dispose();
        }

        /// <summary>
        /// Draws the snapshot at the page origin; HasMorePages is not set, so the job is one page.
        /// </summary>
        private void PrintDocument_PrintForm(object sender, PrintPageEventArgs e) {
            e.Graphics.DrawImage(memoryImage, 0, 0);
        }

        /// <summary>
        ///  //³ŽåˆóüŠÖ”
        /// </summary>
        /// <param name="sender"> //PrintDocument </param>
        /// <param name="e"> //PrintPageEventArgs </param>
        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e) {
            //-----------------------------------
            //WMH
            //-----------------------------------
            Font printFont = new Font(INIT.FONT_NAME, INIT.FONT_SIZE);

            //”{—¦‚ÌÝ’è
            e.Graphics.ScaleTransform(decimal.ToSingle(zoomrate), decimal.ToSingle(zoomrate));

            //ˆóü‚É•K—v‚Ès
            int maxlines = (int)((e.MarginBounds.Bottom - e.MarginBounds.Top) / (14 * zoomrate)) - 1;

            //ˆóüˆÊ’u‚ÌÄÝ’è
            int ix = e.MarginBounds.Left;
            // maxlines counts 14-unit rows, scaled by zoom, less one: a 1000-unit tall margin area
            // at zoom 1 gives 1000/14 truncated to 71, minus 1 is 70, and the loop below then
            // prints at most 69 records. The title takes the first row, so the header goes one row
            // lower.
            int iy = e.MarginBounds.Top + 14;
            // Positions are recomputed on every page from the current mode and widths.
            PrintPosition(ix, iy);

            bool morePages = false;

            LogWriter logger;

            try {
                //header print
                PrintHeader(e, printFont, ix, iy);

                // Assumes more pages until the records run out.
                morePages = true;
                //--------loop
                int line = 0;
                // Each pass moves down one 14-unit row before drawing the record at index.
                for (; line < maxlines - 1; line++) {
                    //‹L¿“ú–{—ñŒ^ˆÊ’u‘€ì
                    iy += 14;

                    // Stops early once every record is printed; line then equals the number of
                    // rows drawn on this page, which DrawKEISEN uses.
                    if (index >= totalRecords) {
                        morePages = false;
                        break;
                    }
                    if (printAlignment) {
                        //ƒfƒtƒHƒ‹ƒg‚Ìƒtƒ@ƒCƒ‹•œŒ³CountPrint
                        //Data str; for fields
                        string _text = "";

                        Font _font = new Font(INIT.FONT_NAME, INIT.FONT_SIZE);
                        for (int i = 0; i < fields.Length; i++) {
                            // FieldStrings is read by record index and field index, so
                            // TotalRecords must not exceed its row count.
                            _text = fieldStrings[index, i];
                            while (printWidths[i] < (int)(e.Graphics.MeasureString(_text, _font).Width))
                                _text = _text.Substring(0, _text.Length - 1);

                            e.Graphics.DrawString(_text, printFont, Brushes.Black, Convert.ToSingle(xpositions[i]), Convert.ToSingle(iy));
                        }
                        _font.Dispose();
                    }
                    else {
                        //non proportional for fields
                        for (int i = 0; i < fields.Length; i++)
                            e.Graphics.DrawString(fieldStrings[index, i], printFont, Brushes.Black, xpositions[i], iy);
                    }
                    // Advancing the shared cursor lets the next PrintPage event continue with the
                    // following record.
                    index++;
                }
                //end of loop
                if (index.Equals(totalRecords))
                    morePages = false;

                //Tate seniˆóü
                DrawKEISEN(e, line);

                //“X•ü‚P‚Á‚Â‚É‚Â‚ÌƒV[ƒg‚É‚à‚ÌAA¨‡ˆóü‚Æ‚©BBBBBBB
                e.HasMorePages = morePages;
                // The cursor is reset after the last page, and after an exception below, so the
                // next print job starts again at record 0.
                if (!morePages) index = 0;

            } catch (Exception exc) {
                // On any drawing error the job ends: HasMorePages keeps its default false, and the
                // cursor returns to 0 after the error is logged.
                logger = LogWriter.GetInstance();
                logger.ErrorLog(exc.ToString());
                index = 0;
            }
            printFont.Dispose();
        }

        /// <summary>
        /// Maps a font style to a fixed coefficient. Only the four exact combinations shown match,
        /// so a style with Underline or Strikeout added, e.g. Bold | Underline, falls to the
        /// default 20.
        /// </summary>
        public static int GetColumnCoefficient(Font font) {
            int CoeffOfFontStyle = 20;
            switch (font.Style) {
                case FontStyle.Regular: // Normal 
                    CoeffOfFontStyle = 20;
                    break;
                case FontStyle.Bold: // Bold
                    CoeffOfFontStyle = 35;
                    break;
                case FontStyle.Italic: // Italic
                    CoeffOfFontStyle = 30;
                    break;
                case FontStyle.Bold | FontStyle.Italic: //Bold Italic
                    CoeffOfFontStyle = 40;
                    break;
                default:
                    CoeffOfFontStyle = 20;
                    break;
            }
            return CoeffOfFontStyle;
        }

        // property arrange
        public PrintField[] Fields {
            // The same array object is returned and stored; its length sets the column count for
            // layout, header, rows and grid.
            get { return this.fields; }
            set { this.fields = value; }
        }
        /// <summary>
        /// Rows are record indexes and columns are field indexes; the default holds INIT.LIMIT_SIZE
        /// rows by 25 columns.
        /// </summary>
        public string[,] FieldStrings {
            get { return this.fieldStrings; }
            set { this.fieldStrings = value; }
        }
        public float FontSize {
            get { return this.fontsize; }
            set { this.fontsize = value; }
        }
        public int HeaderLength {
            get { return this.headerLength; }
            set { this.headerLength = value; }
        }
        public bool LandScape {
            get { return this.landscape; }
            set { this.landscape = value; }
        }
        public Margins Margins {
            get { return this.margins; }
            set { this.margins = value; }
        }
        public bool PrintAlignment {
            get { return this.printAlignment; }
            set { this.printAlignment = value; }
        }
        public int[] PrintWidths {
            // Used only in aligned mode, as each column's width in drawing units.
            get { return this.printWidths; }
            set { this.printWidths = value; }
        }
        public string PaperName {
            get { return this.paperName; }
            set { this.paperName = value; }
        }
        /// <summary>
        /// Number of FieldStrings rows to print, starting from record 0.
        /// </summary>
        public int TotalRecords {
            get { return this.totalRecords; }
            set { this.totalRecords = value; }
        }
        public int[] XPositions {
            // Read-only view of the positions PrintPosition last computed.
            get { return this.xpositions; }
        }
        public decimal ZoomRate {
            get { return this.zoomrate; }
            // Zero or negative values fall back to INIT.ZOOM, which keeps the row-count division
            // in PrintPage positive.
            set { this.zoomrate = (value > 0) ? value : INIT.ZOOM; }
        }
    }//public class PrintManager
}
