/*
 * Gives each child window or page a fixed integer code, set explicitly from 0 to 10.
 */
namespace TOUPublic
{
    /// <summary>子窗口（页面）编号</summary>
    public enum Win_ChildType
    {
        新增项目 = 0,
        修改项目 = 1,
        删除项目 = 2,
        基准中线 = 3,
        中线平曲线控件 = 4,
        分期划分 = 5,
        分期链接断面 = 6,
        任务 = 7,
        任务处理 = 8,
        数据成果 = 9,
        删除任务 = 10,
    }
}
