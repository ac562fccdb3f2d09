/*
 * Import database context with ImportCells and a generic BulkInsert that copies a list of T into a
 * named SQL Server table through SqlBulkCopy and an in-memory DataTable.
 */
using Core.Db.ImporterModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Db
{
    public class TrackerImportContext : DbContext
    {
        public virtual DbSet<ImportCell> ImportCells { get; set; }

        public TrackerImportContext(DbContextOptions options) : base(options)
        {
        }
        protected TrackerImportContext()
        {
        }

        public virtual async Task BulkInsert<T>(string tableName,
            IList<T> list)
        {
            // BatchSize equals the list length, so all rows go in one batch. An empty list gives
            // zero, which SqlBulkCopy also treats as a single batch.
            using (var bulkCopy = new SqlBulkCopy(Database.GetConnectionString())
            { BatchSize = list.Count, DestinationTableName = tableName })
            {
                var table = new DataTable();

                // Only properties whose type is an enum or lives in the System namespace, such as
                // int, string, DateTime, Guid or Nullable<T>, become columns. Collections and
                // other classes are skipped.
                var props = TypeDescriptor.GetProperties(typeof(T))
                    .Cast<PropertyDescriptor>()
                    .Where(propertyInfo => propertyInfo.PropertyType.Namespace.Equals("System") || propertyInfo.PropertyType.IsEnum)
                    .ToArray();

                foreach (var propertyInfo in props)
                {
                    // Source and destination columns share the property name, so the target table
                    // must use the same column names.
                    bulkCopy.ColumnMappings.Add(propertyInfo.Name, propertyInfo.Name);
                    // DataTable columns cannot be Nullable<T>, so a long? property becomes a long
                    // column.
                    table.Columns.Add(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
                }

                // Rows.Add copies the array into a new row, so one buffer serves every item. Its
                // order matches the columns added above.
                var values = new object[props.Length];
                foreach (var item in list)
                {
                    for (var i = 0; i < values.Length; i++)
                    {
                        values[i] = props[i].GetValue(item);
                    }

                    table.Rows.Add(values);
                }

                await bulkCopy.WriteToServerAsync(table);
            }
        }
    }
}
