/*
 * Identity user claim whose user key type is long.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomUserClaim : IdentityUserClaim<long>
{
}
