namespace myDataBase
{
	//发生错误事件
	public delegate void ErrorHappenedDelegate(string strErrMsg);
}
