/*
 * Identity role claim for roles keyed by long ids.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomRoleClaim : IdentityRoleClaim<long>
{
}
