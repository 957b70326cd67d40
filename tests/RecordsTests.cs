/*
 * Exercises clsSQL tag templates and clsRecords as a hand-built result set. It covers typed,
 * captioned columns, tab-separated rows, insertion by position, cursor moves, and the defaults
 * returned for empty cells or past the end.
 */
using System;
using myDataBase;
using Xunit;

namespace myDataBase.Tests {
	public class RecordsTests {
		[Fact]
		public void SqlTemplateFillsTags() {
			clsSQL sql = new clsSQL();
			sql.SqlInit = "select * from t where a='<a>' and b=<b> and c=<c> and d=<d>";
			sql.SetParam ("a", "O'Neil");
			sql.SetParam ("b", 3);
			sql.SetParam ("c", 2.5);
			sql.SetParam2 ("d", "'x'");
			// SetParam doubles single quotes in strings and writes numbers bare, while SetParam2
			// inserts its text unchanged.
			Assert.Equal ("select * from t where a='O''Neil' and b=3 and c=2.5 and d='x'", sql.SqlText);
			// Assigning SqlInit again restores SqlText to the unfilled template.
			sql.SqlInit = sql.SqlInit;
			Assert.Equal ("select * from t where a='<a>' and b=<b> and c=<c> and d=<d>", sql.SqlText);
		}

		[Fact]
		public void ResultSetByHand() {
			clsRecords rec = new clsRecords();
			// Names are comma-separated, and any text after ~ becomes the column caption.
			rec.AddColumns ("Name,Tel~电话");
			rec.AddColumnsInt ("Age~年龄");
			rec.AddColumnsDouble ("Price");
			Assert.Equal (4, rec.FieldCount);
			Assert.Equal ("电话", rec.ResultTable.Columns["Tel"].Caption);
			Assert.Equal (typeof(int), rec.ResultTable.Columns["Age"].DataType);
			Assert.Equal (typeof(double), rec.ResultTable.Columns["Price"].DataType);

			rec.AddRow ("Ann\t111\t30\t1.5");
			Assert.Equal (1, rec.RecordNo);
			rec.AddRow ("Chen\t333\t50\t3.5");
			Assert.Equal (2, rec.RecordNo);
			// InsertRow takes a 0-based position and makes the new row current. After Ann and
			// Chen, InsertRow(1) puts the new row second (RecordNo 2), so Bob and Age 40 fill it.
			// InsertRow(0) then puts Zoe first, and her Age stays DBNull.
			rec.InsertRow (1);
			Assert.Equal (2, rec.RecordNo);
			rec.SetValue ("Name", "Bob");
			rec.SetValue (2, "Age", "40");
			rec.InsertRow (0);
			rec.SetValue ("Name", "Zoe");
			rec.SetCaption ("Name", "姓名");
			Assert.Equal (new object[] { "Zoe", "Ann", "Bob", "Chen" }, Column (rec, "Name"));
			Assert.Equal (new object[] { DBNull.Value, 30, 40, 50 }, Column (rec, "Age"));

			rec.MoveFirst();
			rec.RemoveRecord();
			Assert.Equal (new object[] { "Ann", "Bob", "Chen" }, Column (rec, "Name"));

			// Every column becomes string, captions are kept and values are converted, so Age 30
			// becomes "30".
			rec.ChangeAllToString();
			Assert.Equal (typeof(string), rec.ResultTable.Columns["Age"].DataType);
			Assert.Equal ("姓名", rec.ResultTable.Columns["Name"].Caption);
			Assert.Equal (new object[] { "30", "40", "50" }, Column (rec, "Age"));
		}

		private static object[] Column (clsRecords rec, string strName) {
			object[] arr = new object[rec.RecordCount];
			for (int i = 0; i < arr.Length; i++) arr[i] = rec.ResultTable.Rows[i][strName];
			return arr;
		}

		[Fact]
		public void ReadingResultSet() {
			clsRecords rec = new clsRecords();
			rec.AddColumns ("Name,When,Ok");
			rec.AddColumnsInt ("Age");
			rec.AddColumnsDouble ("Price");
			rec.AddRow ("Ann\t2026-01-02\ttrue\t30\t1.5");
			rec.AddRow ("Bob\t\t0\t\t");
			rec.MoveBof();
			Assert.True (rec.Bof);
			// Field lookup ignores case and indexes are 1-based, so Ok is column 3 and Price is
			// column 5.
			Assert.Equal (3, rec.FieldIndex ("oK"));
			Assert.Equal ("Price", rec.FieldName (5));

			Assert.True (rec.ReadNext());
			Assert.Equal ("Ann", rec.VStr (1));
			Assert.Equal ("Ann", rec.VStr ("NAME"));
			Assert.Equal (30, rec.VInt ("age"));
			Assert.Equal (1.5, rec.VDbl (5));
			Assert.Equal (1.5f, rec.VFloat ("Price"));
			Assert.True (rec.VBool ("Ok"));
			Assert.Equal (new DateTime (2026, 1, 2), rec.VDate (2));

			Assert.True (rec.ReadNext());
			// Bob's empty cells read back as "" for When, "0" and 0 for the int Age, and false for
			// Ok holding "0".
			Assert.Equal ("", rec.VStr ("When"));
			Assert.Equal ("0", rec.VStr ("Age"));
			Assert.Equal (0, rec.VInt (4));
			Assert.False (rec.VBool ("Ok"));

			// Past the last row, reads give defaults: "" or "0" by column type, 0.0, and false; an
			// unknown field gives "".
			Assert.False (rec.ReadNext());
			Assert.True (rec.Eof);
			Assert.Equal ("", rec.VStr (1));
			Assert.Equal ("0", rec.VStr ("Price"));
			Assert.Equal (0.0, rec.VDbl ("Price"));
			Assert.False (rec.VBool (3));
			Assert.Equal ("", rec.VStr ("NoSuchField"));

			rec.MoveLast();
			Assert.Equal (2, rec.RecordNo);
			rec.MovePrev();
			Assert.Equal ("Ann", rec.VStr (1));
			rec.MoveNext();
			Assert.Equal ("Bob", rec.VStr (1));
			// MoveFirst clears both Bof and Eof.
			rec.MoveFirst();
			Assert.False (rec.Bof);
			Assert.False (rec.Eof);
		}
	}
}
