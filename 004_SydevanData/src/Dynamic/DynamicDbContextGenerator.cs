/*
 * Internal class whose only member is a settable DbSchema property; it has no other members or
 * behavior.
 */
using Sydevan.Data.Metadata;
using System.CodeDom;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Business;
using System.IO.Compression;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Sydevan.Data.Dynamic
{
    class DynamicDbContextGenerator
    {

        public DbSchema Schema { get; set; }


    }
}
