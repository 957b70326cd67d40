-- myDataBase 读写的表：sqlite3 draw.mdb < src/schema.sql
-- 系统参数 (clsDataBase.GetIniString / SaveIniString)
create table sysparam (paramname varchar(255), paramvalue text);
-- 流水号 (clsDataBase.GetNewID)
create table pldataid (idname varchar(255), idvalue integer);
-- 参与抽奖的名单
create table listDrawUserName (user_name varchar(255));
-- 抽奖设置
create table list_draw ([index] integer, DrawName varchar(255), DrawName_Font varchar(255), DrawName_Color varchar(255),
	DrawCount integer, ExtractCount integer, PrizeName varchar(255), PrizeName_Font varchar(255), PrizeName_Color varchar(255));
-- 抽奖结果
create table draw_result (DrawNum integer, DrawName varchar(255), GetDrawUserName varchar(255));
create table PrizeWinning (DrawName varchar(255));
-- 文字、字体、颜色和位置：1 主标题，2 副标题，3 抽奖名称，4 抽奖赞助商，5 中奖名单，6 开始抽奖按钮
create table TextFonColor ([index] integer, view_text varchar(255), view_font varchar(255), view_color varchar(255),
	view_pos varchar(255), is_view yesno default False);
insert into TextFonColor ([index]) values (1), (2), (3), (4), (5), (6);
-- 图片位置：1 主菜单背景
create table ImageInfo ([index] integer, ImagePath varchar(255));
insert into ImageInfo ([index]) values (1);
