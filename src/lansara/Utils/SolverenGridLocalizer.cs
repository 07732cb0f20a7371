/*
 * Supplies French display text for the DevExpress mobile data grid by subclassing its
 * GridLocalizer and pairing each GridStringId with a string through AddString. All the work
 * happens in the constructor: the base localizer is built first, then each AddString call binds
 * one identifier to its text, so an instance is complete as soon as it exists. The class holds no
 * state of its own and has no other members. Many entries, such as operator symbols and most
 * function names, stay as symbols or English words rather than French.
 */
using DevExpress.Utils.Localization;
using DevExpress.Mobile.DataGrid.Localization;

namespace lansara.Utils{

	/// <summary>
	/// Sealed and internal, so this text table can only be reached by creating an instance inside
	/// this assembly. It changes the grid's wording only once code elsewhere makes this instance
	/// the localizer the grid uses.
	/// </summary>
	internal sealed class SolverenGridLocalizer : GridLocalizer
	{

		/// <summary>
		/// The explicit base() call only names the base constructor that C# would run anyway, and
		/// it runs before this body. The AddString calls below therefore always act on a fully
		/// built GridLocalizer.
		/// </summary>
		public SolverenGridLocalizer() : base()
		{
			// Each identifier is passed once in this list. Several different identifiers share the
			// same text, such as "Annuler", "Maintenant" and "Aujourd'hui", and each pairing stays
			// independent of the others.
			AddString(GridStringId.LoadingAdapter, "Chargement...");
			AddString(GridStringId.AllFilter, "(Tous)");
			// On and Off stay as the English uppercase words, matching the uppercase summary
			// captions that follow.
			AddString(GridStringId.Off, "OFF");
			AddString(GridStringId.On, "ON");
			AddString(GridStringId.AvgCaption, "AVG");
			AddString(GridStringId.CountCaption, "COUNT");
			AddString(GridStringId.RangeDateTimeMax, "VAL");
			AddString(GridStringId.MaxCaption, "MAX");
			AddString(GridStringId.MinCaption, "MIN");
			// The new-row value is a single space character, so the field shows as blank while the
			// string itself is not empty.
			AddString(GridStringId.GridInplaceNewRowValue, " ");
			AddString(GridStringId.SumCaption, "SUM");
			AddString(GridStringId.RangeNumericMax, "0");
			// The column customization dialog takes three strings: its caption and its two
			// buttons. "OK" is kept as is because French uses the same word.
			AddString(GridStringId.CustomizationDialogCaption, "Choisir Les Colonnes");
			AddString(GridStringId.CustomizationDialogCancelButton, "Annuler");
			AddString(GridStringId.CustomizationDialogOkButton, "OK");
			// The multiple-editing dialog follows the same caption, OK and Cancel pattern as the
			// customization dialog above, with "Appliquer" as its confirm label.
			AddString(GridStringId.MultipleEditingDialogCaption, "Modifier des valeurs");
			AddString(GridStringId.MultipleEditingDialogOkButton, "Appliquer");
			AddString(GridStringId.MultipleEditingDialogCancelButton, "Annuler");
			// The aggregate names shown in filters use title case here, while the summary captions
			// above use uppercase. Both spellings are kept because they are separate identifiers.
			AddString(GridStringId.FunctionAvgFilterCaption, "Avg");
			AddString(GridStringId.FunctionCountFilterCaption, "Count");
			AddString(GridStringId.FunctionExistsFilterCaption, "Exists");
			AddString(GridStringId.FunctionMaxFilterCaption, "Max");
			AddString(GridStringId.FunctionMinFilterCaption, "Min");
			AddString(GridStringId.FunctionSumFilterCaption, "Sum");
			// Operators that read as words (Entre, Comme, Et, Ou, Dans) are translated. Purely
			// symbolic operators keep their usual math or bitwise symbols, so they read the same
			// in any language.
			AddString(GridStringId.BetweenOperator, "Entre");
			AddString(GridStringId.BitwiseAndOperator, "&");
			AddString(GridStringId.BitwiseOrOperator, "|");
			AddString(GridStringId.BitwiseXOrOperator, "^");
			AddString(GridStringId.DivideOperator, "/");
			AddString(GridStringId.EqualOperator, "=");
			AddString(GridStringId.GreaterOperator, ">");
			AddString(GridStringId.GreaterOrEqualOperator, ">=");
			AddString(GridStringId.LessOperator, "<");
			AddString(GridStringId.LessOrEqualOperator, "<=");
			AddString(GridStringId.LikeOperator, "Comme");
			AddString(GridStringId.MinusOperator, "-");
			AddString(GridStringId.ModuloOperator, "%");
			AddString(GridStringId.MultiplyOperator, "*");
			AddString(GridStringId.NotEqualOperator, "<>");
			AddString(GridStringId.PlusOperator, "+");
			// Function names are mostly left as their English identifiers, because they name
			// expression-language functions rather than describe them.
			AddString(GridStringId.FunctionAbs, "Abs");
			AddString(GridStringId.FunctionAcos, "Acos");
			// The Add* date functions mix the English verb with a French unit, for example "Add
			// jours" for adding days.
			AddString(GridStringId.FunctionAddDays, "Add jours");
			AddString(GridStringId.FunctionAddHours, "Add heures");
			AddString(GridStringId.FunctionAddMilliSeconds, "Add millisecondes");
			AddString(GridStringId.FunctionAddMinutes, "Add minutes");
			AddString(GridStringId.FunctionAddMonths, "Add mois");
			AddString(GridStringId.FunctionAddSeconds, "Add secondes");
			AddString(GridStringId.FunctionAddTicks, "Add ticks");
			AddString(GridStringId.FunctionAddTimeSpan, "Add time span");
			AddString(GridStringId.FunctionAddYears, "Add annees");
			AddString(GridStringId.FunctionAscii, "Ascii");
			AddString(GridStringId.FunctionAsin, "Asin");
			AddString(GridStringId.FunctionAtn, "Atn");
			AddString(GridStringId.FunctionAtn2, "Atn2");
			AddString(GridStringId.FunctionBigMul, "Big mul");
			AddString(GridStringId.FunctionCeiling, "Ceiling");
			AddString(GridStringId.FunctionChar, "Char");
			AddString(GridStringId.FunctionCharIndex, "Char index");
			AddString(GridStringId.FunctionConcat, "Concat");
			AddString(GridStringId.FunctionContains, "Contient");
			AddString(GridStringId.FunctionCos, "Cos");
			AddString(GridStringId.FunctionCosh, "Cosh");
			// FunctionCustom is translated, but its non-deterministic variant stays in English.
			AddString(GridStringId.FunctionCustom, "Personnaliser");
			AddString(GridStringId.FunctionCustomNonDeterministic, "Custom non deterministic");
			// The DateDiff* family follows the same pattern: the English prefix "Date diff" is
			// followed by a French unit in the singular.
			AddString(GridStringId.FunctionDateDiffDay, "Date diff jour");
			AddString(GridStringId.FunctionDateDiffHour, "Date diff heure");
			AddString(GridStringId.FunctionDateDiffMilliSecond, "Date diff milliseconde");
			AddString(GridStringId.FunctionDateDiffMinute, "Date diff minute");
			AddString(GridStringId.FunctionDateDiffMonth, "Date diff mois");
			AddString(GridStringId.FunctionDateDiffSecond, "Date diff seconde");
			AddString(GridStringId.FunctionDateDiffTick, "Date diff tick");
			AddString(GridStringId.FunctionDateDiffYear, "Date diff année");
			AddString(GridStringId.FunctionEndsWith, "Fini par");
			AddString(GridStringId.FunctionExp, "Exp");
			AddString(GridStringId.FunctionFloor, "Floor");
			AddString(GridStringId.FunctionGetDate, "Get date");
			AddString(GridStringId.FunctionGetDayOfMonth, "Get jour");
			AddString(GridStringId.FunctionGetDayOfWeek, "Get jour de la semaine");
			AddString(GridStringId.FunctionGetDayOfYear, "Get jour de l'annee");
			AddString(GridStringId.FunctionGetHour, "Get heure");
			AddString(GridStringId.FunctionGetMillisecond, "Get milliseconde");
			AddString(GridStringId.FunctionGetMinute, "Get minute");
			AddString(GridStringId.FunctionGetMonth, "Get mois");
			AddString(GridStringId.FunctionGetSecond, "Get seconde");
			AddString(GridStringId.FunctionGetTimeOfDay, "Get heure du jour");
			AddString(GridStringId.FunctionGetYear, "Get année");
			// Iif keeps its English function name. The null checks just below are written as
			// French phrases.
			AddString(GridStringId.FunctionIif, "Iif");
			AddString(GridStringId.FunctionInsert, "Inserer");
			AddString(GridStringId.FunctionIsNull, "Est nul");
			AddString(GridStringId.FunctionIsNullOrEmpty, "Est nul ou vide");
			// The relative date-range labels are phrased as "Est ..." predicates. The shorter
			// range names further down (Aujourd'hui, Demain, Hier) are bare nouns.
			AddString(GridStringId.RangeDateTimeAfterThisYear, "Est au - delà de cette année");
			AddString(GridStringId.RangeDateTimeEarlierThisMonth, "Est plus tôt dans le mois");
			AddString(GridStringId.RangeDateTimeEarlierThisWeek, "Est plus tôt dans la semaine");
			AddString(GridStringId.RangeDateTimeEarlierThisYear, "Est plus tôt dans l'année");
			AddString(GridStringId.RangeDateTimeLastWeek, "Est la semaine passé");
			AddString(GridStringId.RangeDateTimeLaterThisMonth, "Est plus tard dans le mois");
			AddString(GridStringId.RangeDateTimeLaterThisWeek, "Est plus tard cette semaine");
			AddString(GridStringId.RangeDateTimeLaterThisYear, "Est plus tard dans l'année");
			AddString(GridStringId.RangeDateTimeNextWeek, "Est la semaine prochaine");
			AddString(GridStringId.RangeDateTimeOlder, "Est antérieur à cette année");
			AddString(GridStringId.RangeDateTimeIsToday, "Est aujourd'hui");
			AddString(GridStringId.RangeDateTimeIsTomorrow, "Est demain");
			AddString(GridStringId.RangeDateTimeIsYesterday, "Est hier");
			// FunctionLen sits among the date-range entries. Order does not matter here, because
			// each call is keyed by its own identifier.
			AddString(GridStringId.FunctionLen, "Len");
			AddString(GridStringId.RangeDateTimeAfterTomorrow, "Après demain");
			AddString(GridStringId.RangeDateTimeLastMonth, "Le mois dernier");
			AddString(GridStringId.RangeDateTimeNextMonth, "Le mois prochain");
			AddString(GridStringId.RangeDateTimeNextsevenDays, "La semaine prochaine");
			AddString(GridStringId.RangeDateTimeNextYear, "L'année prochaine");
			AddString(GridStringId.RangeDateTimeNow, "Maintenant");
			AddString(GridStringId.RangeDateTimeThisMonth, "Ce mois");
			AddString(GridStringId.RangeDateTimeThisWeek, "Cette semaine");
			AddString(GridStringId.RangeDateTimeThisYear, "Cette année");
			AddString(GridStringId.RangeDateTimeToday, "Aujourd'hui");
			AddString(GridStringId.RangeDateTimeTomorrow, "Demain");
			AddString(GridStringId.RangeDateTimeTwoWeek, "Dans 2 semaines");
			AddString(GridStringId.RangeDateTimeYesterday, "Hier");
			// The Log, Log10, Lower, Max and Min function names stay in English.
			AddString(GridStringId.FunctionLog, "Log");
			AddString(GridStringId.FunctionLog10, "Log10");
			AddString(GridStringId.FunctionLower, "Lower");
			AddString(GridStringId.FunctionMax, "Max");
			AddString(GridStringId.FunctionMin, "Min");
			// FunctionMonthListAll and FunctionNotUsedDateTimeNow reuse the words already given to
			// AllFilter-style and "now" entries: "Tous" and "Maintenant".
			AddString(GridStringId.FunctionMonthListAll, "Tous");
			AddString(GridStringId.FunctionNotUsedDateTimeNow, "Maintenant");
			AddString(GridStringId.FunctionPadLeft, "Pad left");
			AddString(GridStringId.FunctionPadRight, "Pad right");
			AddString(GridStringId.FunctionPower, "Power");
			AddString(GridStringId.FunctionRemove, "Supprimer");
			AddString(GridStringId.FunctionReplace, "Remplacer");
			AddString(GridStringId.FunctionReverse, "Inverser");
			AddString(GridStringId.FunctionRnd, "Rnd");
			AddString(GridStringId.FunctionRound, "Round");
			AddString(GridStringId.FunctionSign, "Sign");
			AddString(GridStringId.FunctionSin, "Sin");
			AddString(GridStringId.FunctionSinh, "Sinh");
			AddString(GridStringId.FunctionSqr, "Sqr");
			AddString(GridStringId.FunctionStartsWith, "Commence avec");
			AddString(GridStringId.FunctionSubstring, "Substring");
			AddString(GridStringId.FunctionTan, "Tan");
			AddString(GridStringId.FunctionTanh, "Tanh");
			AddString(GridStringId.FunctionToday, "Aujourd'hui");
			AddString(GridStringId.FunctionToDecimal, "To decimal");
			AddString(GridStringId.FunctionToDouble, "To double");
			AddString(GridStringId.FunctionToFloat, "To float");
			AddString(GridStringId.FunctionToInt, "To int");
			AddString(GridStringId.FunctionToLong, "To long");
			AddString(GridStringId.FunctionToStr, "To str");
			AddString(GridStringId.FunctionTrim, "Trim");
			AddString(GridStringId.FunctionUpper, "Upper");
			AddString(GridStringId.FunctionUtcNow, "Utc now");
			// The logical operators And and Or are translated, while the bitwise text entries
			// below keep symbols except the shift and exclusive-or wordings.
			AddString(GridStringId.AndOperator, "Et");
			AddString(GridStringId.OrOperator, "Ou");
			AddString(GridStringId.InOperator, "Dans");
			AddString(GridStringId.IsNotNull, "N'est pas nul");
			AddString(GridStringId.NotLikeOperator, "N'est pas comme");
			// The unary negation and bitwise subtraction entries both use a plain minus sign, the
			// same as MinusOperator.
			AddString(GridStringId.TextBitwiseNot, "~");
			AddString(GridStringId.TextBitwiseSift, "Décalage");
			AddString(GridStringId.TextBitwiseSubtraction, "-");
			AddString(GridStringId.TextBitwiseXOr, "Ou exclusif");
			AddString(GridStringId.TextNegation, "-");
			// The value is one string with entries separated by semicolons, including runs of
			// empty entries between the labelled ones. The code gives no per-entry keys, so keep
			// every separator when editing any single label.
			AddString(GridStringId.RangeDateTimeCustomDateLists, "Au delà; Dernier mois; Plus tôt ce mois; Il y a trois semaine; Il y a deux semaine; La semaine dernière; ; ; ; ; ; ; ; Hier; Aujourd'hui;Demain;;;;;;;;La semaine prochaine;Dans deux semaines;Dans trois semaines;Plus tard ce mois;Le mois prochain;Au-delà du prochain mois;");
			// Keep the {0} placeholder when editing this text. If it goes through composite
			// formatting, a stray single brace would throw a FormatException. This caption starts
			// with a space, but its description does not.
			AddString(GridStringId.MenuGroupItemGroupByOnly, " Groupe de '{0}'");
			AddString(GridStringId.MenuGroupItemGroupByOnlyDescription, "Groupe de '{0}'.");
			// Each menu item below comes as a caption plus a description, and the description is
			// the same text ending with a period.
			AddString(GridStringId.MenuGroupItemClear, "Annuler le regroupement");
			AddString(GridStringId.MenuGroupItemClearDescription, "Annuler le regroupement.");
			// These summary menu items and the group-summary items from MenuGroupSummartItemAvg
			// onward are separate identifiers, so each set needs its own translation.
			AddString(GridStringId.MenuSummartItemAvg, "Moyenne");
			AddString(GridStringId.MenuSummartItemAvgDescription, "Moyenne.");
			AddString(GridStringId.MenuSummartItemCount, "Comte");
			AddString(GridStringId.MenuSummartItemCountDescription, "Comte.");
			AddString(GridStringId.MenuSummartItemMax, "Max");
			AddString(GridStringId.MenuSummartItemMaxDescription, "Max.");
			AddString(GridStringId.MenuSummartItemMin, "Min");
			AddString(GridStringId.MenuSummartItemMinDescription, "Min.");
			AddString(GridStringId.MenuSummartItemNone, "Aucun");
			AddString(GridStringId.MenuSummartItemNoneDescription, "Aucun.");
			AddString(GridStringId.MenuSummartItemSum, "Somme");
			AddString(GridStringId.MenuSummartItemSumDescription, "Somme.");
			// Sort menu items: ascending, descending and no sort, each with its period-terminated
			// description.
			AddString(GridStringId.MenuSortItemAsc, "Tri croissant");
			AddString(GridStringId.MenuSortItemAscDescription, "Tri croissant.");
			AddString(GridStringId.MenuSortItemDesc, "Tri décroissant");
			AddString(GridStringId.MenuSortItemDescDescription, "Tri décroissant.");
			AddString(GridStringId.MenuSortItemNoSort, "Aucun tri");
			AddString(GridStringId.MenuSortItemNoSortDescription, "Aucun tri.");
			// Group-summary captions repeat the wording of the plain summary menu. The Count entry
			// here uses "Compte".
			AddString(GridStringId.MenuGroupSummartItemAvg, "Moyenne");
			AddString(GridStringId.MenuGroupSummartItemAvgDescription, "Moyenne.");
			AddString(GridStringId.MenuGroupSummartItemCount, "Compte");
			AddString(GridStringId.MenuGroupSummartItemCountDescription, "Compte.");
			AddString(GridStringId.MenuGroupSummartItemMax, "Max");
			AddString(GridStringId.MenuGroupSummartItemMaxDescription, "Max.");
			AddString(GridStringId.MenuGroupSummartItemMin, "Min");
			AddString(GridStringId.MenuGroupSummartItemMinDescription, "Min.");
			AddString(GridStringId.MenuGroupSummartItemNone, "Aucun");
			AddString(GridStringId.MenuGroupSummartItemNoneDescription, "Aucun.");
			AddString(GridStringId.MenuGroupSummartItemSum, "Somme");
			AddString(GridStringId.MenuGroupSummartItemSumDescription, "Somme.");
			// Column menu items for removing and editing a column. Only their descriptions add the
			// article "la".
			AddString(GridStringId.MenuColumnRemove, "Supprimer colonne");
			AddString(GridStringId.MenuColumnRemoveDescription, "Supprimer la colonne.");
			AddString(GridStringId.MenuColumnEdit, "Modifier colonne");
			AddString(GridStringId.MenuColumnEditDescription, "Modifier la colonne.");
			// The group panel menu entries, collapse all, expand all and column chooser, follow
			// the same caption and description pairing.
			AddString(GridStringId.MenuGroupPanelCollapseAll, "Réduire tous les groupes");
			AddString(GridStringId.MenuGroupPanelCollapseAllDescription, "Réduire tous les groupes.");
			AddString(GridStringId.MenuGroupPanelExpandAll, "Développez tous les groupes");
			AddString(GridStringId.MenuGroupPanelExpandAllDescription, "Développez tous les groupes.");
			// {0} is the grouped column's caption and {1} the group's value.
			AddString(GridStringId.GroupRowDisplayTextFormat, "{0} : {1}");
			// The column chooser entry is registered after GroupRowDisplayTextFormat, but it
			// belongs with the group panel menu items above.
			AddString(GridStringId.MenuGroupPanelColumnChooser, "Afficher le sélecteur de colonne");
			AddString(GridStringId.MenuGroupPanelColumnChooserDescription, "Afficher le sélecteur de colonne.");
			// ReasonUnknown supplies a generic internal-error message ending with an exclamation
			// mark.
			AddString(GridStringId.ReasonUnknown, "Erreur interne est survenue !");
			// This placeholder text is for the new-item row. It is separate from
			// GridInplaceNewRowValue, which holds a single space.
			AddString(GridStringId.NewRowPlaceholderText, "Cliquez ici pour ajouter une nouvelle ligne");
		}
	}
}
