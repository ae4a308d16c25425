/*
 * Shared helper class that holds global program state (user, authority, language, the root control
 * CTRL) and pushes language changes into the custom controls below that root. It stores small
 * values as text files under UDTA/UserData and saves or loads rows of the REG.UR register table as
 * little-endian binary files. It formats raw register values as decimal or float text for display,
 * and clamps values against limits by writing them back through REG.SEND_WDs and REG.SEND_DWord.
 * It decides per driver name in PControl.PNA whether an address is a word or a bit. It also builds
 * the alarm poll list by reading an Excel sheet into ErrTable and turning each alarm address into
 * word addresses. The class has no instance fields, so callers create a throwaway PClass for its
 * instance methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Media;


namespace GARSATEC
{
    public class PClass
    {
        public static string ERR = "";
        /// <summary>
        /// Two-second timer; Start attaches theout and, because AutoReset is false, the handler
        /// runs once.
        /// </summary>
        public static System.Timers.Timer t = new System.Timers.Timer(2 * 1000);
        public static ToolTip Tip;
        /// <summary>
        /// Root control: every Language assignment walks its control tree, and 触发器 casts it to Form
        /// to minimize it.
        /// </summary>
        public static Control CTRL;
        public static bool TipState = false;
        /// <summary>
        /// Read by 触发器 on each tick; while false, no trigger is evaluated.
        /// </summary>
        public static bool SystemRun = false;
        public static uint Authority=0;
       
        public static string UserName = "";
        public static string AuthorityIDTxt = "";
        private static uint language=0;
        /// <summary>
        /// Stays -1 until the first assignment to Language, which only marks that a value has been
        /// seen.
        /// </summary>
        private static int wlanguage = -1;
        public static uint Language {
            get { return PClass.language; }
            set { 
                PClass.language = value;
                // The first assignment is not written to disk; each later one is saved to
                // UDTA/UserData/Language.txt through WUData.
                if (wlanguage == -1)
                {

                    wlanguage = (int)PClass.language;
                }
                else
                { 
                   new PClass().WUData("Language",value.ToString());
                } 
                // Without a registered CTRL the value is stored, but no control is refreshed.
                if (PClass.CTRL != null) {
                    UpLanguage(PClass.CTRL);
                }

            }
        } 
        /// <summary>
        /// Walks the control tree depth-first and sets 语言 on 按钮, 标签 and IO监控 controls. These
        /// controls are recognized by the type name contained in ToString rather than by a type
        /// check. The children of every control are visited, whether or not the control itself
        /// matched.
        /// </summary>
        public static void UpLanguage(Control ctl) { 
            foreach (Control eg in ctl.Controls)
            {
                if (eg.ToString().IndexOf("GARSATEC.按钮") > -1) {
                    ((按钮)eg).语言 =PClass.Language;
                }
                if (eg.ToString().IndexOf("GARSATEC.标签") > -1)
                {
                    ((标签)eg).语言 = PClass.Language;
                }
                if (eg.ToString().IndexOf("GARSATEC.IO监控") > -1)
                {
                    ((IO监控)eg).语言 = PClass.Language;
                }
                if (eg.Controls.Count > 0) {
                    UpLanguage(eg);
                  }
            }
        }

        public static void UpPwd() {

            // 快速登录 opens 密码修改; any other login type opens 用户密码修改. Both are modal.
            if (CONFIG.log_type == CONFIG.LOGType.快速登录)
            {
                密码修改 FRM = new 密码修改();

                FRM.ShowDialog();
            }
            else {
                 用户密码修改 FRM = new  用户密码修改();
                FRM.ShowDialog();
            }
             

        }
        /// <summary>
        /// Speaks on a new thread for each call, so the caller is not blocked. Calls are not
        /// queued: overlapping calls each get their own synthesizer.
        /// </summary>
        public void Speech(string TXT) {  
             System.Threading.Thread myth=new System.Threading.Thread(SpeechStart);
             myth.Start(TXT);

        }

        public void SpeechStart(object TXT)
        { 
            string txt = (string)TXT;
           
            try
            {
                // Speak blocks this worker thread until playback ends, and the synthesizer is
                // disposed afterwards.
                using (System.Speech.Synthesis.SpeechSynthesizer speech = new System.Speech.Synthesis.SpeechSynthesizer())
                speech.Speak(txt);
            }
            catch (Exception ERR)
            {
                // Failures on empty text are ignored; any other failure is shown in a message box
                // from the worker thread.
                if (txt.Length > 0) {
                  MessageBox.Show(ERR.ToString(), "语音提示错误！");
                }
            }
        
        }

       public static void Login() {

           // 快速登录 reuses the shared 标准键盘.AKEY instance with InPsd set to 1 before showing it;
           // otherwise a new 密码登录 dialog is shown.
           if (CONFIG.log_type == CONFIG.LOGType.快速登录)
           {
               标准键盘 FRM = 标准键盘.AKEY;

               FRM.InPsd = 1;

               FRM.ShowDialog();
           }
           else {
                密码登录 FRM = new  密码登录();

           
               FRM.ShowDialog();
           
           }
       }
       public static bool IsPlcLink(int plcid) {

           // A PLC counts as linked exactly when its entry in 报警窗口.Messages is the empty string;
           // any text there means it is not linked.
           if (报警窗口.Messages[plcid] == "")
           {
               return true;
           }
           else {

               return false;
           }
       
       }
        //Get form or Control From Class many
       public Control GET_TYPE(string NA)
       {
           // Compares each type's full name, such as "GARSATEC.<class>", with NA and creates a new
           // instance through the parameterless constructor. Returns null when no name matches;
           // the cast throws if the found type is not a Control.
           foreach (Type tp in CONFIG.TYPES)
           {

               if (tp.ToString() == NA)
               {
                   return (Control)Activator.CreateInstance(tp);

               }

           }

           return null;
       }
       public Form GET_FORM(string NA)
       {
           // Same lookup as GET_TYPE, but the result is cast to Form.
           foreach (Type tp in CONFIG.TYPES)
           {

               if (tp.ToString() == NA)
               {
                   return (Form)Activator.CreateInstance(tp);

               }

           }

           return null;
       }

       /// <summary>
       /// 查找文本
       /// </summary>
       /// <param name="url">文件路径名</param>
       /// <param name="FSTR">查找的字符</param>
       /// <returns>返回行</returns>
       public static int FindTxt(string url, string FSTR)
       {

           // Returns the 1-based number of the first line exactly equal to FSTR, or -1 when no
           // line matches. For example, a match on the third line returns 3, which UpdateTxt takes
           // as it is.
           int row = -1;
           List<String> contentList = new List<String>(File.ReadAllLines(url));//先把文本文件的内容读到List里
           int rowCount = contentList.Count;//获取文件的行数
           string[,] str = new string[rowCount, 2];
           for (int i = 0; i < rowCount; i++)
           {
           
               if (contentList[i] == FSTR) { 
                   row = i + 1;
                   break;
               }
               
           }
           return row;
       }
       //更新文件
       public static void UpdateTxt(string url, int row, string txt)
       {

           List<String> contentList = new List<String>(File.ReadAllLines(url));//先把文本文件的内容读到List里
           // row is 1-based; passing -1 from a failed FindTxt throws, because index -2 is out of
           // range.
           contentList[row - 1] = txt;

           // The whole file is rewritten with the changed line.
           File.WriteAllLines(url, contentList.ToArray());
       }
       public static void Start()
       {

           t.Elapsed += new System.Timers.ElapsedEventHandler(theout);
           t.AutoReset = false;
           t.Enabled = true;

       }

       public static void theout(object source, System.Timers.ElapsedEventArgs e)
       {


       }
      
       public void CreateUrFile() { 

       }
       // Write registers file two string pid For GARSATEC ID
        public void WBinFile( int pid)
        {

               // Saves row pid of REG.UR to UDTA/DT<pid>.DAT. Each 16-bit entry becomes two bytes,
               // low byte first, so the length is twice the column count.
               String URR = Application.StartupPath + "/UDTA/DT" + pid + ".DAT";

               
               int col = 0;
               int odd = 0;

               int len = ((REG.UR.GetLength(1) * 2));
                byte[] bytes=new byte[len];


                for (int i = 0; i < len; i++)
                {
                    col = (i / 2);
                    odd = i % 2;
                    // An even byte index takes the low byte of column i/2, an odd one the high
                    // byte. For example, 0x1234 in column 0 gives bytes 0x34, 0x12.
                    bytes[i] = odd == 0 ? (byte)(REG.UR[pid, col] & 0xff) : (byte)(REG.UR[pid, col] >> 8);
                   
                }
    

               FileStream ts = new FileStream(URR, FileMode.OpenOrCreate, FileAccess.ReadWrite);

               BinaryWriter bw = new BinaryWriter(ts);
               bw.Write(bytes,0,bytes.Length);
               bw.Close();

               ts.Close();

        }
        // Read registers file two string pid For GARSATEC ID
        public void RBinFile( int pid)
        {

            // Loads a file written by WBinFile back into row pid; if the file is missing, the row
            // is left as it is.
            String URR = Application.StartupPath + "/UDTA/DT" + pid + ".DAT";

            if (System.IO.File.Exists(URR)) { 
                int col = 0;
                int odd = 0;

                ushort b;

                FileStream ts = new FileStream(URR, FileMode.Open);
            
                Int64  len = ts.Length;

                byte[] bytes = new byte[len];
                ts.Read(bytes, 0, (int)len);
                ts.Close();

                for (int i = 0; i < len; i++)
                {
                    col = (i / 2);
                    odd = i % 2;
                    b = bytes[i];
                    // An even byte overwrites the column with the low byte, and the following odd
                    // byte adds the high byte shifted left by 8, so the order matters. For
                    // example, 0x34 then 0x12 gives 0x34 + 0x1200 = 0x1234.
                    REG.UR[pid, col] = (odd == 0) ? b : (ushort)(REG.UR[pid, col] +(b << 8));

                }
            }
        }

        public void WBIN(string path, byte[] dat)
        {
            // FileMode.Create truncates an existing file, so afterwards the file holds exactly
            // dat.
            FileStream ts = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);

            BinaryWriter bw = new BinaryWriter(ts);
            bw.Write(dat);
            bw.Close();

            ts.Close();
        }

        public byte[] RBIN(string path)
        {
            FileStream ts = new FileStream(path, FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(ts);
            // Reads the whole file in one call.
            byte[] dat = br.ReadBytes((int)ts.Length);
            br.Close();

            ts.Close();

            return dat;
        }
        #region 2016-03-15

        /// <summary>
        /// Turns a scaled integer into the IEEE-754 bit pattern of the same value as a float.
        /// UuValue renders val as a signed 32-bit decimal with dec decimals, the text is parsed to
        /// float, and its four bytes are reassembled. For example, val 1234 with dec 2 gives
        /// "12.34", then 12.34f, and returns the int that holds that float's bits.
        /// </summary>
        public int FloatFormatInt32(ulong val,uint dec) {

            float f =Convert.ToSingle(UuValue(val, dec, "INT32"));

            byte[] b = BitConverter.GetBytes(f);

            // b[3] becomes the top byte, the same as reading the four bytes little-endian.
            return ((((((b[3] << 8)) + b[2]) << 8) + b[1]) << 8) + b[0];
        }
        
        public int Int32FormatFloat(ulong val, uint dec)
        {

            // Inverse of FloatFormatInt32: the low 32 bits of val are read as a float, rounded to
            // dec decimals as text, then scaled by 10^dec and rounded. For example, the bits of
            // 12.34f with dec 2 give "12.34", then 1234.
            return Convert.ToInt32(Math.Round(Convert.ToSingle(UuValue(val, dec, "F32")) * Math.Pow(10, dec)));
        
        }

        /// <summary>
        /// Renders a raw register value as text with dec implied decimals. Integer types split the
        /// absolute value into the quotient and remainder of 10^dec and pad the fraction to dec
        /// digits. For example, INT16 0xFB2E (-1234) with dec 2 gives "-12.34", and UINT16 5 with
        /// dec 2 gives "0.05". Each type uses only its own low 16 or 32 bits, and an unknown type
        /// gives "".
        /// </summary>
        public string UuValue(ulong Val, uint dec, string type) {
            string ss = "";

            if (type == "INT16")
            {
                ss = ((short)Val) > -1 ? "" : "-";

                ss += ((ushort)(Math.Abs(((short)Val)) / Math.Pow(10, dec))).ToString().PadLeft(1, '0');
                ss += dec > 0 ? "." + ((ushort)Math.Abs(((short)Val)) % Math.Pow(10, dec)).ToString().PadLeft((int)dec, '0') : "";
                return ss;
            }
            // Bit and BIT are rendered like UINT16.
            if (type == "UINT16" || type == "Bit" || type == "BIT")
            {
                ss = ((ushort)(Math.Abs((ushort)Val) / Math.Pow(10, dec))).ToString().PadLeft(1, '0');
                ss += dec > 0 ? "." + ((ushort)Math.Abs((ushort)Val) % Math.Pow(10, dec)).ToString().PadLeft((int)dec, '0') : "";
                return ss;
            }

            if (type == "INT32")
            {
                ss = ((int)Val) > -1 ? "" : "-";

                ss += ((uint)(Math.Abs(((int)Val)) / Math.Pow(10, dec))).ToString().PadLeft(1, '0');
                ss += dec > 0 ? "." + ((uint)Math.Abs(((int)Val)) % Math.Pow(10, dec)).ToString().PadLeft((int)dec, '0') : "";
                return ss;
            }

            if (type == "UINT32")
            {
                ss = ((uint)(Math.Abs((uint)Val) / Math.Pow(10, dec))).ToString().PadLeft(1, '0');
                ss += dec > 0 ? "." + ((uint)Math.Abs((uint)Val) % Math.Pow(10, dec)).ToString().PadLeft((int)dec, '0') : "";
                return ss;
            }

            if (type == "F32")
            {
                // F32 reads the low 32 bits, least significant byte first, as a float and formats
                // it with dec decimals ("f2" for dec 2).
                ss = (BitConverter.ToSingle(new byte[] { (byte)((Val >> 0) & 0xff), (byte)((Val >> 8) & 0xff), (byte)((Val >> 16) & 0xff), (byte)((Val >> 24) & 0xff) }, 0)).ToString("f" + dec);
                return ss;
            }

            return ss;
        }
        /// <summary>
        /// Clamps a value already read from Addr: above IN_Max writes IN_Max back, below IN_Min
        /// writes IN_Min, and inside the range nothing is written. Each type compares its own cast
        /// of Val, so INT16 0xFFFF counts as -1. Negative limits are sent as their two's-complement
        /// pattern, for example -5 as 0xFFFB for INT16. Other types, F32 among them, are left
        /// untouched.
        /// </summary>
        public void IFVMaxMin(int pid, string Addr, ulong Val, long IN_Max, long IN_Min, string type)
        {
            if (type == "UINT16")
            {
                if ((ushort)Val > IN_Max)
                {
                    REG.SEND_WDs(pid, Addr, new ushort[] { (ushort)IN_Max });
                }
                else
                {
                    if ((ushort)Val < IN_Min)
                    {
                        REG.SEND_WDs(pid, Addr, new ushort[] {(ushort)IN_Min});

                    }
                }
            }
            if (type == "INT16")
            {

                if ((short)Val > IN_Max)
                {
                    REG.SEND_WDs(pid, Addr, new ushort[] { (ushort)IN_Max });
                }
                else
                {
                    if ((short)Val < IN_Min)
                    {
                        REG.SEND_WDs(pid, Addr, new ushort[] { (ushort)IN_Min });
                    }
                }
            }
            if (type == "UINT32")
            {
                if ((uint)Val > IN_Max)
                {
                    // The 32-bit types are sent as one double word through SEND_DWord.
                    REG.SEND_DWord(pid, Addr, (uint)IN_Max);
                }
                else
                {
                    if ((uint)Val < IN_Min)
                    {
                        REG.SEND_DWord(pid, Addr, (uint)IN_Min);
                    }
                }
            }
            if (type == "INT32")
            {
                if ((int)Val > IN_Max)
                {
                    REG.SEND_DWord(pid, Addr, (uint)IN_Max);
                }
                else
                {
                    if ((int)Val < IN_Min)
                    {
                        REG.SEND_DWord(pid, Addr, (uint)IN_Min);
                    }
                }
            }
        }
        #endregion

        public void WErrTxt(string str) {
            // One log file per day under SYSERR, named by the yyMMdd of local time.
            WriteTxt(str, Application.StartupPath + "/SYSERR/" + DateTime.Now.ToLocalTime().ToString("yyMMdd") + ".TXT");
        }

        public void WriteTxt(string str, string URL)
        {
            // The text is UTF-8, and each entry ends with CRLF.
            byte[] data = UTF8Encoding.UTF8.GetBytes(str + "\r\n");
            // Any failure, such as a missing directory, is dropped without notice.
            try
            {


                // OpenWrite creates a missing file but does not truncate it, so moving Position to
                // the end appends.
                FileStream stream = File.OpenWrite(URL);
                stream.Position = stream.Length;
                stream.Write(data, 0, data.Length);

                stream.Close();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Static, so the UserData directory check runs once per process.
        /// </summary>
        public static bool IsUserData = false;
        public void IsUData()
        {
            if (!IsUserData) {
                string UPath = Application.StartupPath + "/UDTA/UserData"; 

                 if (!Directory.Exists(UPath))
                {

                    Directory.CreateDirectory(UPath); 
                }
                IsUserData = true;
            }

        }

        public string RUData(string I)
        {

            IsUData();
            string FILE = Application.StartupPath + "/UDTA/UserData/" + I + ".txt";
            if (File.Exists(FILE))
            {
                try
                {
                    return File.ReadAllText(FILE);
                }
                catch (Exception ERR)
                {
                    MessageBox.Show(ERR.ToString()); 
                }
            }

            return "";
        }

        /// <summary>
        /// Same as RUData, but for any path.
        /// </summary>
        public string RFile(string url)
        {
  
            if (File.Exists(url))
            {
                try
                {
                    return File.ReadAllText(url); 
                }
                catch (Exception ERR)
                {
                    MessageBox.Show(ERR.ToString());
                }
            }

            return "";
        }



        public double  RUData2Double(string I)
        {

            IsUData();
            double dd=0;
            // Missing, empty or unparsable values give 0, because TryParse sets dd to 0 on
            // failure; parsing uses the current culture.
            double.TryParse(RUData(I),out dd);

            return dd;
        }

        /// <summary>
        /// Overwrites the key file with UTF-8 text. Unlike WFile, this method does not catch
        /// exceptions.
        /// </summary>
        public void WUData(string I, string V)
        {
            IsUData();
            File.WriteAllText(Application.StartupPath + "/UDTA/UserData/" + I + ".txt", V ,UTF8Encoding.UTF8);

        }

        public void WFile(string url, string V)
        {
            try
            {
                File.WriteAllText(url, V, UTF8Encoding.UTF8); 
            }
            catch (Exception ERR) {
                MessageBox.Show(ERR.ToString());
            }
        }

       

      /// <summary>
      /// Picks a state index for Value and applies that entry's colors and text to CTR. With
      /// neither switch mode set, Value itself is the index. A null table or an index outside 状态文本
      /// leaves CTR unchanged, and any exception is swallowed.
      /// </summary>
      public void TxtShow(Control CTR, Employee CLS,ulong Value) {

          try {
              ulong ID = Value;
              if (CLS.状态切换条件 == Employee.STSW.按范围值切换状态)
              {  ID=GET_ST_VAL(CLS.状态文本, Value, CLS.默认状态文本ID, false);
              }
              if (CLS.状态切换条件 == Employee.STSW.按指定值切换状态)
              {
                  ID=GET_ST_VAL(CLS.状态文本, Value, CLS.默认状态文本ID, true);
              }


              if (CLS.状态文本 != null && CLS.状态文本.Length > (int)ID)
              {
                  CTR.ForeColor = CLS.状态文本[ID].TxtColor;
                  CTR.BackColor = CLS.状态文本[ID].BkColor;
                  CTR.Text = RTxtShow(CLS, ID);
              }

          }
          catch {
          }
              
      }

      /// <summary>
      /// Returns the index of the last matching entry, or dfval when none matches. Exact mode
      /// compares Value with MinVal only; range mode checks MinVal &lt;= Value &lt;= MaxVal, both
      /// ends included. For example, ranges [0,10] and [5,20] with Value 7 give 1, since later
      /// matches win; Value 30 gives dfval.
      /// </summary>
      public ulong  GET_ST_VAL(ST_SW_IF[] 状态值范围, ulong Value, ulong dfval, bool IsEqual)
      {
          ulong QS = dfval;
          if (状态值范围 != null)
          {
              for (uint ii = 0; ii < 状态值范围.Length; ii++)
              {
                  if (IsEqual)
                  {
                      if (Value == 状态值范围[ii].MinVal)
                      {
                          QS = ii;
                      }
                  }
                  else
                  {
                      if (Value >= 状态值范围[ii].MinVal && Value <= 状态值范围[ii].MaxVal)
                      {
                          QS = ii;
                      }
                  }
              }
          }

          return QS;
      }

      /// <summary>
      /// Picks the text column for the current Language, 0 to 7; any other language gives "". An
      /// index out of range shows the exception and returns "".
      /// </summary>
      public string  RTxtShow(Employee CLS, ulong Value)
      {
          string str="";

          try
          {
              if (Value >= 0)
              {
                  switch (Language)
                  {

                      case 0://CH
                          str = CLS.状态文本[(uint)Value].Txt0;
                          break;
                      case 1://EN
                          str = CLS.状态文本[(uint)Value].Txt1;
                          break;
                      case 2:
                          str = CLS.状态文本[(uint)Value].Txt2;
                          break;
                      case 3:
                          str = CLS.状态文本[(uint)Value].Txt3;
                          break;
                      case 4:
                          str = CLS.状态文本[(uint)Value].Txt4;
                          break;
                      case 5:
                          str = CLS.状态文本[(uint)Value].Txt5;
                          break;
                      case 6:
                          str = CLS.状态文本[(uint)Value].Txt6;
                          break;
                      case 7:
                          str = CLS.状态文本[(uint)Value].Txt7;
                          break;

                  }
              }
          }
          catch (Exception ERR) {
              MessageBox.Show(ERR.ToString());
          }
          return str;
      }


       public static string GetAddrWordPrefix(string Txt ){

           string prefix = "DT";

           switch (Txt)
           { 
               case "I":
                   prefix = "WX";
                   break;
               case "Q":
                   prefix = "WY";
                   break;
               case "M":
                   prefix = "WR";
                   break;
               case "V":
                   prefix = "DT";
                   break;
        
           }


           return prefix;

        
       }
       public static string GetAddrBitPrefix(string Txt)
       {

           string prefix = "R";

           switch (Txt)
           {
               case "I":
                   prefix = "X";
                   break;
               case "Q":
                   prefix = "Y";
                   break;
               case "M":
                   prefix = "R";
                   break;

           }


           return prefix;


       }

       /// <summary>
       /// Decides, per driver name in PControl.PNA[pid], whether ADDR is a word address rather than
       /// a bit address. The checks run in order. KEYENCE, OMRON and ANY_MODBUS return at once,
       /// while the other matches only set val, so a later matching check overrides an earlier one.
       /// A driver name that matches none of the checks gives false.
       /// </summary>
       public bool IsWordAddr(int pid, string ADDR)
       {

           // OPC, CIP and MQTT addresses are always treated as words.
           if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OPC" ,"CIP", "MQTT" }))
           {
              
               return true;
           }

           bool val = false;

           // A U address without a dot is a word exactly when the rest parses as an integer, such
           // as U12 but not U12A; this is decided before any driver check.
           if (ADDR.Substring(0, 1) == "U" && ADDR.Split(new char[] { '.' }).Length == 1)
           {
               int n;


               return int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out n);


           }

           if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
           {


               // PANASONIC: any U, W or DT prefix is a word.
               val = ADDR.Substring(0, 1) == "U" || ADDR.Substring(0, 1) == "W" || ADDR.Substring(0, 2) == "DT";

           }
           if (PControl.PNA[pid].IndexOf("SIEMENS_MODBUS") > -1)
           {
               // A "." as the second-to-last character marks a bit address such as M10.3, which is
               // therefore not a word.
               val = (ADDR.Substring(0, 1) == "U" || ADDR.Substring(0, 1) == "V" || ADDR.Substring(0, 1) == "I" || ADDR.Substring(0, 1) == "Q" || ADDR.Substring(0, 1) == "M" ) && ADDR.Substring(ADDR.Length - 2, 1) != ".";


           }
           if (PControl.PNA[pid] == "SIEMENS_S7")
           {
               val = (ADDR.Substring(0, 1) == "U"  || ADDR.Substring(0, 1) == "I" || ADDR.Substring(0, 1) == "Q" || ADDR.Substring(0, 1) == "M") && ADDR.Substring(ADDR.Length - 2, 1) != ".";
              
               // DB addresses: one dot (DB1.20) is a word, two dots (DB1.20.3) a bit.
               if (ADDR.Substring(0, 2) == "DB") {
                   val = ADDR.Split(new char[]{'.'}).Length == 2;
               }
           }
           if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
           {
               // KEYENCE, like OMRON below, treats an address as a word exactly when it has no
               // dot.
               if (ADDR.Split(new char[] { '.' }).Length != 1)
               {
                   return false;
               }
               else {
                   return true;
               }
           }
           if (PControl.PNA[pid].IndexOf("OMRON") > -1)
           {
               if (ADDR.Split(new char[] { '.' }).Length != 1)
               {
                   return false;
               }
               else
               {
                   return true;
               }
           }
           if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "MC_QNA_3E", "MC_QNA_1E", "FX" }))
           {
               val = (ADDR.Substring(0, 1) == "U" || ADDR.Substring(0, 1) == "D" || ADDR.Substring(0, 1) == "X" || ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "M") && ADDR.Substring(ADDR.Length - 2, 1) != ".";


           }
           if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
           {
               return true;
           }


           return val;
       }

       /// <summary>
       /// Alarm rows loaded by ErrLOAD; column 0 holds the PLC number, and column 1 is replaced by
       /// the address resolved through VAR.GADDR.
       /// </summary>
       public static DataTable ErrTable = new DataTable();
       /// <summary>
       /// When not empty, used instead of the default workbook DATA\报警.xls.
       /// </summary>
       public static string AlarmPath = "";
       /// <summary>
       /// Set after every ErrLOAD call, whether it succeeded or not.
       /// </summary>
       public static bool IS_ERR_LOAD = false;

       /// <summary>
       /// Loads the alarm sheet for enabled PLCs and returns their word addresses as a
       /// ';'-separated poll list, such as "0:DT00100;0:DT00101;". Returns "" when the workbook or
       /// OLE DB is missing, or when loading fails.
       /// </summary>
       public string ErrLOAD() {

           string ADDRS = "";
           try
           {
               string WHERE = "";
               //load from excle

               for (int ii = 0; ii < CONFIG.MOD_IP_PORT_COM.Length; ii++)
               {
                   // PLC_OFF 0 means enabled, so PLC_OFF {0,1,0} gives " WHERE PLC IN(0,2)". With
                   // no PLC enabled no filter is added, and every row is loaded.
                   if (CONFIG.PLC_OFF[ii] == 0)
                   {
                       WHERE += ((WHERE.Length > 0) ? "," : "") + ii;
                   }
               }

               if (WHERE.Length > 0)
               {
                   WHERE = " WHERE PLC IN(" + WHERE + ")";
               }



               string PATH = (AlarmPath.Length > 0) ? AlarmPath : Application.StartupPath + "\\DATA\\报警.xls";


               if (File.Exists(PATH) && CONFIG.HasOleDb())
               {

                   OleDbDataAdapter da = new OleDbDataAdapter();
                   // The connection string begins with the provider part from CONFIG.Is64Str and
                   // opens the workbook as Excel 8.0.
                   using (OleDbConnection conn = new OleDbConnection(CONFIG.Is64Str() + "Data Source=" + PATH + ";Extended Properties=Excel 8.0;"))
                   {
                   conn.Open();
                   OleDbCommand cmd = new OleDbCommand("SELECT * FROM [报警列表$]" + WHERE, conn);
                   da.SelectCommand = cmd;

               
                   // Cleared first, so a reload replaces the rows instead of adding to them.
                   ErrTable.Clear();

                   da.Fill(ErrTable);
                   conn.Close();
                   }

                   if (ErrTable != null)
                   {
                       int n = 0;
                       string s = "";
                       // {PLC, 类型, 地址} of each alarm, for the poll list of SendTxtAdd.
                       string[,] addr = new string[ErrTable.Rows.Count, 3];

                       for (int ii = 0; ii < ErrTable.Rows.Count; ii++)
                       {

                           // A non-numeric PLC cell gives 0, because TryParse sets n to 0.
                           int.TryParse(ErrTable.Rows[ii][0].ToString(), out n);

                           s = ErrTable.Rows[ii][1].ToString();




                           ErrTable.Rows[ii][1] = new VAR().GADDR(n, s);
                           // The type column is left empty, so ArrayAddr2Txt takes two registers
                           // for each DT or W address.
                           addr[ii, 0] = n.ToString(); addr[ii, 1] = ""; addr[ii, 2] = ErrTable.Rows[ii][1].ToString();

                       }
                       // Commas become semicolons, so the list is ';'-separated and ends with a
                       // ';'.
                       ADDRS = ArrayAddr2Txt(addr).Replace(',', ';');
                   }
               }

           }
           catch (Exception ERR)
           {

               MessageBox.Show(ERR.ToString(), "string ErrLOAD()");

           }

           IS_ERR_LOAD = true;
           return ADDRS;
        }
       /// <summary>
       /// 用于栽入报警寄存器
       /// </summary>
       /// <param name="addr"></param>
       /// <returns></returns>
       public string ArrayAddr2Txt(string[,] addr) {

           // Each input row is {PLC, type, address}, and each output item is "PLC:prefix+number"
           // followed by a comma. Empty and UR addresses are skipped.
           try
           {
               string ss = "";

               for (int ii = 0; ii < addr.GetLength(0); ii++)
               {

                   string addre = addr[ii, 2];
                   string type = addr[ii, 1];
                   string plc = addr[ii, 0] + ":";
                   if (addre != "" && addre.Substring(0, 2) != "UR")
                   {
                       // DT and W addresses are taken as word addresses: the first two characters
                       // are the prefix and the rest is the number, padded to 5 digits for DT and
                       // 4 for W. 16-bit types take one register and all others two. For example,
                       // "DT100" on PLC 0 with type "" gives "0:DT00100,0:DT00101,".
                       int isdt = (addre.Substring(0, 2) == "DT" || addre.Substring(0, 1) == "W") ? 1 : 0;

                       int LEN = ((isdt == 0) ? addre.Length - 1 : addre.Length - 2);
                       int ZE = (addre.Substring(0, 2) == "DT") ? 5 : 4;

                       if (isdt != 0)
                       {

                           ushort Start = Convert.ToUInt16(addre.Substring(2, LEN));


                           for (int jj = 0; jj < ((type == "UINT16" || type == "INT16") ? 1 : 2); jj++)
                           {
                               ss += plc + addre.Substring(0, 2) + (Start + jj).ToString().PadLeft(ZE, '0') + ",";

                           }

                       }
                       else
                       {

                           if (addre.Substring(0, 1) == "D" && !new REG().IN(addre.Substring(1, 1), new string[] { "T", "B" }))
                           {
                               ss += plc + "DT" + (addre.Substring(1, addre.Length - 2)).ToString().PadLeft(5, '0') + ",";

                           }
                           else
                           {
                               // The last character is dropped and W is put in front, giving the
                               // word that holds the bit. For example, "R100A" gives "WR0100".
                               ss += plc + "W" + (addre.Substring(0, 1)) + (addre.Substring(1, LEN - 1)).PadLeft(ZE, '0') + ",";
                           }
                       }

                   }

               }

               return ss;
           }
           catch (Exception ERR) {
               // One malformed number ends the whole list: the exception is shown and "" is
               // returned.
               MessageBox.Show(ERR.ToString(), "string ArrayAddr2Tx()");
           }
           return "";
        }

       /// <summary>
       /// Requests a read of a SIEMENS_S7 address through REG.SEND_RDs. Other drivers, empty and UR
       /// addresses, and a pid beyond PControl.PNA do nothing.
       /// </summary>
       public static void  ReadReg(int pid,string ADDR ,string DType)
       {
           //读取地址变量


           if (PControl.PNA.Length > pid  &&   PControl.PNA[pid].IndexOf("SIEMENS_S7") > -1 && ADDR != "" && ADDR.Substring(0, 2) != "UR")
           {
                // 32-bit types and F32 need two words.
                int LG = (DType == "UINT32" || DType == "INT32" || DType == "F32") ? 2 : 1;

                string[] ADS = ADDR.Split(new char[] { '.' });

                // The bit part is dropped: M10.3 becomes M10, and DB1.20.3 becomes DB1.20, keeping
                // the DB number.
                int PD = ADDR.Substring(0, 2) == "DB" ? 2 : 1;
                string SADDR = ADS[0];

                if (PD == 2 && ADS.Length > 1)
                {
                   SADDR += "." + ADS[1];
                }


                REG.SEND_RDs(pid,SADDR, LG);
            }
       
       }

       

       /// <summary>
       /// True for addresses of the form U plus a number that fits a ushort (U12), or that form
       /// plus a dot and one character accepted by MARP.Is16Hex (U12.F). Addresses shorter than 2
       /// characters, or U70000, give false.
       /// </summary>
       public bool  ISU(string ADDR)
       {


           if (ADDR.Length < 2)
           {
               return false;
           }
           if (ADDR.Substring(0, 1) == "U")
           {
               ushort N = 0;

               bool ISBIT = ADDR.Substring(ADDR.Length - 2, 1) == ".";

               if (ISBIT)
               {

                   if (ADDR.Length > 3 && ushort.TryParse((ADDR.Substring(1, ADDR.Length - 3)), out N) && new MARP().Is16Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                   {
                       return true;
                   }
               }
               else
               {

                   if (ADDR.Length > 1 && ushort.TryParse((ADDR.Substring(1, ADDR.Length - 1)), out N))
                   {

                       return true;
                   }
               }


           }


           return false;
       }

    } 
}
