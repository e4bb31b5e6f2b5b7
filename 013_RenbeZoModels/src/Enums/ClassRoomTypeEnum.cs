namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 教学班类别枚举
    /// </summary>
    public enum ClassRoomTypeEnum
    {
        /// <summary>
        /// 固定教室
        /// </summary>
        FixedClassRoom = 1,

        /// <summary>
        /// 指定教室
        /// </summary>
        SpecificClassRoom = 2,

        /// <summary>
        /// 指定教室类型的教室
        /// </summary>
        AppointClassRoomType = 3,

        /// <summary>
        /// 公共教室
        /// </summary>
        NoNeedClassRoom = 4
    }
}
