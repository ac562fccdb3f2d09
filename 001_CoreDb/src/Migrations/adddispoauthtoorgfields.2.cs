using Core.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class adddispoauthtoorgfields:Migration
    {
        /// <summary>
        /// Migration tooling creates this class through its parameterless constructor, so keep one.
        /// </summary>
        public adddispoauthtoorgfields()
        {

        }
    }
}
