namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Queue payload for an item mass update sent to Elasticsearch.
/// </summary>
public class ItemMassUpdateRequest
{
}

/// <summary>
/// Queue payload for an item custom form mass update sent to Elasticsearch.
/// </summary>
public class ItemMassUpdateCustomFormRequest
{
}
