/*
 * Supplies the lookup tables that version 1 search builders use to choose a query type by its
 * FormSearchTypes value. The static table has five entries and the custom table has eighteen. A
 * search type missing from a table has no entry there, so a lookup for it finds nothing.
 * StartsWith appears in both tables but maps to different classes, which is why the Static and
 * Custom aliases qualify the shared names.
 */
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;
using Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;
using Custom = Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;
using Static = Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.ES.ESQueryTypes;

/// <summary>
/// Builds the version 1 tables. The types keep per-call state, so each call returns new instances.
/// </summary>
public class ESQueryTypesBuilder : IESQueryTypesBuilder
{
    /// <summary>
    /// Only the five calendar-relative custom types receive this helper.
    /// </summary>
    private readonly IDateTimeHelper _dateTimeHelper;

    public ESQueryTypesBuilder(IDateTimeHelper dateTimeHelper)
    {
        _dateTimeHelper = dateTimeHelper;
    }

    /// <summary>
    /// IsNot and IsNotAndDoesNotShowInList differ only for an empty value (see IsNot).
    /// </summary>
    public Dictionary<FormSearchTypes, IStaticEsQueryTypeBase> CreateStaticFieldTypes()
    {
        // IsNot is created twice with different flags, so two search types share one class.
        return new Dictionary<FormSearchTypes, IStaticEsQueryTypeBase>
        {
            { FormSearchTypes.Is, new Is() },
            { FormSearchTypes.IsNot, new IsNot(false) },
            { FormSearchTypes.IsNotAndDoesNotShowInList, new IsNot(true) },
            { FormSearchTypes.StartsWith, new Static.StartsWith() },
            { FormSearchTypes.Regex, new Static.Regex() }
        };
    }

    /// <summary>
    /// Custom.Equals is qualified so that the name is not read as the inherited object.Equals
    /// method.
    /// </summary>
    public Dictionary<FormSearchTypes, ICustomEsQueryTypeBase> CreateCustomFieldTypes()
    {
        // CurrentWeek, LastWeek, LastMonth, LastYear and MonthToDate take the date helper; all the
        // other types are built without arguments.
        return new Dictionary<FormSearchTypes, ICustomEsQueryTypeBase>
        {
            { FormSearchTypes.Equal, new Custom.Equals() },
            { FormSearchTypes.NotEqual, new NotEquals() },
            { FormSearchTypes.Contains, new Contains() },
            { FormSearchTypes.DoesNotContain, new DoesNotContain() },
            { FormSearchTypes.StartsWith, new Custom.StartsWith() },
            { FormSearchTypes.GreaterThan, new GreaterThan() },
            { FormSearchTypes.GreaterThanOrEqualTo, new GreaterThanOrEqualTo() },
            { FormSearchTypes.LessThan, new LessThan() },
            { FormSearchTypes.LessThanOrEqualTo, new LessThanOrEqualTo() },
            { FormSearchTypes.Exactly, new Exactly() },
            { FormSearchTypes.BetweenXAndY, new BetweenXAndY() },
            { FormSearchTypes.NewerThanX, new NewerThanX() },
            { FormSearchTypes.OlderThanX, new OlderThanX() },
            { FormSearchTypes.CurrentWeek, new CurrentWeek(_dateTimeHelper) },
            { FormSearchTypes.LastWeek, new LastWeek(_dateTimeHelper) },
            { FormSearchTypes.LastMonth, new LastMonth(_dateTimeHelper) },
            { FormSearchTypes.LastYear, new LastYear(_dateTimeHelper) },
            { FormSearchTypes.MonthToDate, new MonthToDate(_dateTimeHelper) }
        };
    }
}
