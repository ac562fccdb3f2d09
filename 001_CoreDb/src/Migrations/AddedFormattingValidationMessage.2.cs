using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable
namespace Core.Db.Migrations
{
    public partial class AddedFormattingValidationMessage : Migration
    {
    }
}
