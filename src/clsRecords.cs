/*
 * Holds a query result as a DataTable with a record pointer, where 1 is the first row and 0 means
 * before the first. It converts the current row's fields to strings, numbers, booleans and dates,
 * and every typed accessor goes through VStr. VStr gives "" for empty string fields and "0" for
 * other empty fields, and each conversion falls back to a default instead of throwing. Columns and
 * rows can also be built by hand from comma- or tab-separated text, and SetData installs a new
 * table and resets the pointer.
 */
using System;
using System.Data;

namespace myDataBase {
	public class clsRecords : clsSQL {
		//
		// Constructor
		//
		public clsRecords() {
			m_tbResult = new DataTable();
		}

		// Destructor
		~clsRecords() {
			ClearResult();
		}

		// Instance Methods 功能方法
		public override void Dispose() {
			base.Dispose();
			ClearResult();
		}

		/* 以下是存取结果集的函数 */

		// 返回库存表结果集
		public DataTable ResultTable {
			get {
				return m_tbResult;
			}
		}

		// 添加多个列，列标题标识以逗号分开。
		//	用例: A.AddColumns("RecID,Name,Tel~电话");  字符串类型
		// 参考 AddColumnsInt , AddColumnsDouble
		public void AddColumns (string strColName) {
			try {
				// Each comma-separated item is a column name, optionally followed by ~ and a
				// caption: "Tel~Phone" adds column Tel with caption Phone. A ~ at position 0 is
				// not treated as a separator. An exception such as a duplicate name ends the loop,
				// and columns already added stay.
				string[] ss = strColName.Split (',');
				for (int i = 0; i < ss.Length; i++) {
					if (ss[i].IndexOf ('~') > 0) {
						int pos = ss[i].IndexOf ('~');
						m_tbResult.Columns.Add (ss[i].Substring (0, pos));
						int col = m_tbResult.Columns.Count - 1;
						m_tbResult.Columns[col].Caption = ss[i].Substring(pos + 1);
					}
					else {
						m_tbResult.Columns.Add (ss[i]);
					}
				}
			}
			catch {}
		}

		// 添加多个整数类型的列，列标题标识以逗号分开。
		//	用例: A.AddColumns("RecID,Age~年龄");
		public void AddColumnsInt (string strColName) {
			try {
				// Same parsing as AddColumns, but the columns are typed int.
				string[] ss = strColName.Split (',');
				for (int i = 0; i < ss.Length; i++) {
					if (ss[i].IndexOf ('~') > 0) {
						int pos = ss[i].IndexOf ('~');
						m_tbResult.Columns.Add (ss[i].Substring (0, pos), typeof(int));
						int col = m_tbResult.Columns.Count - 1;
						m_tbResult.Columns[col].Caption = ss[i].Substring(pos + 1);
					}
					else {
						m_tbResult.Columns.Add (ss[i], typeof(int));
					}
				}
			}
			catch {}
		}


		// 添加多个数据型的列，列标题标识以逗号分开。
		//	用例: A.AddColumns("RecID,Price~供货价格");
		public void AddColumnsDouble (string strColName) {
			try {
				// Same parsing as AddColumns, but the columns are typed double.
				string[] ss = strColName.Split (',');
				for (int i = 0; i < ss.Length; i++) {
					if (ss[i].IndexOf ('~') > 0) {
						int pos = ss[i].IndexOf ('~');
						m_tbResult.Columns.Add (ss[i].Substring (0, pos), typeof(double));
						int col = m_tbResult.Columns.Count - 1;
						m_tbResult.Columns[col].Caption = ss[i].Substring(pos + 1);
					}
					else {
						m_tbResult.Columns.Add (ss[i], typeof(double));
					}
				}
			}
			catch {}
		}

		// change all value to string
		// 参数： 无
		// 返回： 无
		// 创建时间： 2007-11-22
		public void ChangeAllToString() {
			DataTable dt = new DataTable();
			// The copy gets columns of the default string type with the same names and captions.
			for (int i = 0; i < m_tbResult.Columns.Count; i++) {
				dt.Columns.Add (m_tbResult.Columns[i].ColumnName);
				dt.Columns[i].Caption = m_tbResult.Columns[i].Caption;
			}

			for (int i = 0; i < m_tbResult.Rows.Count; i++) {
				dt.Rows.Add();
				for (int j = 0; j < m_tbResult.Columns.Count; j++) {
					// Empty fields hold DBNull, whose ToString() yields an empty string, so they
					// become "" as well.
					if (m_tbResult.Rows[i][j] == null) {
						dt.Rows[i][j] = "";
					}
					else {
						dt.Rows[i][j] = m_tbResult.Rows[i][j].ToString();
					}
				}
			}

			// The old table is disposed and replaced; the record pointer is left as it was.
			m_tbResult.Dispose();
			m_tbResult = dt;
		}		

