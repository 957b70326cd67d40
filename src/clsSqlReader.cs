/*
 * Wraps one OLE DB connection to a database file and gives the drawing program one method per
 * query or update it needs. OpenDB must succeed first, because every read goes through DoQuery and
 * every write through DoExec, and both return false while no connection is held. Reads pass their
 * rows back through a clsRecords object and return its ResultTable. Writes return success as a
 * bool and leave the affected row count in m_intAffectLine. DoExec failures are counted and
 * recorded by ErrorHappened, which can show a message box, and the write methods also catch
 * exceptions and return false.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Threading;  //引用

namespace myDataBase
{
	public class clsSqlReader
	{
        #region 局部变量
        /// <summary>
        /// Null before OpenDB and after a successful CloseDB; DoQuery and DoExec check it before
        /// running any SQL.
        /// </summary>
        private OleDbConnection m_cn;//连接
        /// <summary>
        /// Holds the path from the most recent OpenDB call, even if that open attempt failed.
        /// </summary>
        private string m_strDataBaseFileName;
		/// <summary>
		/// When not null, DoExec attaches it to each command and ErrorHappened skips the message
		/// box.
		/// </summary>
		private OleDbTransaction m_Trans = null;
		/// <summary>
		/// Row count from the last ExecuteNonQuery that succeeded in DoExec; a command that throws
		/// leaves the previous value in place.
		/// </summary>
		private int m_intAffectLine;
		/// <summary>
		/// Rises by one per DoExec failure; the first rise is what captures m_strFirstErrorMsg.
		/// </summary>
		private int m_intErrorCount = 0;
		/// <summary>
		/// Message of the first failure on this instance; later failures never overwrite it.
		/// </summary>
		private string m_strFirstErrorMsg;
		/// <summary>
		/// Overwritten on every failure, so it holds the most recent message.
		/// </summary>
		private string m_strLastErrorMsg;
		/// <summary>
		/// Defaults to false, so failures stay silent until ShowErrorMessage is set to true.
		/// </summary>
		private bool m_blnShowErrorMessage;

		#endregion
        #region 构造，析构函数
        public clsSqlReader()
		{
		}
		/// <summary>
		/// Finalizer closes the connection if the caller never did; when m_cn is already null, the
		/// exception CloseDB raises is absorbed by its empty catch.
		/// </summary>
		~clsSqlReader()
		{
			this.CloseDB();
		}
		#endregion
        #region 外部属性
        public bool IsOpen //是否打开了数据库
        {
            get
            {
                try
                {
                    // Reading State on a null m_cn throws, and the catch turns that into false, so
                    // this reports not open before OpenDB and after CloseDB.
                    return m_cn.State == ConnectionState.Open;
                }
                catch
                {
                    return false;
                }
            }
        }
        #endregion
        #region 外部方法
        #region 连接数据库
        /// <summary>
        /// Fills the bracketed placeholders in the template with the file, user and password, then
        /// opens the connection. If Open throws, this returns false and m_cn still holds the
        /// unopened connection object. The exception text is discarded, so callers only learn that
        /// opening failed.
        /// </summary>
        public bool OpenDB(string strFile, string strUser, string strPassword)
        {
            //打开数据库文件
            if (m_cn != null)  //先关闭以前的数据，才能重新打开
            {
                // Opening again replaces the connection, so the earlier one is closed and disposed
                // first.
                this.CloseDB();
            }
            m_strDataBaseFileName = strFile;
            m_cn = new OleDbConnection();
            // Template with square-bracket placeholders; Share Deny None means other openers are
            // not shut out of the file while this connection is open.
            string strAccessConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;"
                                       + "Data Source=[FileName];"
                                       + "User ID=[User];"
                                       + "Jet OLEDB:Database Password=[Pwd];"
                                       + "Mode=Share Deny None;"
                                       + "Jet OLEDB:Engine Type=5;"
                                       + "Jet OLEDB:Database Locking Mode=1;"
                                       + "Jet OLEDB:Global Partial Bulk Ops=2;"
                                       + "Jet OLEDB:Global Bulk Transactions=1;"
                                       + "Jet OLEDB:Create System Database=False;"
                                       + "Jet OLEDB:Encrypt Database=False;"
                                       + "Jet OLEDB:Don't Copy Locale on Compact=False;"
                                       + "Jet OLEDB:Compact Without Replica Repair=False;"
                                       + "Jet OLEDB:SFP=False";
            // An empty user name falls back to Admin. A null one reaches Replace, which removes
            // the placeholder and leaves User ID empty.
            if (strUser == "")
            { strUser = "Admin"; }
            // Plain text substitution; each placeholder occurs once in the template, so each
            // Replace changes exactly one spot.
            strAccessConnection = strAccessConnection.Replace("[FileName]", strFile);
            strAccessConnection = strAccessConnection.Replace("[User]", strUser);
            strAccessConnection = strAccessConnection.Replace("[Pwd]", strPassword);
            m_cn.ConnectionString = strAccessConnection;
            try
            {
                m_cn.Open();
            }
            catch (Exception ex)
            {
                ex.ToString(); //这句话没啥用，只是简单应付下编译警告
                return false;
            }
            return true;
        }
        //关闭数据库
        public void CloseDB()
        {
            // Every step is inside the try. With no connection (m_cn null), Close throws and the
            // error is ignored. If Close itself throws on a real connection, Dispose and the reset
            // to null are skipped.
            try
            {
                m_cn.Close();
                m_cn.Dispose();
                m_cn = null;
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// 插入一个记录到抽奖人数中
        /// </summary>
        public bool InsertOneDrawResult(int DrawNum, string DrawName, string GetDrawUserName)
        {
            try
            {
                string strSQL = null;
                strSQL = "insert into draw_result(DrawNum,DrawName, GetDrawUserName) values (?,?,?)";

                // Values bind to the three ? markers by position, so the argument order must match
                // the column list.
                return DoExec(strSQL, DrawNum, DrawName, GetDrawUserName);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 新增一条抽奖记录
        /// </summary>
        public bool InsertPrizeWinning(string DrawName)
        {
            bool bResult = false;
            try
            {
                string strSQL;
                strSQL = "INSERT INTO PrizeWinning(DrawName) VALUES(?)";

                bResult = DoExec(strSQL, DrawName);
            }
            catch (Exception)
            {
                bResult = false;
            }
            return bResult;
        }
        #region 操作数据库
        //查询抽奖结果
        public DataTable ExcuteDrawResult()
        {
            clsRecords rec = new clsRecords();
            string sql = "select * from draw_result";
            this.DoQuery(sql, rec);
            // rec was created just above and cannot be null, so this always returns
            // rec.ResultTable, whatever DoQuery returned.
            if (rec != null)
                return rec.ResultTable;
            return null;

        }
        #endregion
        //查询抽奖总信息
        public DataTable ExcuteDraw_List()
        {
            clsRecords rec = new clsRecords();
            // Reads the same table as SelectListDrawInfo: every row of list_draw.
            string sql = "select * from list_draw";
            this.DoQuery(sql, rec);
            if (rec != null)
                return rec.ResultTable;
            return null;
        }
        public bool ImportListDrawUserName(string strDrawName)
        {
            bool result = true;
            try
            {
                string strSQL = null;
                strSQL = "insert into listDrawUserName(user_name) values (?)";
                // ToString on a string returns the same text but throws when strDrawName is null,
                // and the catch turns that into false.
                result = DoExec(strSQL, strDrawName.ToString());
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 清空所有需要参与抽奖的名单
        /// </summary>
        public bool DellistDrawUserName()
        {
            bool result = true;
            try
            {
                string strSQL = null;
                // No WHERE clause, so every row of listDrawUserName is removed.
                strSQL = "delete from listDrawUserName";

                result = DoExec(strSQL);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        public DataTable SelectListDrawUserName()
        {
            clsRecords rec = new clsRecords();
            string sql = "select * from listDrawUserName";
            this.DoQuery(sql, rec);
            if (rec != null)
                return rec.ResultTable;
            return null;
        }
        /// <summary>
        /// 查询抽奖人数设置表
        /// </summary>
        public DataTable SelectListDrawInfo()
        {
            clsRecords rec = new clsRecords();
            string sql = "select * from list_draw";
            this.DoQuery(sql, rec);
            if (rec != null)
                return rec.ResultTable;
            return null;
        }
        public bool ClearList_Draw()
        {
            bool bResult = true;
            try
            {
                string strSQL = null;
                // SaveAll_list_draw only inserts, so replacing the draw list means clearing it
                // with this first.
                strSQL = "delete from list_draw";

                bResult = DoExec(strSQL);
            }
            catch (Exception)
            {
                bResult = false;
            }
            return bResult;
        }
        public bool SaveAll_list_draw(int nIndex,
                                        string strDrawName,
                                        string DrawName_Font, string DrawName_Color,
                                        int nDrawCount, int ExtractCount,
                                        string strPrizeName,
                                        string PrizeName_Font, string PrizeName_Color)
        {
            try
            {
                string strSQL = null;
                // The column name index is bracketed so it is read as an identifier. The nine ?
                // markers take the nine arguments below in order.
                strSQL = "insert into list_draw([index],DrawName,DrawName_Font,DrawName_Color,DrawCount,ExtractCount,PrizeName,PrizeName_Font,PrizeName_Color) values(?,?,?,?,?,?,?,?, ?);";
                return DoExec(strSQL,
                       nIndex,
                       strDrawName,
                       DrawName_Font.ToString(),
                       DrawName_Color.ToString(),
                       nDrawCount,
                       ExtractCount,
                       strPrizeName,
                       PrizeName_Font.ToString(),
                       PrizeName_Color.ToString());
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 保存标题自定义设置引用(软件开始时显示的那个)
        /// </summary>
        public bool SaveMainTile(string strMainTitle, string strMainTitleFont, string strMainTileColor)
        {
            try
            {
                string strSQL = null;
                // TextFonColor holds one row per screen element, chosen by [index]. The methods in
                // this class write rows 1 to 6, using the same view_text, view_font, view_color,
                // view_pos and is_view columns.
                strSQL = "UPDATE TextFonColor set view_text=?,view_font=?,view_color=? WHERE [index]=1 ";
                return DoExec(strSQL, strMainTitle, strMainTitleFont, strMainTileColor);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 保存标题位置(软件开始时显示的那个)
        /// </summary>
        public bool SaveMainTile_Pos(string strMainTile_Pos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=1 ";
                return DoExec(strSQL, strMainTile_Pos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 保存副标题自定义设置引用(软件开始时显示的那个)
        /// </summary>
        public bool SaveSubTile(string strSubTile, string strSubTileFont, string strSubTileColor)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_text=?,view_font=? ,view_color=? WHERE [index]=2 ";
                return DoExec(strSQL, strSubTile, strSubTileFont, strSubTileColor);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 保存副标题位置(软件开始时显示的那个)
        /// </summary>
        public bool SaveSubTile_Pos(string strSubTile_Pos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=2 ";
                return DoExec(strSQL, strSubTile_Pos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更新中奖号码位置(后台显示的那部分内容【已抽奖次数】)
        /// </summary>
        public bool UpdateListWinnerPos(string strPos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=5 ";
                return DoExec(strSQL, strPos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更新后台中奖字体内容
        /// </summary>
        public bool UpdateListWinnerFont_Color(string strFont, string strColor)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_font=? ,view_color=? WHERE [index]=5 ";
                return DoExec(strSQL, strFont, strColor);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更新开始抽奖页面上的抽奖名称字体和颜色
        /// </summary>
        public bool UpdateDrawNameFontColor(string strFont, string strColor)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_font=? ,view_color=? WHERE [index]=3 ";
                return DoExec(strSQL, strFont, strColor);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更新开始抽奖页面上的抽奖名称位置
        /// </summary>
        public bool UpdateDrawNamePos(string strPos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=3 ";
                return DoExec(strSQL, strPos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 实时更新是否在开始抽奖页面上显示“抽奖名称”
        /// </summary>
        public bool UpdateDrawNameView(bool bIsView)
        {
            try
            {
                string strSQL = null;
                // The bool is not sent as a parameter. Its ToString text, True or False, is pasted
                // into the SQL as a literal, so true gives is_view=True WHERE [index]=3.
                strSQL = "UPDATE TextFonColor set is_view=<is_view> WHERE [index]=3 ";
                strSQL = strSQL.Replace("<is_view>", bIsView.ToString());
                return DoExec(strSQL);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 实时更新开始页面标题是否显示
        /// </summary>
        public bool UpdateMainTitleShow(bool bIsShow)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set is_view=<is_view> WHERE [index]=1 ";
                // Same literal substitution as UpdateDrawNameView, applied to row 1.
                strSQL = strSQL.Replace("<is_view>", bIsShow.ToString());
                return DoExec(strSQL);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 实时更新开始页面副标题是否显示
        /// </summary>
        public bool UpdateSubTitleShow(bool bIsShow)
        {
            try
            {
                string strSQL = null;
                // Same literal substitution, applied to row 2.
                strSQL = "UPDATE TextFonColor set is_view=<is_view> WHERE [index]=2";
                strSQL = strSQL.Replace("<is_view>", bIsShow.ToString());
                return DoExec(strSQL);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 抽奖赞助商名称的位置
        /// </summary>
        public bool UpdatePrizeNamePos(string strPos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=4 ";
                return DoExec(strSQL, strPos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更改抽奖赞助商的字体和颜色 
        /// </summary>
        public bool UpdatePrizeNameFontColor(string strFont, string strColor)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_font=? ,view_color=? WHERE [index]=4 ";
                return DoExec(strSQL, strFont, strColor);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 实时更新是否在开始抽奖页面上显示“抽奖赞助商”
        /// </summary>
        public bool UpdatePrizeNameView(bool bIsView)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set is_view=<is_view> WHERE [index]=4 ";
                // Same literal substitution, applied to row 4.
                strSQL = strSQL.Replace("<is_view>", bIsView.ToString());
                return DoExec(strSQL);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 更新开始抽奖按钮位置
        /// </summary>
        public bool UpdateBtnStartPos(string strPos)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE TextFonColor set view_pos=? WHERE [index]=6 ";
                return DoExec(strSQL, strPos);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 清除中奖结果表
        /// </summary>
        public bool ClearDraw_result()
        {
            bool bResult = true;
            try
            {
                string strSQL = null;
                // Deletes every stored drawing result; the other tables are left untouched.
                strSQL = "delete from draw_result";

                bResult = DoExec(strSQL);
            }
            catch (Exception)
            {
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// 查询文字、字体、颜色和位置设置表
        /// </summary>
        public DataTable GetAllTextFontColor()
        {
            clsRecords rec = new clsRecords();
            string sql = "select * from TextFonColor";
            this.DoQuery(sql, rec);
            if (rec != null)
                return rec.ResultTable;
            return null;
        }
        /// <summary>
        /// 查询图片位置表
        /// </summary>
        public DataTable GetAllImageInfo()
        {
            clsRecords rec = new clsRecords();
            string sql = "select * from ImageInfo";
            this.DoQuery(sql, rec);
            if (rec != null)
                return rec.ResultTable;
            return null;
        }
        /// <summary>
        /// 保存主菜单的背景
        /// </summary>
        public bool SaveMainBKImage(string strPath)
        {
            try
            {
                string strSQL = null;
                strSQL = "UPDATE ImageInfo set ImagePath=? WHERE [index]=1 ";
                // ToString throws on a null path, and the catch turns that into false.
                return DoExec(strSQL, strPath.ToString());
            }
            catch (Exception)
            {
            }
            return false;
        }
            
        
        #region 处理SQL语句的方法
        //对于返回数据集方式执行SQL语句--产生的数据是以DataTable形式保存的
        public bool DoQuery(string strSQL, clsRecords recRet)
        {
            DataTable TableRet;//返回值
            OleDbDataAdapter apt;
            OleDbCommand cmd;
            if (m_cn == null)
            {
                return false;
            }

            TableRet = new DataTable();
            apt = new OleDbDataAdapter();
            cmd = new OleDbCommand();
            cmd.Connection = this.m_cn;
            cmd.CommandText = strSQL;
            apt.SelectCommand = cmd;
            try
            {
                apt.SelectCommand.ExecuteNonQuery();
                // Fill runs the adapter's SelectCommand and loads all result rows into TableRet.
                apt.Fill(TableRet);
            }
            catch (Exception)
            {
                return false;
            }
            // Reached only after Fill succeeds, so recRet never receives the table from a failed
            // query.
            recRet.SetData(TableRet, strSQL);
            return true;
        }
        //对于没有返回数据的方式执行SQL语句 
        public bool DoExec(string strSQL)
        {
            // A one-argument call resolves to this overload, since an exact match beats the params
            // form; the empty array means no parameters are added.
            return DoExec(strSQL, new object[0]);
        }
        //对于没有返回数据的方式执行带参数的SQL语句（参数按 ? 的顺序传入）
        private bool DoExec(string strSQL, params object[] arrValues)
        {
            OleDbCommand cmd;
            if (m_cn == null)
            {
                return false;
            }

            cmd = new OleDbCommand();
            cmd.Connection = this.m_cn;
            cmd.CommandText = strSQL;
            if (arrValues != null)
            {
                foreach (object objValue in arrValues)
                    cmd.Parameters.AddWithValue("?", objValue ?? "");
            }
            // A command run on a connection with a pending local transaction must carry that
            // transaction, or ADO.NET rejects it.
            if (m_Trans != null)
                cmd.Transaction = m_Trans;
            try
            {
                m_intAffectLine = cmd.ExecuteNonQuery();
            }
            catch (Exception error)
            {
                // The failure is recorded rather than rethrown, so callers see only false.
                ErrorHappened("执行命令", error, strSQL);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Counts failures and keeps the first and latest exception messages. A message box showing
        /// the operation name, the message and the SQL appears only when ShowErrorMessage is true
        /// and no transaction is set. For example, a third failure raises the count to 3 and
        /// updates only m_strLastErrorMsg.
        /// </summary>
        private void ErrorHappened(string strName, Exception ex, string strSQL)
        {
            m_intErrorCount++;
            if (m_intErrorCount == 1)
                m_strFirstErrorMsg = ex.Message;
            m_strLastErrorMsg = ex.Message;
            if (m_Trans == null && ShowErrorMessage == true)
            {
                mdlMain.MsgBox(string.Concat(strName, "出错。\n", ex.Message, "\n", strSQL));
            }
        }

        #endregion
        #endregion 外部方法

        #region 外部属性
        /// <summary>
        /// Read by ErrorHappened to decide whether a failure is shown to the user.
        /// </summary>
        public bool ShowErrorMessage
        {
            get
            {
                return m_blnShowErrorMessage;
            }
            set
            {
                m_blnShowErrorMessage = value;
            }
        }
        /// <summary>
        /// Set before the open attempt, so it holds the path even when OpenDB returned false.
        /// </summary>
        public string DataBaseFileName
        {
            get
            {
                return m_strDataBaseFileName;
            }
        }
        #endregion
    }
}
