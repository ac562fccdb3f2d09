/*
 * Join row pairing a group with a user through the Group_Id and User_Id keys.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class GroupUser
{
        
    public long Group_Id { get; set; }

    [ForeignKey("Group_Id")]
    public Group Group { get; set; }

    public long User_Id { get; set; }

    [ForeignKey("User_Id")]
    public User User { get; set; }
}
