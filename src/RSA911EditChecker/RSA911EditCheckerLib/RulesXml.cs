using System.Collections.Generic;
using System.Xml.Serialization;

namespace RSA911EditCheckerLib
{
    /// <summary>
    /// The rules as read from each ElementN.xml of a rule set, and the version of the latest rules.
    /// </summary>
    public class RulesXml
    {
        /// <summary>
        /// Set by RulesEngine.ReadFirstRule from the first file of the latest rules.
        /// </summary>
        public static string RsaRulesVersion { get; set; }
        public static string RSARulesModifiedDate { get; set; }

        public class RsaRules
        {
            [XmlAttribute]
            public string Version { get; set; }
            [XmlAttribute]
            public string ModifiedDate { get; set; }
            [XmlAttribute]
            public int ElementNumber { get; set; }
            [XmlAttribute]
            public string ElementName { get; set; }
            /// <summary>
            /// EditCheck elements sit directly under RsaRules, and a file with none gives an empty
            /// list.
            /// </summary>
            [XmlElement("EditCheck")]
            public List<EditCheck> EditChecks { get; set; } = new List<EditCheck>();
        }

        public class EditCheck
        {
            [XmlAttribute]
            public string ErrorMessage { get; set; }
            //A SQL condition over the extract table that is true for each row in error
            [XmlText]
            public string Condition { get; set; }
        }
    }
}
