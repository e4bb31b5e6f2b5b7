/*
 * Groups condition items under one heading name for display. Both properties are plain field
 * wrappers with no change notification. Items stays null until assigned, so callers must set it
 * before adding entries.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class PKConditionView
    {
        private string pkConditionName;
        private List<PKConditionViewModelItem> items;

        public string PkConditionName
        {
            get { return pkConditionName; }
            set
            {
                pkConditionName = value;
            }
        }

        public List<PKConditionViewModelItem> Items
        {
            get { return items; }
            set
            {
                items = value;
            }
        }
    }
}
