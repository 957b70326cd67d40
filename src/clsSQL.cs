/*
 * Keeps an SQL template and a working copy in which <name> tags are replaced with values through
 * SetParam before the text is run.
 */
using System;

namespace myDataBase {
	public class clsSQL : IDisposable {
		//
		// Constructor
		//
		public clsSQL() {
		}

		// Properties 属性设置

		// 功能： 得到Sql语句
		public string SqlText {
			get {
				return m_strSQL;
			}
			set {
				m_strSQL = value;
			}
		}

		// 功能： 得到Sql初值
		public string SqlInit {
			get {
				return m_strSQLInit;
			}
			set {
				m_strSQLInit = value;
				// Setting the template also resets the working text, which restores any tags
				// already replaced.
				m_strSQL = value;
			}
		}

		public void SetParam2 (string strName, string strParamValue) {
			string strTag = "<" + strName + ">";

			// SetParam2 inserts the value as given, without doubling single quotes.
			if (m_strSQL.IndexOf (strTag) == -1) {
				mdlMain.MsgBox ("没有找到参数：" + strTag);
				return;
			}
			m_strSQL = m_strSQL.Replace (strTag, strParamValue);
		}

		// 功能： 设置SQL语句的参数
		// 参数： strName: 参数名
		//        strParamValue: 参数值
		// 注意： 参数名不带有<>符号，但是SQL语句中的参数要放在<>项内
		//        SQL语句中以<>括起来的参数是标记用，函数会自动加上去
		public void SetParam (string strName, string strParamValue) {
			// Every occurrence of the tag is replaced, and a missing tag shows a message box and
			// leaves the text unchanged. Once replaced, a tag is gone, so a second call with the
			// same name reports it missing.
			string strValue = strParamValue.Replace ("'", "''");

			string strTag = "<" + strName + ">";
			if (m_strSQL.IndexOf (strTag) == -1) {
				mdlMain.MsgBox ("没有找到参数：" + strTag);
				return;
			}
			m_strSQL = m_strSQL.Replace (strTag, strValue);

		}

		// 设置整数参数
		public void SetParam (string strName, int intValue) {
			string strValue = intValue.ToString();
			string strTag = "<" + strName + ">";
			if (m_strSQL.IndexOf (strTag) == -1) {
				mdlMain.MsgBox ("没有找到参数：" + strTag);
				return;
			}
			m_strSQL = m_strSQL.Replace (strTag, strValue);
		}

		// 设置双精度参数
		public void SetParam (string strName, double dblValue) {
			// Invariant culture keeps "." as the decimal separator, so 2.5 is written as 2.5
			// whatever the system locale.
			string strValue = dblValue.ToString (System.Globalization.CultureInfo.InvariantCulture);
			string strTag = "<" + strName + ">";
			if (m_strSQL.IndexOf (strTag) == -1) {
				mdlMain.MsgBox ("没有找到参数：" + strTag);
				return;
			}
			m_strSQL = m_strSQL.Replace (strTag, strValue);
		}

		#region IDisposable 成员

		public virtual void Dispose() {
		}
		#endregion

		//
		// Private Fields
		//
		private string m_strSQLInit; // SQL语句初值
		private string m_strSQL; // Sql语句
	} // myDataBase..clsSQL C#
}
