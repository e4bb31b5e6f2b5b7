namespace RenbeZo.Dao
{
    /// <summary>
    /// DAO of the grid's pop-up menu; ClassRoomService holds one but calls no member yet.
    /// </summary>
    public class ServicePopupMenuDao
    {
    }
}
