/*
 * Arguments for attaching reason texts to a target course item, with a width and a flag for the
 * unscheduled list.
 */
using System.Collections.Generic;
using RenbeZo.Models.View;
namespace RenbeZo.Models.View
{
    public class AddReasonParam
    {
        public CourseItemEntity Target { get; set; }
        public List<string> Reasons { get; set; }//原因
        public double Width { get; set;}
        /// <summary>
        /// 是否排在未排课程里面
        /// </summary>
        public bool isNotSchedule { get; set; }
    }
}
