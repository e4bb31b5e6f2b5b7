namespace RenbeZo.IServices
{
    /// <summary>
    /// 程序中没有经接口调用的成员
    /// </summary>
    public interface ICellMinisService
    {
    }
}
