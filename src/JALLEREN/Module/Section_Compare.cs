namespace JALLEREN.Module
{
    /// <summary>
    /// 断面比较
    /// </summary>
    public class Section_Compare
    {
    }
}
