/*
 * Defines a two-part SharePoint field type whose stored string becomes a
 * VariationLabelsFieldValue. GetFieldValue parses stored text, FieldRenderingControl hands out the
 * editing control bound to this field's internal name, and GetValidatedString checks a value
 * before it is saved as text.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace Telrorio.CustomFields
{
    public class VariationLabelsFieldType : SPFieldMultiColumn
    {
        #region Constructors
            public VariationLabelsFieldType(SPFieldCollection fields, string fieldName)
                : base(fields, fieldName) { }

            public VariationLabelsFieldType(SPFieldCollection fields, string typeName,
                                            string displayName)
                : base(fields, typeName, displayName) {}
        #endregion


        public override object GetFieldValue(string value) 
        {
            // Empty stored text maps to null rather than to an empty value object.
            if (string.IsNullOrEmpty(value)) 
                return null;

            return new VariationLabelsFieldValue(value);
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl fieldControl = new VariationLabelsFieldControl();
                fieldControl.FieldName = InternalName;
                return fieldControl;
            }
        }

        public override string GetValidatedString(object value) {

            // A null value is allowed only for optional fields, where it is saved as an empty
            // string.
            if (value == null)
            {
                if (Required)
                    throw new SPFieldValidationException("Invalid value for required field.");

                return string.Empty;
            }

            VariationLabelsFieldValue fieldValue = value as VariationLabelsFieldValue;
            if (fieldValue == null)
                throw new ArgumentException("Invalid value.");

            // Required fields also need a non-empty VariationId; the label text is not checked.
            if (Required)
            {
                if (string.IsNullOrEmpty(fieldValue.VariationId))
                    throw new SPFieldValidationException(
                        "A variation is required.");
            }

            return value.ToString();
        }
    }
}
