/*
 * Copies only a user's id, names and user name into a new User, leaving every other property at
 * its default; a null user gives null.
 */
using Core.Db.Models;

namespace Core.Helpers.Extensions
{
    public static class UserExtensions
    {
        public static User? ToViewSafeUser(this User user)
        {
            if (user == null)
                return null;

            return new User()
            {
                Id = user.Id,
                FirstName = user.FirstName,
                LastName = user.LastName,
                MiddleName = user.MiddleName,
                UserName = user.UserName
            }; 
        }

    }
            
}