		// 向库存表结果集插入一行数据
		public void InsertRow (int nIndex) {
			try {
				DataRow dr = m_tbResult.NewRow();
				// nIndex is a zero-based row position while the pointer is one-based, so inserting
				// at 2 sets RecordNo to 3, the new row.
				m_tbResult.Rows.InsertAt (dr, nIndex);
				RecordNo = nIndex + 1;
			}
			catch {}
		}

		// 向库存表结果集直接插入一行数据
		public void AddRow () {
			try {
				DataRow dr = m_tbResult.NewRow();
				m_tbResult.Rows.Add (dr);
				MoveLast();
			}
			catch {}
		}

		// 向库存表结果集直接插入一行数据
		//  strValue: 一行中的各个列的数据，使用Tab分割
		//	用例： A.AddRow (rec.VStr (1) + "\t" + rec.VStr (3));
		public void AddRow (string strValues) {
			AddRow();
			try {
				// Values fill the columns in order in the row just added; each failing assignment,
				// such as an extra value beyond the last column, is skipped on its own.
				string[] ss = strValues.Split ('\t');
				for (int i = 0; i < ss.Length; i++) { // 列[J]
					try {
						m_tbResult.Rows[m_intRecordNo - 1][i] = ss[i];
					} catch {
					}
				}
			}
			catch{}
		}

		// 设置结果集
		public void SetData (DataTable tb, string strSQL) {
			// This object takes the table over and disposes the previous one. The pointer goes to
			// 0, so VStr or ReadNext must move it before rows are read.
			ClearResult();
			SqlText = strSQL;
			m_tbResult = tb;
			m_intRecordNo = 0;
		}

		// 功能： 设置结果集字段数据
		// 参数： strFieldName: 字段名
		//  strValue: 数据
		public void SetValue (string strFieldName, string strValue) {
			try {
				// Writes to the current row; with the pointer at 0 or past the end, the exception
				// is swallowed and nothing changes.
				m_tbResult.Rows[m_intRecordNo - 1][strFieldName] = strValue;
			} catch {
			}
		}
		// 功能： 设置结果集字段数据
		// 参数： nRecordNo: 记录号
		//        strFieldName: 字段名
		//        strValue: 数据
		public void SetValue (int nRecordNo, string strFieldName, string strValue) {
			try {
				m_tbResult.Rows[nRecordNo - 1][strFieldName] = strValue;
			} catch {
			}
		}

		public void SetCaption (string strFieldName, string strCaption) {
			try {
				m_tbResult.Columns[strFieldName].Caption = strCaption;
			} catch {
			}
		}

		// 查询结果集合的时候，把字段名转换为字段序列
		public int FieldIndex (string strFieldName) {
			string strName;
			int i;
			// The match is case-insensitive and the index is one-based. An unknown name yields 0,
			// which VStr treats as absent and answers with "".
			strName = strFieldName.ToUpper();
			for (i = 0; i < m_tbResult.Columns.Count; i ++) {
				if (strName == m_tbResult.Columns[i].ColumnName.ToUpper()) {
					return i + 1;
				}
			}
			return 0;
		}

		// 功能：  返回结果集字段的数量
		public int FieldCount {
			get {
				return m_tbResult.Columns.Count;
			}
		}

		// 功能：  返回结果集字段名称
		public string FieldName (int intIndex) {
			return m_tbResult.Columns[intIndex - 1].ColumnName;
		}

		// 功能： 返回库存表的内容，转换为字符串
		public string VStr (int nIndex) {

			// An index outside 1..FieldCount or an empty table gives "". A pointer at 0 or below
			// is moved to 1 as a side effect.
			if (nIndex <= 0) return "";
			if (nIndex > m_tbResult.Columns.Count) return "";
			if (RecordCount <= 0) return "";
			if (RecordNo <= 0) RecordNo = 1;
			string strValue;

			try {
				strValue = m_tbResult.Rows[m_intRecordNo - 1].ItemArray[nIndex - 1].ToString();
			}
			catch {
				strValue = "";
			}
			// Empty values are normalized by column type: a NULL in an int column gives "0", so
			// VInt and VDbl return 0, while a string column gives "". A pointer past the last row
			// lands in the catch and gets the same treatment.
			if (strValue == "") {
				if (m_tbResult.Columns[nIndex - 1].DataType.Name == "String") {
					strValue = "";
				}
				else {
					strValue = "0";
				}
			}

			return strValue;
		}
		// 查询结果集合的时候，把字段名转换为字段序列
		// 返回；某个字段的
		public string VStr (string strFieldName) {
			int fid = FieldIndex (strFieldName);
			return VStr (fid);
		}

		// 功能： 返回库存表的内容，转换为整数
		public int VInt (string strFieldName) {
			try {
				// Goes through VDbl and truncates toward zero, so "3.7" gives 3.
				return (int) (this.VDbl (strFieldName));
			} catch {
				return 0;
			}
		}

		// 功能： 返回库存表的内容，转换为整数
		public int VInt (int nIndex) {
			try {
				return (int) (VDbl (nIndex));
			} catch {
				return 0;
			}
		}

