/*
 * Join row between a user group and a Tsk record, made of two underscore-named foreign key columns
 * and their navigations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class UserGroupTsk
{
    public long UserGroup_Id { get; set; }

    [ForeignKey("UserGroup_Id")]
    public UserGroup? UserGroup { get; set; }

    public long Tsk_Id { get; set; }

    [ForeignKey("Tsk_Id")]
    public Tsk? Tsk { get; set; }
}
