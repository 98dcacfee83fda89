/*
 * Holds one student assignment in an imported week: student, assistant, part type and study
 * number.
 */
using System;

namespace MSAToolsLibrary.Importer
{
    public class MSAHistoryItemStudent
    {
        public string Name { get; set; }
        public string Assistant { get; set; }
        public string Type { get; set; }
        public string Study { get; set; }

        /// <summary>
        /// Study starts as "0", so padded items are written with Counsel "0".
        /// </summary>
        public MSAHistoryItemStudent()
        {
            this.Name = string.Empty;
            this.Assistant = string.Empty;
            this.Type = string.Empty;
            this.Study = "0";
        }
    }
}
