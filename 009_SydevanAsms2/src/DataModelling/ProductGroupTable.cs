/*
 * Entity mappings for product groups and for the tree table that links a parent group (Id) to a
 * child group (ChildId). Tree navigation on a group is answered from the cached set of tree rows
 * rather than from the database. The per-link values SqlWhere, SeqNb and Criteria are shown on the
 * group through its first parent link. SetCriteria changes Criteria on cloned objects and returns
 * the clone, and Delete removes a childless group together with its parent links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Localization;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;

namespace Sydevan.Asms2.DataModelling
{
    [Serializable]
    [Table("ProductGroup")]
    public abstract class ProductGroupTable : Asms2PersistentEntity
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string Label => Languages.Translate("ProductGroup", Id) ?? Name;

        [NotMapped]
        [Path("%By%Id")]
        public virtual IEnumerable<ProductGroupTreeTable> Children { get { return CacheFactory.Get<ProductGroupTreeTable>().Where(x => x.Id == Id).OrderBy(x => x.SeqNb); } }

        [NotMapped]
        [Path("%By%Child")]
        public virtual IEnumerable<ProductGroupTreeTable> Parents { get { return CacheFactory.Get<ProductGroupTreeTable>().Where(x => x.ChildId == Id); } }

        /// <summary>
        /// Set only by SetCriteria; when present it is used as Parent instead of the cache lookup.
        /// </summary>
        ProductGroupTreeTable m_Parent;
        [NotMapped]
        public virtual ProductGroupTreeTable Parent { get { return m_Parent ?? CacheFactory.Get<ProductGroupTreeTable>().FirstOrDefault(x => x.ChildId == Id); } }

        [NotMapped]
        public virtual string SqlWhere { get { return Parent != null ? Parent.SqlWhere : ""; } }

        /// <summary>
        /// 0 for a root group or when the link has no sequence number.
        /// </summary>
        [NotMapped]
        public virtual int SeqNb { get { return Parent?.SeqNb ?? 0; } }

        [NotMapped]
        public virtual string Criteria { get { return Parent != null ? Parent.Criteria : ""; } }

        public ProductGroupTable SetCriteria(string value)
        {
            // Example: on a group whose first parent link has Criteria "A", SetCriteria("B")
            // returns a group clone whose m_Parent is a link clone holding "B"; the objects read
            // from the cache are not assigned to.
            var clone = (ProductGroupTable)Clone();
            var node = clone.m_Parent;
            if (node == null && (node = clone.Parent) != null)
                node = clone.m_Parent = (ProductGroupTreeTable)node.Clone();
            if (node != null)
                node.Criteria = value;
            return clone;
        }

        [NotMapped]
        public virtual int ParentId { get { return Parent?.Id ?? 0; } }

        public override string ToString()
        {
            return Name;
        }

        public override int Delete()
        {
            int result = 0;

            // Throws before anything is deleted, so a group with children stays intact.
            if (Children.Any())
                throw new InvalidOperationException("Cannot delete a node with children");

            // Each parent link is deleted first, and its row count is added to the result.
            foreach (var link in Parents)
            {
                result += link.Delete();
            }

            result += base.Delete();

            return result;
        }
    }

    [Table("ProductGroupTree")]
    public abstract class ProductGroupTreeTable : Asms2PersistentEntity
    {
        [Key]
        [Column(Order = 1)]
        public virtual int Id { get; set; }

        [Key]
        [Column(Order = 2)]
        public virtual int ChildId { get; set; }

        public virtual int? SeqNb { get; set; }

        public virtual string SqlWhere { get; set; }

        public virtual string Criteria { get; set; }

        public override int Delete()
        {
            // The link is deleted in its own context, then removed from the cache so Children and
            // Parents stop listing it.
            using (var context = Asms2DbContext.CreateContext())
            {
                context.Entry(this).State = System.Data.Entity.EntityState.Deleted;
                var result = context.SaveChanges();
                CacheFactory.Invalidate(this);
                return result;
            }
        }
    }
}
