/*
 * Root of the ui json: version, product, source text, log functions and groups. Validate checks,
 * in order, that the version is set, that the source text is set, that groups exist, and that row
 * keys are unique over all groups. It throws the exception for the first failed check, so a json
 * missing both version and source reports only the version.
 */
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Models.GenericUiModel.Exceptions;
using Meldator.Bim2.Common.Models.GenericUiModel.Groups;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel
{
    public class Ui
    {
        public string Version { get; set; }

        public string Product { get; set; }

        [JsonProperty("log_functions")]
        public IEnumerable<LogFunction> LogFunctions { get; set; } = Enumerable.Empty<LogFunction>();

        public IEnumerable<BaseGroup> Groups { get; set; }

        [JsonProperty("source")]
        public string SourceValue { get; set; }

        public Source ApiSource { get; set; }

        public void Validate()
        {
            // Version must be defined
            if (string.IsNullOrEmpty(Version)) throw new NoVersionDefinedException();

            // Source must be set
            if (string.IsNullOrEmpty(SourceValue)) throw new NoApiDefinedException();

            // Groups must be defined in the ui
            if (Groups == null) throw new NoGroupsException();

            // Keys in ui are not allowed to be a duplicate
            var definedKeys = new List<string>();
            // Keys are collected over all groups, not per group. Two groups that each hold a row
            // "width" throw DuplicateKeyException("width"). Two rows without a key also count as
            // duplicates, because List.Contains matches null.
            foreach (var group in Groups)
                foreach (var row in group.Rows)
                {
                    if (definedKeys.Contains(row.Key))
                        throw new DuplicateKeyException(row.Key);

                    definedKeys.Add(row.Key);
                }
        }
    }
}
