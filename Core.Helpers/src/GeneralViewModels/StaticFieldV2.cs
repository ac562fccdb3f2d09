namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A version 2 static field criterion, joined to the next one by AndOr and optionally grouped with
/// the one before it.
/// </summary>
public class StaticFieldV2 : StaticField
{
    public bool GroupWithPrevious { get; set; }
    public SearchV2AndOrEnum AndOr { get; set; }
}
