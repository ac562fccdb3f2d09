namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A media folder in a tree, with its parent and the number of media it holds.
/// </summary>
public class MediaFoldersTreeView
{
    public long Id { get; set; }
    public long ParentId { get; set; }
    public long EntityId { get; set; }
    public string Name { get; set; }
    public long MediaAmount { get; set; }
}
