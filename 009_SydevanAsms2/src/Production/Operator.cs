/*
 * Maps a machine operator with first and last names, an optional photo, an email and an optional
 * default machine id.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("Operators")]
    public class Operator : Asms2PersistentEntity {
        [PersistentField]
        public virtual int Id { get; set; }

        static Operator() {
            // Static rules make both names required; null, empty or whitespace-only values fail
            // with "Required".
            Context.AddValidationRule<Operator>(x => x.FirstName, x => !String.IsNullOrWhiteSpace(x.FirstName), "Required");
            Context.AddValidationRule<Operator>(x => x.LastName, x => !String.IsNullOrWhiteSpace(x.LastName), "Required");
        }

        [PersistentField]
        public virtual string FirstName { get; set; }
        [PersistentField]
        public virtual string LastName { get; set; }

        /// <summary>
        /// Photo is stored as raw bytes and hidden from the property grid.
        /// </summary>
        [PersistentField]
        [Browsable(false)]
        public virtual byte[] Photo { get; set; }
        public virtual string Email { get; set; }

        [PersistentField]
        public virtual int? DefaultMachineId { get; set; }
    }
}
