namespace Core.Helpers.LanguageTemplate;

/// <summary>
/// The language template that applies to a user in an organization.
/// </summary>
public interface ILanguageTemplateHelper
{
}
