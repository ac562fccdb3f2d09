/*
 * Identity role whose key is long instead of the default string.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomRole : IdentityRole<long>
{
}
