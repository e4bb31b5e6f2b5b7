namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// States and filters of tree items: scheduled state (0 all, 2 finished, 4 unfinished), course dimension (9 理论/实操, 10 实操, 11 理论), electives and choices.
    /// </summary>
    public enum TreeItemState
    {
        All = 0,
        全部 = 0,
        TreeNode_All = 0,
        Type_All = 0,
        ScheduleComplete = 2,
        ScheduleCompleteNo = 4,
        ScheduleCompleteYes = 6,
        ScheduleCompleteOver = 7,
        LLANDSC = 9,
        SC = 10,
        LL = 11,
        Auto = 12,
        NoAllAuto = 13,
        ButtonPkDisabled = 14,
        ButtonStaresDisabled = 15,
        ButtonPk2 = 16,
        Type_None = 17,
        ElectivesNo = 18,
        ElectivesYes = 19,
        ElectivesNill = 20,
        Radio2 = LL,
        Radio1 = SC,
        Original = 23,
        TreeNode_Unfinish = 24,
        TreeNode_Finish = 25,
        TreeNode_ZeroHour = 26,
        TreeNode_OnGoing = 27,
        BX = 28,
        ANZHUAN = 29,
        BK = 30
    }
}
