/*
 * Represents one view-level entry with a status and a delete command, and only Status raises
 * change notifications. The constructor wires DeleteCommand to pass this entry's ID to
 * DeleteAction, which the owner must assign. While DeleteAction is null, executing the command
 * does nothing.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    public class CollectionInfo : ViewModelBase
    {
        public CollectionInfo()
        {
            DeleteCommand = new RelayCommand(() =>
            {
                if (DeleteAction != null)
                {
                    // ID is read when the command runs, not when the command is built, so the
                    // current ID at that moment is what gets passed.
                    DeleteAction(ID);
                }
            });
        }

        public string ID { get; set; }

        public ViewLevelEnum ViewLevel { get; set; }

        public string ViewLevelId { get; set; }

        public string ViewLevelName { get; set; }

        public string ViewLevelFullName { get; set; }

        TreeItemState mStatus;
        public TreeItemState Status
        {
            get { return mStatus; }
            set
            {
                if (mStatus == value)
                    return;

                mStatus = value;
                base.RaisePropertyChanged("Status");
            }
        }

        public ICommand DeleteCommand { get; set; }

        public Action<string> DeleteAction { get; set; }
    }

}
