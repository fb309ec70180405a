using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using Sydevan.CAM.Utilities.Processing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sydevan.CAM.Common.Entities
{
    //========================================================================
    /// <summary>
    /// SydevanVar
    /// </summary>
    //------------------------------------------------------------------------
    [XwikiTagAttribute("CC-import_variables")]
    public class SydevanVar : ICloneable, ISydevanVar
    {
        //------------------------------------------------------------------------
        /// <summary>
        /// 变量名称
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_SydevanVar_Name_Name",
            Description = "Sydevan_CAM_Common_Entities_SydevanVar_Name_Description",
            ResourceType = typeof(Resources), Order = 0)]
        public string Name { get; set; }

        /// <summary>
        /// 变量值
        /// </summary>
        [Display(Name = "Sydevan_CAM_Common_Entities_SydevanVar_Value_Name",
            Description = "Sydevan_CAM_Common_Entities_SydevanVar_Value_Description",
            ResourceType = typeof(Resources), Order = 1)]
        public string Value {
            // Reading returns the raw string as last assigned. The normalisation by CleanValue and
            // ProcessUnknown happens only inside ToString.
            get => _Value;
            set {
                _Value = value;
                // A numeric or boolean text promotes the type to IsConstant, so "70" or "True"
                // (any case) becomes a constant. Other text leaves the current type as it is, and
                // nothing ever demotes a constant back.
                if (!string.IsNullOrEmpty(value)) {
                    if (Double.TryParse(value, out var _) ||
                        bool.TryParse(value.ToLowerInvariant(), out var _))
                        ValueType = VariableType.IsConstant;
                }
            }
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Backing Variable for the property <see cref="Value"/>
        /// </summary>
        private string _Value { get; set; }

        /// <summary>
        /// Defines if this SYDEVAN Variable has been modified for the current date.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool isModified { get; set; }

        /// <summary>
        /// Defines if this SYDEVAN has the definition provided by the `Entities` (`PAR` & `VAR`)
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool isPresent { get; set; }

        /// <summary>
        /// Defines the kind of value held by this variable
        /// </summary>
        [Display(AutoGenerateField = false)]
        public VariableType ValueType { get; set; }

        //------------------------------------------------------------------------

        /// <summary>
        /// Returns a new empty instance of <see cref="SydevanVar"/>
        /// </summary>
        public SydevanVar() {
        }

        /// <summary>
        /// "MAKE" or "INSERT" based Overloaded Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="varType"></param>
        public SydevanVar(string name, string value, VariableType? varType = null) {
            // Value is assigned before the explicit type, so a caller's varType overrides the
            // IsConstant that the Value setter may infer from "70".
            Name = name;
            Value = value;
            if (varType != null)
                ValueType = varType.Value;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns a new <see cref="SydevanVar"/> instance based on a cloned values
        /// of an existing <see cref="SydevanVar"/> object
        /// </summary>
        /// <param name="ardisvar">The <see cref="SydevanVar"/> instance to copy from
        /// </param>
        protected SydevanVar(SydevanVar ardisvar) : this() {
            // This copies the backing field instead of going through the Value setter, so the
            // clone keeps the source's ValueType exactly and is not re-inferred from the text.
            Name = ardisvar.Name;
            _Value = ardisvar._Value;
            isModified = ardisvar.isModified;
            isPresent = ardisvar.isPresent;
            ValueType = ardisvar.ValueType;
        }

        //------------------------------------------------------------------------
        #region Functions

        /// <summary>
        ///  CMP overload
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            // Equality is by Name only and is case-sensitive. Two variables with the same name and
            // different values compare equal.
            var p = obj as SydevanVar;
            if (p == null)
                return false;
            // A null name and an empty name count as equal to each other.
            if (string.IsNullOrEmpty(p.Name))
                return string.IsNullOrEmpty(Name);
            return !string.IsNullOrEmpty(Name) && p.Name.Equals(Name);
        }

        //------------------------------------------------------------------------

        /// <summary>
        /// GetHashCode equality
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash uses Name alone, matching Equals. Changing Name while the object sits in a
            // hash set or dictionary key strands it.
            return Name == null ? 0 : Name.GetHashCode();
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns a 'Serialized SYDEVAN VAR' string
        /// </summary>
        public override string ToString() {
            // Any type except UserDefined is cleaned first, and the cleaned text is written back
            // into Value. Calling ToString therefore mutates the object, and that write can flip
            // ValueType to IsConstant before the switch runs.
            if (ValueType != VariableType.UserDefined) CleanValue();
            var v = Value;
            switch (ValueType) {
                case VariableType.UnKnown:
                    v = ProcessUnknown(v);
                    break;
                case VariableType.IsExpression:
                    // This reads Value rather than v, which gives the same text here because
                    // CleanValue already ran. Example: "a+1" gives "=a+1".
                    v = $"={Value?.TrimStart('=')}";
                    break;
                case VariableType.Text:
                    // Surrounding quotes are dropped and text is written bare. A null value
                    // becomes an empty string.
                    v = Value?.Trim('\'', '"') ?? "";
                    break;
                case VariableType.UserDefined:
                    break;
            }

            // The output shape is "Name" VAR "value". Example: "ALG_DEPTH" VAR "70".
            return $"\"{Name}\" VAR \"{v}\"";
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Clone this instance of <see cref="SydevanVar"/> and return the cloned
        /// instance of type <see cref="SydevanVar"/>
        /// </summary>
        /// <returns></returns>
        public object Clone() {
            // Clone goes through the copy constructor, so no setter logic reruns on the copy.
            return new SydevanVar(this);
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Serializes the given value to <see cref="Value"/> variable
        /// conforming the SYDEVAN - VAR specification.
        /// Following Rules are to be followed <br/>
        /// <list type="bullet">
        /// <item>if value is single string word prefix with a 'IF ISEMPTY'</item>
        /// <item>if single word starts with a digit,append with =</item>
        /// <item>if start and end character is single or double quote, do nothing</item>
        /// <item>if value contains single quote .. wrap into `''`</item>
        /// </list>
        /// </summary>
        /// <param name="serializedValue">Variable-Value</param>
        /// <returns></returns>
        private static string ProcessUnknown(string serializedValue) {
            // Null, empty or whitespace-only text is returned unchanged, with no expression prefix
            // added.
            if (string.IsNullOrWhiteSpace(serializedValue)) return serializedValue; // empty and WHite space text
            // A single word not starting with a digit is treated as a possible variable reference,
            // with its own name as the fallback text. Example: depth gives "=IF (ISEMPTY (depth) ;
            // 'depth' ; depth)".
            if (serializedValue.IsSingleWord() && !serializedValue.FirstCharIsDigit()) {
                serializedValue =
                    $"=IF (ISEMPTY ({serializedValue}) ; '{serializedValue.Trim('\'')}' ; {serializedValue.TrimStart('=')})";
            } else if ((serializedValue.StartsWith("'") && serializedValue.EndsWith("'") &&
                        serializedValue.Count(x => x == '\'') == 2) || (serializedValue.StartsWith("\"") &&
                                                                        serializedValue.EndsWith("\"") &&
                                                                        serializedValue.Count(x => x == '"') == 2)) {
                // Text fully wrapped in one pair of matching quotes, with no other quote of that
                // kind inside, is unwrapped as a plain literal.
                serializedValue = serializedValue.Trim('\'', '"');
            } else if (serializedValue.FirstCharIsDigit()) {
                // A digit-led value that parses as a number is left as is. Anything else
                // digit-led, such as "2*x", is made an expression: "=2*x".
                if (!double.TryParse(serializedValue, out var _))
                    return $"={serializedValue.TrimStart('=')}";
            } else if (serializedValue.IsASentence()) {
                // A sentence is wrapped in single quotes, replacing any single quotes already at
                // its ends.
                serializedValue = $"'{serializedValue.Trim('\'')}'";
            } else {
                // All remaining text is written as an expression with exactly one leading "=".
                serializedValue = $"={serializedValue.TrimStart('=')}";
            }

            return serializedValue;
        }

        // ------------------------------------------------------
        /// <summary>
        /// Cleans the <see cref="Value"/> variable OF <see href="SydevanVar"/> 
        /// </summary>
        private void CleanValue() {
            // Double quotes become single quotes only when no single quote is already present, so
            // mixed quoting is left untouched.
            if (Value?.Contains('\'') == false)
                Value = Value.Replace('"', '\'');
            // A null Value becomes two single quotes. Leading and trailing "=" and spaces are
            // stripped, so "= 5" becomes "5".
            Value = Value?.Trim('=', ' ') ?? "''";
        }

        // ------------------------------------------------------
        /// <summary>
        /// Extract VAR/PAR from CAM NOTE inputs
        /// @"ALG_CYCLE:VAR="Pocket":ALG_DEPTH:VAR=70"
        /// @"ALG_CYCLE;Pocket;ALG_DEPTH=70"
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static List<SydevanVar> getVars(string input) {
            // Null or empty input, and input with neither "VAR" nor ";", returns null, not an
            // empty list. Callers must check for null.
            var vars = new List<SydevanVar>();
            if (string.IsNullOrEmpty(input))
                return null;
            char entrySeparator;
            string valueSeparator;
            bool isVarForm;
            // "VAR" is tested first, so input containing both markers is always parsed in the
            // colon form.
            if (input.Contains("VAR")) {
                entrySeparator = ':';
                valueSeparator = "VAR";
                isVarForm = true;
            } else if (input.Contains(";")) {
                entrySeparator = ';';
                valueSeparator = "=";
                isVarForm = false;
            } else {
                return null;
            }

            // Outer "=" signs are removed so the first name does not start with "=".
            input = input.Trim('=');
            // In the VAR form each name and its VAR value are joined into one segment.
            if (isVarForm)
                input = input.Replace(":" + valueSeparator, valueSeparator);
            foreach (var el in input.Trim('=').Split(entrySeparator)) {
                // The split limit is 2 so that later "VAR" or "=" text stays inside the value.
                var nameAndValue = el.Split(new[] {valueSeparator}, 2, StringSplitOptions.None);
                // Segments without the separator, such as bare words in the semicolon form, are
                // skipped silently.
                if (nameAndValue.Length == 2) {
                    // In the VAR form a quoted value has its first and last character cut
                    // off. Example: "Pocket" in quotes gives Pocket. Unquoted values are kept.
                    var rawValue = isVarForm ? nameAndValue[1].Trim().TrimStart('=').Trim() : nameAndValue[1].Trim();
                    var quoted = isVarForm && rawValue.Length >= 2 && (rawValue[0] == '"' || rawValue[0] == '\'') &&
                                 rawValue[rawValue.Length - 1] == rawValue[0];
                    var ardVar = new SydevanVar {
                        Name = nameAndValue[0].Trim('\"', ' '),
                        Value = rawValue.Substring(quoted ? 1 : 0, rawValue.Length - (quoted ? 2 : 0))
                    };
                    vars.Add(ardVar);
                }
            }

            return vars;
        }

        #endregion

        /// <summary>
        /// The interface is implemented explicitly and returns this same instance, not a copy.
        /// </summary>
        SydevanVar ISydevanVar.GetSydevanVar() {
            return this;
        }
    }
}
