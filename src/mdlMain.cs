/*
 * Shared UI helpers: MsgBox shows an OK-only information dialog, and AppPath returns the
 * application's startup folder.
 */
using System.Windows.Forms;
namespace myDataBase
{
	class mdlMain
	{
        #region 外部方法
		public static DialogResult MsgBox(string strMsg)
		{
            return MessageBox.Show(strMsg, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		public static string AppPath()
		{
			return Application.StartupPath;
		}
        #endregion
	}
}
