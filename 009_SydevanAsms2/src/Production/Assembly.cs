/*
 * Maps a row of the Assemblies table to a persistent entity with a name, code, quantity, external
 * reference and owning project id. Id and IdProject carry Editable(false) and ReadOnly(true), so
 * editors can show them but cannot change them.
 */
using System;
using System.Data.Entity.Resources;
using Sydevan.Data.Business;
using System.Linq.Expressions;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Cache;
using System.Reflection;
using System.Data.Entity.Migrations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("Assemblies")]
    public class Assembly : Asms2PersistentEntity 
    {
		[Editable(false), ReadOnly(true)]
		public virtual int Id { get; set; }
		public virtual string Name { get; set; }
		public virtual string Code { get; set; }
		public virtual int Quantity { get; set; }
		public virtual string IdRef { get; set; }
		[Editable(false), ReadOnly(true)]
		public virtual int IdProject { get; set; }
	}
}
