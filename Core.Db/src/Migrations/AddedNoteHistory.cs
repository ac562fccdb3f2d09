using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Core.Db;

namespace Core.Db.Migrations
{
    public partial class AddedNoteHistory : Migration
    {
    }
}