		// 功能： 返回库存表的内容，转换为布尔型
		public bool VBool (string strFieldName) {
			int fid = FieldIndex (strFieldName);
			return VBool (fid);
		}
		// 功能： 返回库存表的内容，转换为布尔型
		public bool VBool (int nIndex) {
			try {
				string strValue;
				strValue = VStr (nIndex);
				strValue = strValue.ToLower();
				// "true" and "false" match in any case. Any other text is true only when it parses
				// to a nonzero number, so "yes" gives false and "2" gives true.
				if (strValue == "false") {
					return false;
				} else if (strValue == "true") {
					return true;
				} else if (VInt(nIndex) == 0) {
					return false;
				}else{
					return true;
				}
			} catch {
				return false;
			}
		}

		// 功能： 返回库存表的内容，转换为双精度
		public double VDbl (int nIndex) {
			try {
				// double.Parse uses the current culture; unparsable text gives 0.0.
				return double.Parse (VStr (nIndex));
			} catch {
				return 0.0;
			}
		}

		// 功能： 返回库存表的内容，转换为双精度
		public double VDbl (string strFieldName) {
			try {
				return double.Parse (VStr (strFieldName));
			} catch {
				return 0.0;
			}
		}

		// 功能： 返回库存表的内容，转换为单精度
		public float VFloat (int nIndex) {
			try {
				return float.Parse (VStr (nIndex));
			} catch {
				return 0;
			}
		}
		// 功能： 返回库存表的内容，转换为单精度
		public float VFloat (string strFieldName) {
			try {
				return float.Parse (VStr (strFieldName));
			} catch {
				return 0;
			}
		}

		// 功能： 返回库存表的内容，转换为日期型
		public System.DateTime VDate (int nIndex) {
			try {
				return DateTime.Parse (VStr (nIndex));
			} catch {
				// An unparsable value yields the current date and time rather than a fixed
				// default.
				return DateTime.Now;
			}
		}

		// 功能： 返回库存表的内容，转换为日期型
		public System.DateTime VDate (string strFieldName) {
			try {
				return DateTime.Parse (VStr (strFieldName));
			} catch {
				return DateTime.Now;
			}
		}

		// 功能： 清除结果集指针  ClearData
		//        它是clsRecords的析构方法(Destructor)
		// 参数： 无
		public void ClearResult() {
			try {
				m_tbResult.Dispose();
			} catch {
			}
			// After clearing, the table is null, and RecordCount answers 0 through its catch.
			m_tbResult = null;
			m_intRecordNo = 0;
		}

		// 功能： 返回记录数量
		public int RecordCount {
			get {
				try {
					return m_tbResult.Rows.Count; 
				} catch {
					return 0;
				}
			}
		}
		//---------------------------------------------
		// 功能： 取得/设置记录号
		// 参数： nNo: 记录号
		//---------------------------------------------
		public int RecordNo {
			get {
				return m_intRecordNo;
			}
			set {
				m_intRecordNo = value;
			}
		}

		// 功能： 移除一条数据
		// 编写时间： 2008-01-26
		public void RemoveRecord() {
			try {
				// Removes the current row without moving the pointer, so the pointer then refers
				// to the following row.
				int index = this.RecordNo - 1;
				m_tbResult.Rows.RemoveAt(index);
			} catch {
			}
		}

		// 功能： 移动记录指针
		// 参数： 无
		// 编写时间： 2007-10-24
		public void MoveNext() {
			// The Move methods set the pointer without bounds checks; Eof and Bof test the
			// resulting position.
			RecordNo ++;
		}
		public void MovePrev() {
			RecordNo --;
		}
		public void MoveFirst() {
			RecordNo = 1;
		}
		public void MoveLast() {
			RecordNo = RecordCount;
		}
		public void MoveBof() {
			RecordNo = 0;
		}
		public bool ReadNext() {
			// Advances first and then tests, so a loop over ReadNext starting at pointer 0 visits
			// every row. With two rows it returns true, true, then false.
			RecordNo ++;
			if ((RecordNo <= RecordCount) && (RecordNo > 0)) {
				return true;
			} else {
				return false;
			}
		}

		// 功能： 检查记录指针是否超出行尾
		public bool Eof {
			get {
				// Pointer 0 on a non-empty table is not Eof, which lets a freshly filled result be
				// read.
				if ((RecordNo > RecordCount) || (RecordCount == 0)) {
					return true;
				} else {
					return false;
				}
			}
		}

		// 功能： 检查记录指针是否在首部之前
		public bool Bof {
			get {
				if ((RecordCount == 0) || (RecordNo <= 0)) {
					return true;
				} else {
					return false;
				}
			}
		}
		#region Private Field
		private DataTable m_tbResult; // 库存表结果集
		private int m_intRecordNo; // 当前记录号
		#endregion
	} // myDataBase..clsRecords C#
}
