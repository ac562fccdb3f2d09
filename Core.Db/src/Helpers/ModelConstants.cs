/*
 * Shared constants. The two prefixes are built from the type names and the splitter, which gives
 * "group-" and "user-".
 */
namespace Core.Db.Helpers;

public class ModelConstants
{
    public const string UserGroupValueSplitter = "-";
    public const string UserType = "user";
    public const string UserGroupType = "group";

    public const string UserGroupValuePrefix = $"{UserGroupType}{UserGroupValueSplitter}";
    public const int ESMaxUpdateSize = 1000;
    public const string UserValuePrefix = $"{UserType}{UserGroupValueSplitter}";
}
