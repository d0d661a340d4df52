/*
 * Holds a variation label as a two-part multi-column value: part 0 is the variation ID and part 1
 * its label text, built either empty or from stored text.
 */
using Microsoft.SharePoint;

namespace Telrorio.CustomFields
{
    internal class VariationLabelsFieldValue : SPFieldMultiColumnValue
    {
        private const int NUMBER_FIELDS = 2;

        public VariationLabelsFieldValue()
           :base(NUMBER_FIELDS)
        {
        }

        public VariationLabelsFieldValue(string value)
            : base(value)
        { }


        public string VariationId       { get { return this[0]; } set { this[0] = value;} }
        public string VariationValue { get { return this[1]; } set { this[1] = value; } }
    }
}
