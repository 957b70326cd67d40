/*
 * Wraps one OleDb connection to an Access file or a SQL Server database and runs SQL text through
 * it. Query results go either into the caller's clsRecords or into this object's own inherited
 * result set. Open with OpenDB or OpenDBSqlServer first, because every query and command method
 * returns false while no connection exists. Commands join the current transaction when one is
 * open. Transactions nest by a counter, so only the outermost begin, commit or rollback reaches
 * the database. Failures are counted and their messages kept, and they are raised through
 * ErrorHappenedEvent only outside a transaction.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;

namespace myDataBase {

	public class clsDataBase : clsRecords {
		//
		// Constructor
		//
		public clsDataBase() {
			m_SR = null;
			m_blnShowErrorMessage = true;
			m_strDBType = "";
			// Zero means no transaction is open; BeginTrans, CommitTrans and RollTrans keep this
			// value as the nesting depth.
			m_nTransCount = 0;
		}

		// Destructor
		~clsDataBase() {
			Dispose();
		}

		public event ErrorHappenedDelegate ErrorHappenedEvent;

		public string DBType {
			get {
				return m_strDBType;
			}
		}

		public bool IsOpen {
			get {				
				try {
					// With no connection m_cn is null, so the read throws and the catch turns that
					// into false.
					return m_cn.State == ConnectionState.Open;
				} catch {
					return false;
				}
			}
		}

		public int AffectLine {
			get {
				return m_intAffectLine;
			}
		}

		public bool ShowErrorMessage {
			get {
				return m_blnShowErrorMessage;
			}
			set {
				m_blnShowErrorMessage = value;
			}
		}

		public string DataBaseFileName {
			get {
				return	m_strDataBaseFileName;
			}
		}


		#region Datebase process
		//--------------------------------------------------------
		// 功能： 打开Access数据库
		// 参数： 
		//	strFile: 数据库文件名
		//	strUser: 用户名
		//	strPassword: 密码
		// 返回：
		//  True: 成功
		//  False： 错误
		//--------------------------------------------------------
		public bool OpenDB (string strFile, string strUser, string strPassword) {
			// Any earlier connection is closed first, so one object holds at most one connection
			// at a time.
			if (m_cn != null) {
				CloseDB();
			}
			m_strDataBaseFileName = strFile;

			m_cn = new OleDbConnection();
			string strConn =
				"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=[FileName];" + 
				"User ID=[User];Jet OLEDB:Database Password=[Pwd];" + 
				"Mode=Share Deny None;Jet OLEDB:Engine Type=5;" + 
				"Jet OLEDB:Database Locking Mode=1;" + 
				"Jet OLEDB:Global Partial Bulk Ops=2;" + 
				"Jet OLEDB:Global Bulk Transactions=1;" + 
				"Jet OLEDB:Create System Database=False;" + 
				"Jet OLEDB:Encrypt Database=False;" + 
				"Jet OLEDB:Don't Copy Locale on Compact=False;" + 
				"Jet OLEDB:Compact Without Replica Repair=False;" + 
				"Jet OLEDB:SFP=False";

			// An empty user name becomes Admin before the placeholders in the template are
			// replaced.
			if (strUser == "") strUser = "Admin";
			strConn = strConn.Replace ("[FileName]", strFile);
			strConn = strConn.Replace ("[User]", strUser);
			strConn = strConn.Replace ("[Pwd]", strPassword);
			m_cn.ConnectionString = strConn;
			try {
				m_cn.Open();
			} catch (Exception ex) {
				ErrorHappened ("打开数据库", ex, "");
				return false;
			}
			// DBType is set only after a successful open; on failure the error is recorded and
			// DBType stays empty.
			m_strDBType = "Access";
			return true;
		}

		//--------------------------------------------------------
		// 功能： 打开一个Access数据库
		// 参数： 
		//	strFile: 数据库文件名
		// 返回：
		//  True: 成功
		//  False： 错误
		//--------------------------------------------------------
		public bool OpenDB (string strFile) {
			return OpenDB (strFile, "", "");
		}

		//--------------------------------------------------------
		// 功能： 打开一个Sql Server数据库
		// 参数： 
		//	strSvr: 服务器地址
		//	strUser: 用户名
		//  strPassword: 密码
		//  strDB: 数据库名
		// 返回：
		//  True: 成功
		//  False： 错误
		//--------------------------------------------------------
		public bool OpenDBSqlServer (string strSvr, string strUser, string strPassword, string strDB) {
			if (m_cn != null) {
				CloseDB();
			}
			m_cn = new OleDbConnection();
			string strConn = @"Provider=SQLOLEDB;Data Source=[Svr];User id=[User];" + 
				"Pwd=[Pwd];Initial Catalog=[DB];" + 
				((strUser == "") ? "Integrated Security=SSPI" : "");
			strConn = strConn.Replace ("[Svr]", strSvr);
			strConn = strConn.Replace ("[User]", strUser);
			strConn = strConn.Replace ("[Pwd]", strPassword);
			strConn = strConn.Replace ("[DB]", strDB);
			// For SQL Server, DataBaseFileName holds the whole filled-in connection string rather
			// than a file name.
			m_strDataBaseFileName = strConn;
			m_cn.ConnectionString = strConn;
			try {
				m_cn.Open();
			}
			catch (Exception ex) {
				ErrorHappened ("打开数据库", ex, "");
				return false;
			}
			m_strDBType = "Sql";
			return true;
		}

		//--------------------------------------------------------------------
		// 功能: 关闭数据库
		//--------------------------------------------------------------------
		public void CloseDB() {
			// With no connection the Close call throws and the empty catch swallows it, so CloseDB
			// can be called at any time; DBType is cleared either way.
			try {
				m_cn.Close();
				m_cn.Dispose();
				m_cn = null;
			}
			catch {
			}
			m_strDBType = "";
		}
		#endregion		

		#region Query processing

		public bool DoQuery () {
			return DoQuery (SqlText);
		}
		//------------------------------------------------------------------
		// 功能: 执行结构化查询, 该方法主要用于查询出若干条记录后继续批量操作
		//       数据库的场合. 如果仅仅是进行数据库表插入、修改(使用DoExec)等操作，
		//       而并不关心结果的话，则没必要使用本方法.
		// 参数: strSQL: 结构化查询语句(Sql)
		// 返回: true 成功；false 失败
		//------------------------------------------------------------------
		public bool DoQuery (string strSQL) {
			return DoQuery (strSQL, null);
		}

		//------------------------------------------------------------------
		// 功能: 执行结构化查询, 该方法主要用于查询出若干条记录后继续批量操作
		//       数据库的场合. 如果仅仅是进行数据库表插入、修改(使用DoExec)等操作，
		//       而并不关心结果的话，则没必要使用本方法.
		// 参数: strSQL: 结构化查询语句(Sql)
		// 返回: true 成功；false 失败
		//------------------------------------------------------------------
		public bool DoQuery (string strSQL, clsRecords recRet) {
			// Returns false without recording an error when no connection is open.
			if (m_cn == null) return false;
			DataTable dt = new DataTable();
			OleDbDataAdapter da = new OleDbDataAdapter();
			OleDbCommand cmd = new OleDbCommand();


			cmd.Connection = m_cn;
			cmd.CommandText = strSQL;
			da.SelectCommand = cmd;

			// OleDb requires a command on a connection with a pending transaction to carry that
			// transaction, so the shared one is attached here.
			if (m_Trans != null) { // Is Transaction??
				da.SelectCommand.Transaction = m_Trans;
			}

			try {
				// The statement is sent once through ExecuteNonQuery and then again by Fill, which
				// reads the rows into dt.
				da.SelectCommand.ExecuteNonQuery();
				da.Fill (dt);
			} catch (Exception ex) {
				ErrorHappened ("查询", ex, strSQL);
				return false;
			}
			// With no recRet the table replaces this object's own result set. SetData disposes the
			// previous table and sets the record pointer to 0, before the first row.
			if (recRet == null) {
				SetData (dt, strSQL);
			} else {
				recRet.SetData (dt, strSQL);
			}
			return true;
		}

		public bool DoQuery (clsRecords recRet) {
			return DoQuery (SqlText, recRet);
		}

		//---------------------------------------------------------------
		// 功能： 执行一个无返回值的结构化查询语言
		//         对于大量批量更新操作(delete)将要进行出错处理的时候，
		//         建议首先考虑启动事务，然后出错后回滚事务
		//         访问SqlServer的场合使用事务动作几乎没有影响，但是
		//         对Access数据库却很显著
		// 参数： strSQL: Sql语句
		// 返回： true: 成功；false: 失败
		//---------------------------------------------------------------
		public bool DoExec (string strSQL) {
			if (m_cn == null) return false;

			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = m_cn;
			cmd.CommandText = strSQL;

			if (m_Trans != null) { // Is Transaction??
				cmd.Transaction = m_Trans;
			}
			try {
				// AffectLine is updated only on success, so after a failure it still holds the
				// count from the previous command.
				m_intAffectLine = cmd.ExecuteNonQuery();
			} catch (Exception ex) {
				ErrorHappened ("执行命令", ex, strSQL);
				return false;
			}

			return true;
		}

		// 简易形式
		public bool DoExec () {
			return DoExec (SqlText);
		}

		public bool DoExec (string strSQL, bool IgnoreError) {
			if (m_cn == null) return false;

			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = m_cn;
			cmd.CommandText = strSQL;

			if (m_Trans != null) { // Is Transaction??
				cmd.Transaction = m_Trans;
			}
			try {
				m_intAffectLine = cmd.ExecuteNonQuery();
			} catch (Exception ex) {
				// With IgnoreError true a failure is neither counted nor reported, the method
				// still returns true, and AffectLine keeps its old value.
				if (IgnoreError == false) {
					ErrorHappened ("执行命令", ex, strSQL);
					return false;
				}
			}

			return true;
		}

		#endregion

		#region System.Ini
		// 功能：从系统参数文件中读取一个参数, 无需扩展名
		public string GetIniString (string strName) {
			string strSQL;
			clsRecords rec;
			string strSys = "";

			rec = new clsRecords();
			// The first selected column, paramvalue, is read, and VStr moves the pointer from 0 to
			// 1. An unknown name or a failed query leaves rec empty, so Eof is true and "" is
			// returned.
			strSQL = "select paramvalue from sysparam where paramname='" + QuoteValue (strName) + "'";
			DoQuery (strSQL, rec);
			if (!rec.Eof) {
				strSys = rec.VStr(1);
			}
			rec = null;
			return strSys;
		}

		public void SaveIniString (string strName, string strValue) {
			string strSQL;

			// Saving deletes any existing row for the name and inserts a fresh one. The two
			// commands run outside any new transaction, and their results are not checked.
			strSQL = "delete from sysparam where paramname='" + QuoteValue (strName) + "'";
			DoExec (strSQL);
			strSQL = "insert into sysparam (paramname,paramvalue) values ('<paramname>','<paramvalue>')";
			strSQL = strSQL.Replace ("<paramname>", QuoteValue (strName));
			strSQL = strSQL.Replace ("<paramvalue>", QuoteValue (strValue));
			DoExec (strSQL);
		}

		// 功能： 把字符串中的单引号转义，用于SQL字符串常量
		private static string QuoteValue (string strValue) {
			// Single quotes are doubled so the value stays inside one SQL string literal, e.g.
			// it's becomes it''s; null yields an empty string.
			if (strValue == null) return "";
			return strValue.Replace ("'", "''");
		}

		#endregion

		#region  库存流水号

		// 功能： 从库存中取一个新的流水号
		public int GetNewID (string strIDName) {
			clsRecords rec = new clsRecords();
			clsSQL sql = new clsSQL ();
			int intID;

			// The read and the update run in one transaction, which nests into any transaction the
			// caller already has open. Example: a stored idvalue of 41 is read, 42 is written back
			// and returned. An unknown name gets a new row and returns 1, and 0 is returned when
			// the read or the update fails.
			BeginTrans ();
			sql.SqlText = "select idvalue from pldataid where idname='<idname>'";
			sql.SetParam ("idname", strIDName);
			if (!DoQuery (sql.SqlText, rec)) {
				RollTrans ();
				return 0;
			}
			if (rec.RecordCount == 0) {
				AddPldataid (strIDName);
				intID = 1;
			}
			else {
				intID = rec.VInt (1);
				intID = intID + 1;
				// SqlInit replaces both the template and the working text, which is needed because
				// the earlier SetParam already consumed the <idname> tag.
				sql.SqlInit = "update pldataid set idvalue=<idvalue> where idname='<idname>'";
				sql.SetParam ("idvalue", intID.ToString());
				sql.SetParam ("idname", strIDName);
				if (!DoExec (sql.SqlText)) {
					RollTrans ();
					return 0;
				}
			}
			CommitTrans ();
			sql = null;
			return intID;
		}

		// 功能： 往pldata表中录入一个ID类型
		// 参数： strIdName: ID类型名
		// 返回： 无
		private void AddPldataid (string strIDName) {
			clsSQL sql = new clsSQL ();
			// The row is inserted with idvalue 1, matching the 1 that GetNewID returns for a new
			// name; the DoExec result is not checked.
			sql.SqlInit = "insert into pldataid(idvalue,idname) values (1,'<idname>')";
			sql.SetParam ("idname", strIDName);
			DoExec (sql.SqlText);
		}

		#endregion

		#region Transaction processing

		/// Transaction processing
		/// <summary>
		/// 功能： 启动事务
		///   一个事务没有完成之前，Access与Sql动作还是有区别的。
		///   Sql执行内容很独立。如果在一个事务内insert一个表，另外一个并发
		///   事务读取这个表内容，将得不到刚刚insert的内容。
		///   Access的话将能得到，因此在并发的场合下使用事务时Access建议使用MDB数据库文件方式
		///   操作大量数据的场合建议使用Access的MDB格式
		/// 参数： 无
		/// 返回: true：成功；false: 失败
		/// </summary>
		public bool BeginTrans () {
			// Only the outermost call opens a real transaction; nested calls just raise the depth
			// and return true. Example: two BeginTrans calls leave depth 2, the first CommitTrans
			// lowers it to 1, and the second one commits.
			if (m_nTransCount > 0) {
				m_nTransCount ++;
				return true;
			}

			try {
				// The error counters are reset when a real transaction starts, so ErrorCount and
				// the messages then describe only this transaction.
				ClearErr();
				m_Trans = m_cn.BeginTransaction();
				m_nTransCount ++;
			} catch (Exception ex) {
				if (m_blnShowErrorMessage) {
					// Here a failure goes to a message box instead of through ErrorHappened, and
					// it is not counted.
					mdlMain.MsgBox ("启动事务失败。" + ex.Message);
				}
				m_Trans = null;
				return false;
			}
			return true;
		}

		//-------------------------------------------------------------
		// 功能：  提交事务
		// 参数：  无
		// 返回：  无
		//-------------------------------------------------------------
		public void CommitTrans() {
			// An inner commit only lowers the depth; nothing reaches the database until depth 1 is
			// committed.
			if (m_nTransCount > 1) {
				m_nTransCount --;
				return;
			}

			try {			
				m_Trans.Commit();
			} catch (Exception ex) {
				if (m_blnShowErrorMessage) {
					ErrorHappened ("提交事务", ex, "");
				}
			}
			m_Trans = null; // 不管Commit成功还是失败，都需要释放事务指针
			m_nTransCount = 0;
		}

		//--------------------------------------------------------------
		// 功能：  回滚事务
		// 参数：  
		// 返回：  无
		//--------------------------------------------------------------
		public void RollTrans() {
			// An inner rollback likewise only lowers the depth, so the outermost CommitTrans or
			// RollTrans decides the outcome of all the work.
			if (m_nTransCount > 1) {
				m_nTransCount --;
				return;
			}

			try {			
				m_Trans.Rollback();
			} catch (Exception ex) {
				// Unlike in CommitTrans, the failure is counted even when ShowErrorMessage is
				// false.
				ErrorHappened ("回滚事务", ex, "");
			}
			m_Trans = null; // 不管Rollback成功还是失败，都需要释放事务指针
			m_nTransCount = 0;
		}

		// 执行方法出错的信息记录处理

		// 功能：  清除错误记录
		public void ClearErr () {
			m_intErrorCount = 0;
			m_strFirstErrorMsg = "";
			m_strLastErrorMsg = "";
		}

		// 功能： 返回错误计数
		public int ErrorCount {
			get {
				return m_intErrorCount;
			}
		}

		// 功能： 返回最后一次错误信息
		public string LastErrorMsg {
			get {
				return m_strLastErrorMsg;
			}
		}

		// 功能： 返回第一次出错的错误信息
		public string FirstErrorMsg {
			get {
				return m_strFirstErrorMsg;
			}
		}

		// 内部功能： 记录错误信息
		// 参数： strName: 错误说明
		private void ErrorHappened (string strName, Exception ex, string strSQL) {
			// Every failure is counted. The first message is kept until ClearErr or a new
			// transaction resets it, and the last message is overwritten each time.
			m_intErrorCount ++;
			if (m_intErrorCount == 1) {
				m_strFirstErrorMsg = ex.Message;
			}
			m_strLastErrorMsg = ex.Message;
			// The event fires only outside a transaction and when ShowErrorMessage is true. Its
			// message puts the operation name, the exception text and the SQL on separate lines.
			// If no handler is subscribed, the invocation throws and the catch swallows it.
			if ((m_Trans == null) && (ShowErrorMessage)) {
				string strMsg = strName + "出错。\n" + ex.Message + "\n" + strSQL;
				try {
					this.ErrorHappenedEvent ( strMsg );
				} catch {
				}
			}
		}
		#endregion

		// 功能：设置SR对象
		public void SetSR (clsSqlReader cSR) {
			m_SR = cSR;
		}

		// 功能：得到一个已经设置过的SR对象
		public clsSqlReader GetSR () {
			return m_SR;
		}

		// 功能： 释放对象
		public override void Dispose() {
			// Closes the connection, then disposes any transaction; with no transaction the
			// Dispose call throws and the catch ends the method.
			try {
				CloseDB();
				m_SR = null;
				m_Trans.Dispose();
				m_Trans  = null;
			}
			catch {
			}
		}

		#region Private Field
		private OleDbConnection m_cn;
		/// <summary>
		/// Rows affected by the last successful DoExec.
		/// </summary>
		private int m_intAffectLine;
		/// <summary>
		/// The open transaction, attached to every command while the depth is above zero.
		/// </summary>
		private OleDbTransaction m_Trans;
		private int m_intErrorCount;
		private string m_strFirstErrorMsg;
		private string m_strLastErrorMsg;
		private clsSqlReader m_SR;
		private string m_strSqlName;
		private bool m_blnShowErrorMessage;
		private string m_strDataBaseFileName;
		private string m_strDBType;
		/// <summary>
		/// Transaction nesting depth.
		/// </summary>
		private int m_nTransCount;
		#endregion

	} // end of clsDataBase
}
