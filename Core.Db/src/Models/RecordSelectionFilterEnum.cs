/*
 * Record filter kinds, plain criteria or custom-field criteria, numbered from 1.
 */
namespace Core.Db.Models;

public enum RecordSelectionFilterEnum
{
    Criteria = 1,
    CriteriaCustomField = 2
}
