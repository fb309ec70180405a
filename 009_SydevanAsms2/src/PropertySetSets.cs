/*
 * Persisted link row between two property sets; PropertySetTable reads rows with RelType 2 as
 * child-to-base links, where ChildId is the derived set.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Production;

namespace Sydevan.Asms2
{
    [Serializable]
    [Table(nameof(PropertySetSets))]
    public class PropertySetSets : BusinessEntity
    {
        public virtual int Id { get; set; }

        public virtual int ChildId { get; set; }

        public virtual int RelType { get; set; }

    }
}
