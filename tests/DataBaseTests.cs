/*
 * Exercises clsDataBase against the fresh file from TestDB: Access and SQL Server opens, plain and
 * templated statements, queries into its own cursor or a clsRecords, error bookkeeping and
 * ErrorHappenedEvent, nested transactions, sysparam values and named counters. Statements on an
 * unopened object are expected to fail, so each test calls OpenDB first.
 */
using System.IO;
using myDataBase;
using Xunit;

namespace myDataBase.Tests {
	public class DataBaseTests : TestDB {
		[Fact]
		public void OpensAccessAndSqlServer() {
			clsDataBase db = new clsDataBase();
			Assert.True (db.OpenDB (m_strFile));
			Assert.True (db.IsOpen);
			Assert.Equal ("Access", db.DBType);
			Assert.Equal (m_strFile, db.DataBaseFileName);
			Assert.True (db.OpenDB (m_strFile, "Admin", "pwd"));
			// This SQL Server open points at the same file; DBType switches to Sql, and the stored
			// name carries no Integrated Security part.
			Assert.True (db.OpenDBSqlServer ("localhost", "sa", "pwd", m_strFile));
			Assert.Equal ("Sql", db.DBType);
			Assert.DoesNotContain ("Integrated Security", db.DataBaseFileName);
			Assert.True (db.DoQuery ("select * from TextFonColor"));
			// The six rows are whatever schema.sql seeds into TextFonColor.
			Assert.Equal (6, db.RecordCount);
			// CloseDB resets IsOpen and DBType, and nothing above may have recorded an error.
			db.CloseDB();
			Assert.False (db.IsOpen);
			Assert.Equal ("", db.DBType);
			Assert.Equal (0, db.ErrorCount);
		}

		[Fact]
		public void MissingDatabaseFails() {
			// The parent folder does not exist, so each failed open adds one to ErrorCount, first
			// 1 and then 2.
			string strMissing = Path.Combine (Path.GetTempPath(), "no_such_dir", "draw.mdb");
			clsDataBase db = new clsDataBase();
			string strEvent = null;
			db.ErrorHappenedEvent += delegate (string strMsg) { strEvent = strMsg; };
			Assert.False (db.OpenDB (strMissing));
			Assert.False (db.IsOpen);
			Assert.Equal (1, db.ErrorCount);
			Assert.StartsWith ("打开数据库出错。", strEvent);
			Assert.False (db.OpenDBSqlServer ("localhost", "sa", "", strMissing));
			Assert.Equal (2, db.ErrorCount);
			Assert.Equal ("", db.DBType);
			Assert.False (db.DoExec ("delete from sysparam"));
		}

		[Fact]
		public void QueriesAndCommands() {
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			Assert.True (db.DoExec ("insert into listDrawUserName (user_name) values ('Ann')"));
			// SetParam replaces the <name> tag in the template, and DoExec() with no argument runs
			// the filled text.
			db.SqlInit = "insert into listDrawUserName (user_name) values ('<name>')";
			db.SetParam ("name", "Bob");
			Assert.True (db.DoExec());
			// || appends ! to both rows, Ann and Bob, so AffectLine is 2.
			Assert.True (db.DoExec ("update listDrawUserName set user_name = user_name || '!'", false));
			Assert.Equal (2, db.AffectLine);

			Assert.True (db.DoQuery ("select user_name from listDrawUserName order by user_name"));
			Assert.Equal (2, db.RecordCount);
			Assert.True (db.ReadNext());
			Assert.Equal ("Ann!", db.VStr ("user_name"));

			clsRecords rec = new clsRecords();
			// Results can be directed into a separate clsRecords instead of the object's own
			// cursor.
			Assert.True (db.DoQuery ("select * from listDrawUserName where user_name = 'Bob!'", rec));
			Assert.Equal (1, rec.RecordCount);
			db.SqlText = "select * from ImageInfo";
			Assert.True (db.DoQuery (rec));
			Assert.Equal ("1", rec.VStr (1));
			// Field indexes are 1-based, so column 2 of ImageInfo is ImagePath.
			Assert.True (db.DoQuery());
			Assert.Equal ("ImagePath", db.FieldName (2));
		}

