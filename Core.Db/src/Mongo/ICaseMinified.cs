/*
 * Slim case shape: id, number, offense type, and officers and officer groups, each held as an id
 * list and a name list.
 */
using System.Collections.Generic;

namespace Core.Db.Mongo;

public interface ICaseMinified
{

    long Id { get; set; }
    string CaseNumber { get; set; }
    public ICollection<long> CaseOfficerIds{ get; set; }
    public ICollection<string> CaseOfficers { get; set; }
    public ICollection<long> CaseOfficerGroupIds { get; set; }
    public ICollection<string> CaseOfficerGroups { get; set; }
    string OffenseType { get; set; }
    long OffenseTypeId { get; set; }
}
