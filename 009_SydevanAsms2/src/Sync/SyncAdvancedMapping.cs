/*
 * Subclass of SyncMapping that re-exposes three inherited source values in property grids with new
 * labels at display order 9 to 11. It also registers a rule that marks SourceColumn "Invalid
 * Expression" when its expression check fails.
 */
using Sydevan.Data.Business;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Sync
{
    public class SyncAdvancedMapping : SyncMapping
    {
        /// <summary>
        /// A static constructor runs once per type before first use, so the rule is registered for
        /// the type as a whole and not per instance.
        /// </summary>
        static SyncAdvancedMapping()
        {
            Context.AddValidationRule<SyncAdvancedMapping>(x => x.SourceColumn, x => x.ValidateSourceColumnExpression(), "Invalid Expression");
        }

        /// <summary>
        /// Getters and setters only pass through to the base; the override is where the Browsable
        /// and Display attributes attach.
        /// </summary>
        [Browsable(true)]
        [Display(Name = "ValueIfNewSource", Order = 9)]
        public override string SourceColumn { get { return base.SourceColumn; } set { base.SourceColumn = value; } }

        [Browsable(true)]
        [Display(Name = "ValueIfExistingSource", Order = 10)]
        public override string SourceImported { get { return base.SourceImported; } set { base.SourceImported = value; } }

        [Browsable(true)]
        [Display(Name = "ValueIfMissingSource", Order = 11)]
        public override string SourceDeleted { get { return base.SourceDeleted; } set { base.SourceDeleted = value; } }
    }
}