		[Fact]
		public void FailingStatementIsRecorded() {
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			int intEvents = 0;
			db.ErrorHappenedEvent += delegate (string strMsg) { intEvents ++; };

			Assert.False (db.DoExec ("insert into no_table values (1)"));
			Assert.Equal (1, db.ErrorCount);
			Assert.Contains ("no_table", db.FirstErrorMsg);
			Assert.False (db.DoQuery ("select no_column from sysparam"));
			Assert.Equal (2, db.ErrorCount);
			Assert.Contains ("no_table", db.FirstErrorMsg);
			Assert.Contains ("no_column", db.LastErrorMsg);
			Assert.Equal (2, intEvents);

			// With true as the second argument, the failing insert returns true and ErrorCount
			// stays 2.
			Assert.True (db.DoExec ("insert into no_table values (1)", true));
			Assert.Equal (2, db.ErrorCount);

			// Neither the failure with ShowErrorMessage off nor the one inside a transaction is
			// expected to raise the event, so the handler count stays 2.
			db.ShowErrorMessage = false;
			Assert.False (db.DoExec ("bad sql"));
			db.ShowErrorMessage = true;
			db.BeginTrans();
			Assert.False (db.DoExec ("bad sql"));
			db.RollTrans();
			Assert.Equal (2, intEvents);
			Assert.Equal (1, db.ErrorCount); // BeginTrans 清除错误记录

			db.ClearErr();
			Assert.Equal (0, db.ErrorCount);
			Assert.Equal ("", db.FirstErrorMsg);
			Assert.Equal ("", db.LastErrorMsg);
		}

		[Fact]
		public void NestedAccessTransactions() {
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			// Only the outermost level decides: inner commit then outer rollback keeps neither A
			// nor B, while inner rollback then outer commit keeps C.
			Assert.True (db.BeginTrans());
			db.DoExec ("insert into PrizeWinning (DrawName) values ('A')");
			Assert.True (db.BeginTrans());
			db.DoExec ("insert into PrizeWinning (DrawName) values ('B')");
			db.CommitTrans();
			db.RollTrans();
			db.DoQuery ("select * from PrizeWinning");
			Assert.Equal (0, db.RecordCount);

			db.BeginTrans();
			db.BeginTrans();
			db.DoExec ("insert into PrizeWinning (DrawName) values ('C')");
			db.RollTrans();
			db.CommitTrans();
			db.DoQuery ("select * from PrizeWinning");
			Assert.Equal (1, db.RecordCount);
			Assert.Equal ("C", db.VStr (1));

			// The same nesting on the OpenDBSqlServer connection, with messages off, is expected
			// to end with one row.
			db.OpenDBSqlServer ("localhost", "sa", "pwd", m_strFile);
			db.ShowErrorMessage = false;
			Assert.True (db.BeginTrans());
			db.DoExec ("insert into PrizeWinning (DrawName) values ('D')");
			Assert.True (db.BeginTrans());
			db.CommitTrans();
			db.RollTrans();
			db.DoQuery ("select * from PrizeWinning");
			Assert.Equal (1, db.RecordCount);
		}

		[Fact]
		public void SystemParameters() {
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			// Saving a key twice overwrites its single sysparam row, the apostrophe round-trips,
			// and an unknown key reads as empty.
			db.SaveIniString ("Title", "first");
			db.SaveIniString ("Title", "Ann's draw");
			db.SaveIniString ("Other", "x");
			Assert.Equal ("Ann's draw", db.GetIniString ("Title"));
			Assert.Equal ("", db.GetIniString ("Never"));
			db.DoQuery ("select * from sysparam where paramname = 'Title'");
			Assert.Equal (1, db.RecordCount);
		}

		[Fact]
		public void SequenceNumbers() {
			clsDataBase db = new clsDataBase();
			db.OpenDB (m_strFile);
			// Each name counts on its own from 1, so draw gives 1, 2, 3 while prize interleaves 1,
			// 2.
			Assert.Equal (1, db.GetNewID ("draw"));
			Assert.Equal (2, db.GetNewID ("draw"));
			Assert.Equal (1, db.GetNewID ("prize"));
			Assert.Equal (3, db.GetNewID ("draw"));
			Assert.Equal (2, db.GetNewID ("prize"));

			// Without a pldataid table, or with pldataid as a view showing 5 for draw, GetNewID
			// returns 0.
			db.DoExec ("drop table pldataid");
			Assert.Equal (0, db.GetNewID ("draw"));
			db.DoExec ("create view pldataid as select 5 as idvalue, 'draw' as idname");
			Assert.Equal (0, db.GetNewID ("draw"));
		}
	}
}
