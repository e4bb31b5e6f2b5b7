/*
 * Describes a classroom with its type, floor, building and organization, each given as an id plus
 * a name. It derives from ViewModelBase, but its auto-properties raise no change notifications, so
 * bound views do not see later assignments.
 */
using GalaSoft.MvvmLight;

namespace RenbeZo.Models
{
    public class ClassRoomInfo : ViewModelBase
    {
        public string KeyId { set; get; }

        /// <summary>
        /// 显示名称，教学班模块，这里的DisplayName实际是课程班级名称
        /// </summary>
        public string DisplayName { set; get; }

        public string Name { set; get; }

        public string RoomTypeId { set; get; }

        public string RoomTypeName { set; get; }

        public int FloorNum { set; get; }

        public string BuildingId { set; get; }

        public string BuildingName { set; get; }

        public string OrgNo { set; get; }

        public string OrgName { set; get; }

        public int IsDel { set; get; }

    }
}
