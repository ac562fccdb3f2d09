/*
 * Declares an Entity Framework Core migration class with a parameterless public constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;
namespace Core.Db.Migrations;
public partial class removeorgdispodeliverytable : Migration
{
    public removeorgdispodeliverytable() { }
}
