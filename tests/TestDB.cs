/*
 * Builds each test's database by running schema.sql from the test output folder in one DoExec,
 * then deletes the file on Dispose.
 */
using System;
using System.IO;
using myDataBase;

namespace myDataBase.Tests {
	// 测试用：每个测试一个由 src/schema.sql 建成的临时数据库文件
	public class TestDB : IDisposable {
		protected string m_strFile;

		public TestDB() {
			m_strFile = Path.GetTempFileName(); // 空文件即空的SQLite数据库
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			db.DoExec (File.ReadAllText (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
			db.CloseDB();
		}

		public void Dispose() {
			File.Delete (m_strFile);
		}
	}
}
