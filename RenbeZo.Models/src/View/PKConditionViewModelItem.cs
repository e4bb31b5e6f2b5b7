/*
 * One displayed condition, made of its type, a reason text and the type's label.
 */
using RenbeZo.Models.ConditionDataHelper;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class PKConditionViewModelItem
    {
        private PkConditionType pkType;

        private string reason;

        private string typeString;

        public PkConditionType PkType
        {
            get { return pkType; }
            set
            {
                pkType = value;
                // Setting PkType refreshes TypeString through GetEnumResultString, so PkType =
                // RequestTeacher yields 任课教师. A later direct TypeString assignment overrides that
                // until PkType is set again. If PkType is never set, TypeString stays null.
                TypeString = value.GetEnumResultString();
            }
        }

        /// <summary>
        /// 检查和排课要求列表项文字
        /// </summary>
        public string Reason
        {
            get { return reason; }
            set
            {
                reason = value;
            }
        }

        /// <summary>
        /// 检查和排课类型文字
        /// </summary>
        public string TypeString
        {
            get { return typeString; }
            set
            {
                typeString = value;
            }
        }
    }
}
