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
        NoNeedClassRoom = 4,

        // 调用方的别名；Experiment 以后的名称不对应库中的类型
        Normal = 1, Customize = 1, CtlslType = 1,
        Fixed = 2, Certain = 2, UnCtlslType = 2,
        MatchType = 3, Flexibled = 3, Review = 3, 不限 = 3, ExternalVenue = 3,
        NoClassRoom = 4, NotReqired = 4,
        Experiment = 5, LargeLecture = 6, InBasket = 8, 线上 = 9
    }
}
