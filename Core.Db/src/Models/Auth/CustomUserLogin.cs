/*
 * Identity external-login record whose user key type is long.
 */
using Microsoft.AspNetCore.Identity;

namespace Core.Db.Models.Auth;

public class CustomUserLogin : IdentityUserLogin<long>
{
}
