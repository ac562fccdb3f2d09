using Core.Db.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class PersonExpudgementOnCaseLevel : Migration
    {
    }
}
