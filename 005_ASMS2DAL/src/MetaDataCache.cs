using ASMS2.BO;
using ASMS2.Common;
using System;
using System.Collections.Concurrent;

namespace ASMS2.DAL
{
    /// <summary>
    /// Meta data cached for speed-up
    /// </summary>
    public class MetaDataCache
    {
        private int _RootId;
        private PropertySet _Tree;
        private ASMS2DAL dal;
        /// <summary>Name of the table </summary>
        public string Tablename { get; set; }

        /// <summary>Type of propertyset</summary>
        public ps_type Type { get; set; }

        /// <summary>The cache is constructed but need to reload </summary>
        /// <param name="dal"></param>
        /// <param name="tablename"></param>
        /// <param name="type"></param>
        public MetaDataCache(ASMS2DAL dal, string tablename, ps_type type)
        {
            this.dal = dal;
            Tablename = tablename;
            Type = type;
        }

        /// <summary>Id of the root property set</summary>
        public int RootId
        {
            get
            {
                // Zero means not yet resolved, so the id is fetched lazily on first read and kept
                // afterwards.
                if (_RootId == 0)
                {
                    // Types past Item resolve through their type root, others by table name and
                    // type.
                    if (Type > ps_type.Item)
                        _RootId = dal.GetTypeRootId(Type);
                    else
                        _RootId = dal.GetPropertySetIdByNameAndType(Tablename, Type);

                    // A negative id from the lookup aborts with the table name in the message.
                    if (_RootId < 0)
                        throw new ArgumentException("Metadata RootId for " + Tablename);
                }
                return _RootId;
            }
        }

        /// <summary>The PropertyTree</summary>
        public PropertySet Anchor => _Tree ?? (_Tree = dal.ReadPropertySet(RootId, true, true));

        /// <summary>Find PropertySet </summary>
        /// <param name="Id"></param>
        public PropertySet FindPropertySet(int Id)
        {
            // With no tree loaded, every search returns null.
            if (Anchor == null)
                return null;
            return Anchor.FindDerivedPropertySet(Id);
        }
    }
}
