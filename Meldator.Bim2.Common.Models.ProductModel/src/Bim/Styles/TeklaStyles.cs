/*
 * Maps the styles block of the bim model JSON into two part groups, each with a class number, a
 * list of part names, and either a material with a main part or a grade.
 */
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Styles {
    public class TeklaStyles {
        [JsonProperty("meldator_parts")]
        public Meldator_Parts MeldatorParts { get; set; }

        [JsonProperty("non_meldator_parts")]
        public Non_Meldator_Parts NonMeldatorParts { get; set; }


        public class Meldator_Parts {
            public string material { get; set; }
            /// <summary>
            /// The JSON key class is read into _class because class is reserved in C#.
            /// </summary>
            [JsonProperty("class")]
            public int _class { get; set; }
            public string main_part { get; set; }
            public string[] parts { get; set; }
        }

        public class Non_Meldator_Parts {
            [JsonProperty("class")]
            public int _class { get; set; }
            public string grade { get; set; }
            public string[] parts { get; set; }
        }
    }
}
