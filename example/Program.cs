/*
 * Writes the names that follow the database path into listDrawUserName, replacing any earlier
 * list, through a clsSqlReader connection. It then closes that connection and prints each row with
 * its record number through a separate clsDataBase.
 */
using System;
using myDataBase;

namespace example {
	// 功能： 把命令行上的名字存为抽奖名单，再把名单列出来
	// 用法： example.exe draw.mdb Ann Bob Chen
	class Program {
		static int Main (string[] args) {
			if (args.Length == 0) {
				Console.Error.WriteLine ("用法： example.exe draw.mdb Ann Bob Chen");
				return 1;
			}
			clsDataBase db = new clsDataBase();
			if (!db.OpenDB (args[0])) {
				Console.Error.WriteLine (db.LastErrorMsg);
				return 1;
			}

			clsSqlReader sr = new clsSqlReader();
			sr.OpenDB (args[0], "", "");
			sr.DellistDrawUserName();
			for (int i = 1; i < args.Length; i++) {
				sr.ImportListDrawUserName (args[i]);
			}
			sr.CloseDB();

			db.DoQuery ("select user_name from listDrawUserName");
			while (db.ReadNext()) {
				Console.WriteLine (db.RecordNo + " " + db.VStr (1));
			}
			db.CloseDB();
			return 0;
		}
	}
}
