#nullable disable

using Core.Repository;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20220929050304_SupervisorCustomMessage")]
    public partial class SupervisorCustomMessage : Migration
    {
        
    }
}
