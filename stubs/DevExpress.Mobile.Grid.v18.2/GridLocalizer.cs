// Stand-in for DevExpress.Mobile.DataGrid.Localization (GridLocalizer, GridStringId): the grid's texts by id.
using System.Collections.Generic;
using DevExpress.Utils.Localization;

namespace DevExpress.Mobile.DataGrid.Localization
{
    public class GridLocalizer
    {
        readonly Dictionary<GridStringId, string> strings = new Dictionary<GridStringId, string>();

        // The localizer whose texts the grid shows.
        public static GridLocalizer Active { get; set; } = new GridLocalizer();

        protected void AddString(GridStringId id, string value) => strings[id] = value;

        /// <summary>
        /// In this stub, an id with no text added gives the id's own name, so GridStringId.Off
        /// gives "Off"; the DevExpress localizer gives its built-in English text for such an id
        /// instead.
        /// </summary>
        public string GetLocalizedString(GridStringId id) => strings.TryGetValue(id, out var value) ? value : LocalizerDefaults.For(id);
    }

    public enum GridStringId
    {
        LoadingAdapter, AllFilter, Off, On, AvgCaption, CountCaption, RangeDateTimeMax, MaxCaption, MinCaption,
        GridInplaceNewRowValue, SumCaption, RangeNumericMax, CustomizationDialogCaption,
        CustomizationDialogCancelButton, CustomizationDialogOkButton, MultipleEditingDialogCaption,
        MultipleEditingDialogOkButton, MultipleEditingDialogCancelButton, FunctionAvgFilterCaption,
        FunctionCountFilterCaption, FunctionExistsFilterCaption, FunctionMaxFilterCaption, FunctionMinFilterCaption,
        FunctionSumFilterCaption, BetweenOperator, BitwiseAndOperator, BitwiseOrOperator, BitwiseXOrOperator,
        DivideOperator, EqualOperator, GreaterOperator, GreaterOrEqualOperator, LessOperator, LessOrEqualOperator,
        LikeOperator, MinusOperator, ModuloOperator, MultiplyOperator, NotEqualOperator, PlusOperator, FunctionAbs,
        FunctionAcos, FunctionAddDays, FunctionAddHours, FunctionAddMilliSeconds, FunctionAddMinutes,
        FunctionAddMonths, FunctionAddSeconds, FunctionAddTicks, FunctionAddTimeSpan, FunctionAddYears,
        FunctionAscii, FunctionAsin, FunctionAtn, FunctionAtn2, FunctionBigMul, FunctionCeiling, FunctionChar,
        FunctionCharIndex, FunctionConcat, FunctionContains, FunctionCos, FunctionCosh, FunctionCustom,
        FunctionCustomNonDeterministic, FunctionDateDiffDay, FunctionDateDiffHour, FunctionDateDiffMilliSecond,
        FunctionDateDiffMinute, FunctionDateDiffMonth, FunctionDateDiffSecond, FunctionDateDiffTick,
        FunctionDateDiffYear, FunctionEndsWith, FunctionExp, FunctionFloor, FunctionGetDate, FunctionGetDayOfMonth,
        FunctionGetDayOfWeek, FunctionGetDayOfYear, FunctionGetHour, FunctionGetMillisecond, FunctionGetMinute,
        FunctionGetMonth, FunctionGetSecond, FunctionGetTimeOfDay, FunctionGetYear, FunctionIif, FunctionInsert,
        FunctionIsNull, FunctionIsNullOrEmpty, RangeDateTimeAfterThisYear, RangeDateTimeEarlierThisMonth,
        RangeDateTimeEarlierThisWeek, RangeDateTimeEarlierThisYear, RangeDateTimeLastWeek,
        RangeDateTimeLaterThisMonth, RangeDateTimeLaterThisWeek, RangeDateTimeLaterThisYear, RangeDateTimeNextWeek,
        RangeDateTimeOlder, RangeDateTimeIsToday, RangeDateTimeIsTomorrow, RangeDateTimeIsYesterday, FunctionLen,
        RangeDateTimeAfterTomorrow, RangeDateTimeLastMonth, RangeDateTimeNextMonth, RangeDateTimeNextsevenDays,
        RangeDateTimeNextYear, RangeDateTimeNow, RangeDateTimeThisMonth, RangeDateTimeThisWeek,
        RangeDateTimeThisYear, RangeDateTimeToday, RangeDateTimeTomorrow, RangeDateTimeTwoWeek,
        RangeDateTimeYesterday, FunctionLog, FunctionLog10, FunctionLower, FunctionMax, FunctionMin,
        FunctionMonthListAll, FunctionNotUsedDateTimeNow, FunctionPadLeft, FunctionPadRight, FunctionPower,
        FunctionRemove, FunctionReplace, FunctionReverse, FunctionRnd, FunctionRound, FunctionSign, FunctionSin,
        FunctionSinh, FunctionSqr, FunctionStartsWith, FunctionSubstring, FunctionTan, FunctionTanh, FunctionToday,
        FunctionToDecimal, FunctionToDouble, FunctionToFloat, FunctionToInt, FunctionToLong, FunctionToStr,
        FunctionTrim, FunctionUpper, FunctionUtcNow, AndOperator, OrOperator, InOperator, IsNotNull, NotLikeOperator,
        TextBitwiseNot, TextBitwiseSift, TextBitwiseSubtraction, TextBitwiseXOr, TextNegation,
        RangeDateTimeCustomDateLists, MenuGroupItemGroupByOnly, MenuGroupItemGroupByOnlyDescription,
        MenuGroupItemClear, MenuGroupItemClearDescription, MenuSummartItemAvg, MenuSummartItemAvgDescription,
        MenuSummartItemCount, MenuSummartItemCountDescription, MenuSummartItemMax, MenuSummartItemMaxDescription,
        MenuSummartItemMin, MenuSummartItemMinDescription, MenuSummartItemNone, MenuSummartItemNoneDescription,
        MenuSummartItemSum, MenuSummartItemSumDescription, MenuSortItemAsc, MenuSortItemAscDescription,
        MenuSortItemDesc, MenuSortItemDescDescription, MenuSortItemNoSort, MenuSortItemNoSortDescription,
        MenuGroupSummartItemAvg, MenuGroupSummartItemAvgDescription, MenuGroupSummartItemCount,
        MenuGroupSummartItemCountDescription, MenuGroupSummartItemMax, MenuGroupSummartItemMaxDescription,
        MenuGroupSummartItemMin, MenuGroupSummartItemMinDescription, MenuGroupSummartItemNone,
        MenuGroupSummartItemNoneDescription, MenuGroupSummartItemSum, MenuGroupSummartItemSumDescription,
        MenuColumnRemove, MenuColumnRemoveDescription, MenuColumnEdit, MenuColumnEditDescription,
        MenuGroupPanelCollapseAll, MenuGroupPanelCollapseAllDescription, MenuGroupPanelExpandAll,
        MenuGroupPanelExpandAllDescription, GroupRowDisplayTextFormat, MenuGroupPanelColumnChooser,
        MenuGroupPanelColumnChooserDescription, ReasonUnknown, NewRowPlaceholderText
    }
}
