// 替代品（stand-in）：System.Data.OleDb 在 Mono 上没有实现，Microsoft.Jet.OLEDB.4.0 与 SQLOLEDB 驱动只存在于 Windows。
// 非Windows环境下编译进 myDataBase，代替 System.Data.OleDb，只有 src/ 调用到的成员，
// 实际工作交给 SQLite（Mono.Data.Sqlite）：
//   Microsoft.Jet.OLEDB.4.0 的 Data Source、SQLOLEDB 的 Initial Catalog 是 SQLite 数据库文件，服务器即本机；
//   文件不存在时打开失败；不检查用户名与密码。
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {
	/// <summary>
	/// Wraps Mono.Data.Sqlite objects behind the OleDb class names, so each connection,
	/// transaction, command, parameter collection and adapter forwards its calls to the matching
	/// SQLite object.
	/// </summary>
	internal class OleDbConnection {
		internal SqliteConnection m_cn = new SqliteConnection();
		private string m_strConnectionString;

		public string ConnectionString {
			set {
				m_strConnectionString = value;
			}
		}

		public ConnectionState State {
			get {
				return m_cn.State;
			}
		}

		// 功能： 打开连接串所指的数据库文件
		public void Open() {
			DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
			csb.ConnectionString = m_strConnectionString;
			string strKey = (csb["Provider"].ToString() == "SQLOLEDB") ? "Initial Catalog" : "Data Source";
			m_cn.ConnectionString = "Data Source=" + csb[strKey] + ";FailIfMissing=True";
			m_cn.Open();
		}

		public void Close() {
			m_cn.Close();
		}

		public void Dispose() {
			m_cn.Dispose();
		}

		public OleDbTransaction BeginTransaction() {
			return new OleDbTransaction (m_cn.BeginTransaction());
		}
	}

	internal class OleDbTransaction {
		internal SqliteTransaction m_Trans;

		public OleDbTransaction (SqliteTransaction trans) {
			m_Trans = trans;
		}

		public void Commit() {
			m_Trans.Commit();
		}

		public void Rollback() {
			m_Trans.Rollback();
		}

		public void Dispose() {
			m_Trans.Dispose();
		}
	}

	internal class OleDbCommand {
		internal SqliteCommand m_cmd = new SqliteCommand();

		public OleDbConnection Connection {
			set {
				m_cmd.Connection = value.m_cn;
			}
		}

		public string CommandText {
			set {
				m_cmd.CommandText = value;
			}
		}

		public OleDbTransaction Transaction {
			set {
				m_cmd.Transaction = value.m_Trans;
			}
		}

		public OleDbParameterCollection Parameters {
			get {
				return new OleDbParameterCollection (m_cmd.Parameters);
			}
		}

		public int ExecuteNonQuery() {
			return m_cmd.ExecuteNonQuery();
		}
	}

	// 参数按 ? 的顺序绑定：不带参数名加入，SQLite中同名的参数会互相覆盖
	internal class OleDbParameterCollection {
		private SqliteParameterCollection m_Parameters;

		public OleDbParameterCollection (SqliteParameterCollection parameters) {
			m_Parameters = parameters;
		}

		public SqliteParameter AddWithValue (string strName, object objValue) {
			// The name is dropped here, unlike System.Data.OleDb, which keeps it as the new
			// parameter's name.
			return m_Parameters.AddWithValue (null, objValue);
		}
	}

	internal class OleDbDataAdapter {
		private OleDbCommand m_cmdSelect;

		public OleDbCommand SelectCommand {
			get {
				return m_cmdSelect;
			}
			set {
				m_cmdSelect = value;
			}
		}

		// 功能： 把查询结果填入表中，同ADO.NET的适配器，不加主键
		public int Fill (DataTable dt) {
			using (SqliteDataAdapter da = new SqliteDataAdapter (m_cmdSelect.m_cmd)) {
				return da.Fill (dt);
			}
		}
	}
}
