/*
 * Identity user token row whose user key type is long.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomUserToken : IdentityUserToken<long>
{
}
