/*
 * Clickable entry for an unfinished week or view object; its command forwards the click to a
 * handler.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models.Enums;
namespace RenbeZo.Models.View
{
    public class UnfinishWeekEnitiy
    {
        public string DisplayName { get; set; }

        public bool IsWeek { get; set; }

        public string ViewObjectId { get; set; }

        public ViewLevelEnum UnfinishEntityViewLevel { get; set; }

        public ICommand OnClick { get; set; }
        public Action<object, string> OnClickEvevtHandle { get; set; }
        
        public UnfinishWeekEnitiy()
        {
            OnClick = new RelayCommand<string>(o =>
            {
                // The handler is read when the command runs, so it can be assigned after
                // construction; with none set, the click is ignored. The sender passed is this
                // entry and the second argument is the command parameter.
                if (OnClickEvevtHandle != null)
                {
                    OnClickEvevtHandle(this, o);
                }
            });
        }
    }
}
