/*
 * Plain data holder for a division: id, name, description, optional commander id, unit and user
 * counts and an organization id, the last three defaulting to zero.
 */
namespace Core.Helpers.Divisions
{
  public class DivisionViewModel
  {
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public long? CommanderId { get; set; }

    public long NumberOfUnits { get; set; } = 0;
    public long NumberOfUsers { get; set; } = 0;
    public long OrganizationId { get; set; } = 0;
  }
}
