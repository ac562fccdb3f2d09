/*
 * Closes Photo over User and Office, and each passes its own default Path string to the base
 * constructor.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Core.Db.Models
{
    public class PhotoUser : Photo<User>
    {
        public PhotoUser()
            : base("user")
        {
        }
    }
    public class PhotoOffice : Photo<Office>
    {
        public PhotoOffice()
            : base("office")
        {
        }
    }
}
