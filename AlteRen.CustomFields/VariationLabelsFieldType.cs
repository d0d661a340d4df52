/*
 * Defines a two-column field value and the SharePoint field type that uses it. Column 0 holds the
 * identifier and column 1 the label. The field type turns stored strings into such values and
 * hands out the edit control. It also checks values before they are saved as the serialized
 * multi-column string.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace AlteRen.CustomFields
{
	internal class VariationLabelsFieldValue : SPFieldMultiColumnValue
	{
		private const int NUMBER_FIELDS = 2;
		public VariationLabelsFieldValue() : base(NUMBER_FIELDS)
		{ 
		}

		public VariationLabelsFieldValue(string value) : base(value) 
		{
		}

		public string VariationId
		{
			get { return this[0]; }
			set { this[0] = value; }
		}

		public string VariationValue
		{
			get { return this[1]; }
			set { this[1] = value; }
		}
	}

	public class VariationLabelsFieldType : SPFieldMultiColumn
	{
		public VariationLabelsFieldType(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
		{
		}
		public VariationLabelsFieldType(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
		{
		}

		/// <summary>
		/// An empty stored string yields null rather than a value with empty columns.
		/// </summary>
		public override object GetFieldValue(string value)
		{
			if(string.IsNullOrEmpty(value))
			{
				return null;
			}
			return new VariationLabelsFieldValue(value);
		}

		public override BaseFieldControl FieldRenderingControl
		{
			get
			{
				// A new control is built on each access and bound to this field by its internal
				// name.
				BaseFieldControl fieldControl = new VariationLabelsFieldControl();
				fieldControl.FieldName = InternalName;
				return fieldControl;
			}
		}

		public override string GetValidatedString(object value)
		{
			if(value == null)
			{
				if (Required)
				{
					throw new SPFieldValidationException("Invalid value for required field.");
				}
				return string.Empty;
			}
			VariationLabelsFieldValue fieldValue = value as VariationLabelsFieldValue;
			if(fieldValue == null)
			{
				throw new ArgumentException("Invalid value.");
			}
			// An empty identifier, which the edit control returns when nothing was chosen, passes
			// only when the field is optional.
			if(Required && string.IsNullOrEmpty(fieldValue.VariationId))
			{
				throw new SPFieldValidationException("A variation is required.");
			}
			return value.ToString();
		}
	}
}
