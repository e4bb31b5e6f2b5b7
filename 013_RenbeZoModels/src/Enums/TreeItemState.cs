namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// States and filters of tree items (scheduled state, electives, radio choices).
    /// </summary>
    public enum TreeItemState
    {
        Auto = 0,
        NoAllAuto = 1,
        ButtonPkDisabled = 2,
        ButtonStaresDisabled = 3,
        ButtonPk2 = 4,
        Type_None = 5,
        ElectivesNo = 6,
        ElectivesYes = 7,
        ElectivesNill = 8,
        All = 9,
        ScheduleComplete = 10,
        ScheduleCompleteYes = 11,
        ScheduleCompleteNo = 12,
        ScheduleCompleteOver = 13,
        Radio2 = 14,
        Radio1 = 15,
        Type_All = 16,
        Original = 17,
        TreeNode_Unfinish = 18,
        TreeNode_Finish = 19,
        TreeNode_All = 20,
        TreeNode_ZeroHour = 21,
        TreeNode_OnGoing = 22,
        BX = 23,
        ANZHUAN = 24,
        BK = 25,
        LLANDSC = 26,
        LL = 27,
        SC = 28,
        全部 = 29
    }
}
