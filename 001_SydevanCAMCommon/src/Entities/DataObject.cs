using System;
using System.Globalization;
using Sydevan.Formats.Helper;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    /// Data object based structure
    /// </summary>
    public class DataObject
    {
        /// <summary>
        /// Input Data value
        /// </summary>
        public string Value {
            get => _value;
            set {
                // The parse is done once on assignment and cached, so numeric reads do not parse
                // again. Text that does not parse is held as NaN.
                if (!String.IsNullOrEmpty(value) && Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var number))
                    evaluated = number;
                else
                    evaluated = Double.NaN;
                _value = value;
            }
        }

        /// <summary>
        /// This backing field is written directly by FromDouble so that no parse has to happen
        /// there.
        /// </summary>
        private string _value { get; set; }
        private double evaluated;

        /// <summary>
        /// Returns an empty DataObject
        /// </summary>
        public DataObject() {
            // Serialization and Deserialization Constructor
            // Nothing to do here
        }

        /// <summary>
        /// Returns a new DataObject of Type <see cref="DataObject"/>
        /// </summary>
        /// <param name="value"></param>
        public DataObject(string value) : this() {
            Value = value;
        }

        /// <summary>
        /// Sets the Data Object Value column as string based on the <input>obj</input> value
        /// </summary>
        /// <param name="obj"></param>
        public void Set(object obj) {
            Value = (obj as IFormattable)?.ToString(null, CultureInfo.InvariantCulture) ?? obj?.ToString();
        }

        /// <summary>
        /// Implicit convert from <see cref="DataObject"/> to <see cref="Nullable{Double}"/>
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static implicit operator double?(DataObject dataObject) {
            if (dataObject == null)
                return null;
            // NaN means the value is missing or not numeric, and it is reported as null.
            return !Double.IsNaN(dataObject.evaluated) ? (double?) dataObject.evaluated : null;
        }

        /// <summary>
        /// Implicit convert from <see cref="DataObject"/> to <see cref="double"/>
        /// null = 0
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static implicit operator Double(DataObject dataObject) {
            // A null object, an empty value or non-numeric text all convert to 0.
            return ((double?) dataObject).GetValueOrDefault();
        }

        /// <summary>
        /// Implicit convert from <see cref="DataObject"/> to <see cref="String"/>
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static implicit operator string(DataObject dataObject) {
            return dataObject?.Value;
        }

        public static DataObject FromDouble(double value)
        {
            // The value is set from the double itself, so the exact value is kept rather than
            // re-parsed from its invariant text.
            return new DataObject() {_value = value.ToStringInvariant(),evaluated =value};
        }

        public override string ToString() {
            return Value;
        }
    }
}
