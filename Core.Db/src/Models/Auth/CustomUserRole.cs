/*
 * Identity user-to-role link row using long keys on both sides.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomUserRole : IdentityUserRole<long>
{
}
