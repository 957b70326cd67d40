/*
 * Exercises clsSqlReader's table-specific reads and writes on the test file: the participant list,
 * draw settings, draw results, screen text rows and the background image. Open() connects with
 * empty user and password. Writes are expected to return false once CloseDB has run.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using myDataBase;
using Xunit;

namespace myDataBase.Tests {
	public class SqlReaderTests : TestDB {
		private clsSqlReader Open() {
			clsSqlReader sr = new clsSqlReader();
			Assert.True (sr.OpenDB (m_strFile, "", ""));
			return sr;
		}

		// 表的每一行，各列以 | 连接
		private static List<string> Rows (DataTable dt) {
			List<string> lst = new List<string>();
			foreach (DataRow dr in dt.Rows) lst.Add (string.Join ("|", dr.ItemArray));
			return lst;
		}

		[Fact]
		public void Participants() {
			clsSqlReader sr = Open();
			Assert.True (sr.IsOpen);
			clsDataBase db = new clsDataBase();
			// SetSR stores the reader by reference, so GetSR hands back the very same instance.
			db.SetSR (sr);
			Assert.Same (sr, db.GetSR());

			sr.ImportListDrawUserName ("Ann");
			// The apostrophe in O'Brien round-trips, and rows come back in insertion order.
			sr.ImportListDrawUserName ("O'Brien");
			Assert.Equal (new[] { "Ann", "O'Brien" }, Rows (sr.SelectListDrawUserName()));
			Assert.True (sr.DellistDrawUserName());
			Assert.Empty (Rows (sr.SelectListDrawUserName()));
			sr.CloseDB();
			Assert.False (sr.IsOpen);
			Assert.False (sr.ImportListDrawUserName ("Ann"));
			Assert.False (sr.OpenDB (Path.Combine (Path.GetTempPath(), "no_such_dir", "draw.mdb"), "", ""));
			Assert.False (sr.IsOpen);
		}

		[Fact]
		public void DrawSettings() {
			clsSqlReader sr = Open();
			sr.SaveAll_list_draw (1, "一等奖", "宋体,12", "Red", 3, 1, "电视机", "黑体,9", "Blue");
			sr.SaveAll_list_draw (2, "二等奖", "宋体,10", "Green", 5, 2, "冰箱", "黑体,8", "Black");
			string[] arrRows = { "1|一等奖|宋体,12|Red|3|1|电视机|黑体,9|Blue", "2|二等奖|宋体,10|Green|5|2|冰箱|黑体,8|Black" };
			Assert.Equal (arrRows, Rows (sr.SelectListDrawInfo()));
			// SelectListDrawInfo and ExcuteDraw_List are expected to return identical rows.
			Assert.Equal (arrRows, Rows (sr.ExcuteDraw_List()));
			Assert.True (sr.ClearList_Draw());
			Assert.Empty (Rows (sr.SelectListDrawInfo()));
			sr.CloseDB();
			Assert.False (sr.SaveAll_list_draw (1, "一等奖", "宋体,12", "Red", 3, 1, "电视机", "黑体,9", "Blue"));
		}

		[Fact]
		public void DrawResults() {
			clsSqlReader sr = Open();
			sr.InsertOneDrawResult (1, "一等奖", "Ann");
			sr.InsertOneDrawResult (2, "一等奖", "Bob");
			Assert.True (sr.InsertPrizeWinning ("一等奖"));
			Assert.Equal (new[] { "1|一等奖|Ann", "2|一等奖|Bob" }, Rows (sr.ExcuteDrawResult()));
			clsRecords rec = new clsRecords();
			sr.DoQuery ("select * from PrizeWinning", rec);
			// PrizeWinning has a single column, so each row joins to the prize name alone.
			Assert.Equal (new[] { "一等奖" }, Rows (rec.ResultTable));
			Assert.True (sr.ClearDraw_result());
			Assert.Empty (Rows (sr.ExcuteDrawResult()));
			sr.CloseDB();
			Assert.False (sr.InsertOneDrawResult (3, "一等奖", "Chen"));
			Assert.False (sr.InsertPrizeWinning ("一等奖"));
		}

		[Fact]
		public void ScreenTexts() {
			clsSqlReader sr = Open();
			// Each setter writes one fixed TextFonColor row: 1 main title, 2 subtitle, 3 draw
			// name, 4 prize name, 5 winner list, 6 start button. Later calls overwrite earlier
			// ones, so the subtitle ends False, and fields never set stay empty or False.
			sr.SaveMainTile ("抽奖", "f1", "c1");
			sr.SaveMainTile_Pos ("p1");
			sr.UpdateMainTitleShow (true);
			sr.SaveSubTile ("副标题", "f2", "c2");
			sr.SaveSubTile_Pos ("p2");
			sr.UpdateSubTitleShow (true);
			sr.UpdateDrawNameFontColor ("f3", "c3");
			sr.UpdateDrawNamePos ("p3");
			sr.UpdateDrawNameView (true);
			sr.UpdatePrizeNameFontColor ("f4", "c4");
			sr.UpdatePrizeNamePos ("p4");
			sr.UpdatePrizeNameView (true);
			sr.UpdateListWinnerFont_Color ("f5", "c5");
			sr.UpdateListWinnerPos ("p5");
			sr.UpdateBtnStartPos ("p6");
			sr.UpdateSubTitleShow (false);
			Assert.Equal (new[] {
				"1|抽奖|f1|c1|p1|True",
				"2|副标题|f2|c2|p2|False",
				"3||f3|c3|p3|True",
				"4||f4|c4|p4|True",
				"5||f5|c5|p5|False",
				"6||||p6|False" }, Rows (sr.GetAllTextFontColor()));
		}

		[Fact]
		public void BackgroundImage() {
			clsSqlReader sr = Open();
			// After one save, ImageInfo holds only row 1 with that path.
			sr.SaveMainBKImage (@"C:\抽奖\bk.jpg");
			Assert.Equal (new[] { @"1|C:\抽奖\bk.jpg" }, Rows (sr.GetAllImageInfo()));
		}
	}
}
