/*
 * Reads dot-separated sequential case ids such as "12.3.1": one method parses the leading number,
 * the other drops the last section to name the parent.
 */
using System;
using System.Linq;
using Core.Db.Helpers;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Extensions
{
    public static class SequentialCaseIdExtensions
    {
        public static long GetFirstSection(this string sequentialCaseId)
        {
            try
            {
                return Convert.ToInt64(sequentialCaseId.Split('.')[0]);
            }
            catch
            {
                // Any failure, whether a non-numeric or empty first section, a number too big for
                // a long, or a null input, gives 0 instead of throwing.
                return 0;
            }
        }

        public static string GetParentSequentialCaseId(this string childSequentialCaseId)
        {
            var sections = childSequentialCaseId.Split('.');

            // An id with no dot, such as "12", is top-level and has no parent.
            if (sections.Length == 1)
            {
                return null;
            }
            // For "12.3.1" this keeps "12" and "3", and the join gives "12.3".
            var parentSections = sections.Take(sections.Length - 1).ToArray();
            var parentSequentialCaseId = string.Join(".", parentSections);
            return parentSequentialCaseId;
        }
    }
}
