using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Utilities.Interfaces;
using Sydevan.CAM.Utilities.Processing;

namespace Sydevan.CAM.Common.Entities
{
    //========================================================================

    /// <summary>
    /// A generic List of variables usually used inside Entities
    /// </summary>
    public class SydevanVariables : List<SydevanVar>, IOverridableProperty
    {
        /// <summary>
        /// Returns a new instance with an empty list of variables
        /// </summary>
        public SydevanVariables() {
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Convert from an ISydevanVar list into an SydevanVariables.
        /// </summary>
        /// <param name="input"></param>
        public SydevanVariables(IEnumerable<ISydevanVar> input) : this(input?.Select(x => x.GetSydevanVar())) {
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns a new instance based on the value from the 
        /// given <see cref="List{TEntity}"/>
        /// </summary>
        public SydevanVariables(IEnumerable<SydevanVar> input) : base(input ?? new List<SydevanVar>()) {
        }

        //------------------------------------------------------------------------

        /// <summary>
        /// Adds a new variable
        /// </summary>
        /// <param name="name">Name of variable</param>
        /// <param name="value">Value of Variable</param>
        /// <param name="type"></param>
        public void Add(string name, string value, VariableType type = VariableType.UnKnown) {
            // This lookup calls Name.Equals directly and throws if an element in the list has a
            // null Name.
            var sydevanVar = this.FirstOrDefault(sydevanVar => sydevanVar.Name.Equals(name));
            // An existing name has only its value replaced. The type argument applies only when a
            // new variable is created.
            if (sydevanVar == null)
                Add(new SydevanVar(name, value, type));
            else
                sydevanVar.Value = value;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Seeds the variabilities values from an <see cref="OrderedDictionary"/>.
        /// </summary>
        /// <param name="input"></param>
        public SydevanVariables AddRange(OrderedDictionary input) {
            if (input?.Count > 0) {
                foreach (System.Collections.DictionaryEntry el in input) {
                    // This goes through Add by name, so a repeated key overwrites instead of
                    // duplicating.
                    Add(el.Key?.ToString(), el.Value?.ToString());
                }
            }

            return this;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Seeds the variabilities values from an <see cref="Dictionary{TKey,TValue}"/>.
        /// </summary>
        /// <param name="input"></param>
        public SydevanVariables AddRange(Dictionary<string, string> input) {
            // Unlike the other AddRange overloads this appends without checking names, so it can
            // create duplicates.
            if (input != null)
                base.AddRange(input.Select(x => new SydevanVar(x.Key, x.Value)));
            return this;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Seeds the variabilities values from an <see cref="SydevanVar"/>.
        /// </summary>
        /// <param name="input"></param>
        public SydevanVariables AddRange(SydevanVariables input) {
            if (input != null && input.Any())
                input.ToList().ForEach(x => {
                    // A match keeps the existing object and copies only Value, so the existing
                    // ValueType stays, unless the copied text now parses as a constant.
                    if (TryGetByKey(x.Name, out var existing))
                        existing.Value = x.Value;
                    else
                        Add(x);
                });

            return this;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Tries to Get an <see cref="SydevanVar"/> based on the
        /// given value within a <see cref="Dictionary{TKey,TValue}"/> input.
        /// </summary>
        /// <param name="key">The key to search</param>
        /// <param name="sydevanVar">The output variable within the <see cref="Dictionary{TKey,TValue}"/></param>
        /// <returns>true, if the output object is not null</returns>
        public bool TryGetByKey(string key, out SydevanVar sydevanVar) {
            // A null key never matches, because elements with a null Name compare as not equal.
            sydevanVar = this.FirstOrDefault(x => x.Name?.Equals(key) == true);
            return sydevanVar != null;
        }

        //------------------------------------------------------------------------

        /// <summary>
        /// Filters Invalid values from the current <see cref="List{T}"/>
        /// </summary>
        public SydevanVariables FilterInvalid() {
            // Values made only of whitespace and quote characters count as empty. Example: "''" is
            // removed.
            RemoveAll(x => string.IsNullOrEmpty(x.Name) ||
                           string.IsNullOrEmpty(x.Value) ||
                           x.Value.All(c => char.IsWhiteSpace(c) || '\'' == c || '"' == c));
            return this;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Implicit Convert from a <see cref="Dictionary{TKey,TValue}"/> to a <see cref="SydevanVariables"/>
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static implicit operator SydevanVariables(Dictionary<string, string> input) {
            // A null dictionary produces an empty list.
            return new SydevanVariables(input?.Select(x => new SydevanVar(x.Key, x.Value)));
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Implicit Convert from a <see cref="OrderedDictionary"/> to a <see cref="SydevanVariables"/>
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static implicit operator SydevanVariables(OrderedDictionary input) {
            return new SydevanVariables().AddRange(input);
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Implicit Convert from a <see cref="SydevanVariables"/> to a <see cref="Dictionary{TKey,TValue}"/>
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static implicit operator Dictionary<string, string>(SydevanVariables input) {
            if (input == null || !input.Any())
                return new Dictionary<string, string>();
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (var el in input) {
                // The indexer assignment means a duplicate name keeps its last value. A null Name
                // throws ArgumentNullException.
                result[el.Name] = el.Value;
            }

            return result;
        }
        //------------------------------------------------------------------------
        /// <summary>
        /// Returns a List Of Variables used inside CamNote!
        /// Follows a First come first processed
        /// </summary>
        public override string ToString() {
            // An empty list gives null, not an empty string.
            if (!this.Any()) return null;
            // Variables are sorted by name, ignoring case, then joined with ":" after a leading
            // "=". Example: ="A" VAR "1":"b" VAR "x".
            return "=" + string.Join(":",
                this.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase));
        }

        /// <inheritdoc />
        public bool SetFromString(string value) {
            // The list is cleared first, so a blank string leaves it empty. The method returns
            // true in every case.
            Clear();
            if (!String.IsNullOrWhiteSpace(value)) {
                AddRange(ProcHelper.GetParams(value));
            }

            return true;
        }
    }
}
