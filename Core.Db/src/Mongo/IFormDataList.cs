/*
 * Holds a settable list of parsed form item view models.
 */
using System.Collections.Generic;

namespace Core.Db.Mongo;

public interface IFormDataList
{
    List<FormItemViewModel> FormDataParsed { get; set; }
}
