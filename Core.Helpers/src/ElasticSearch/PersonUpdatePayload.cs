/*
 * Holds a serialized person document, a name-changed flag, a retry count and the current step,
 * which starts at UpdateDocToEs.
 */
using Core.Db.ElasticSearch;

namespace Core.Helpers.ElasticSearch
{
  public class PersonUpdatePayload : IEsPayload
  {
    public string BsonDoc { set; get; } 
    public bool NameChanged { set; get; }
    public int Retries { set; get; } = 0;
    public PersonUpdateStepEnum CurrentStep { set; get; } = PersonUpdateStepEnum.UpdateDocToEs;
  }
}
