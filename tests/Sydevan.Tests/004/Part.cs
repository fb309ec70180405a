/*
 * Test types for the Sydevan.Data tests. Part keeps its column values in backing fields and sends
 * each assignment through BusinessEntity.SetFieldValue. Its Sample method builds four parts that
 * cover a null name, a null price, a quote in a name, a shared parent and tag lists of different
 * lengths. PartView is a projection whose properties are matched in different ways: by Column
 * attribute, by a plain property, and by a Path into a nested member.
 */
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Tests.SydevanData
{
    public enum PartKind { Sheet, Edge }

    /// <summary>An entity-shaped class as the stock side writes them: fields set through SetFieldValue.</summary>
    public class Part : BusinessEntity
    {
        /// <summary>
        /// The getters read these fields directly, so only assignments go through the base class.
        /// </summary>
        int id; string name; int qty; decimal? price; DateTime made; bool active; PartKind kind;

        [Key, Column] public int Id { get => id; set => SetFieldValue(ref id, value, nameof(Id), nameof(Id)); }
        [Column] public string Name { get => name; set => SetFieldValue(ref name, value, nameof(Name), nameof(Name)); }
        [Column] public int Qty { get => qty; set => SetFieldValue(ref qty, value, nameof(Qty), nameof(Qty)); }
        [Column] public decimal? Price { get => price; set => SetFieldValue(ref price, value, nameof(Price), nameof(Price)); }
        [Column] public DateTime Made { get => made; set => SetFieldValue(ref made, value, nameof(Made), nameof(Made)); }
        [Column] public bool Active { get => active; set => SetFieldValue(ref active, value, nameof(Active), nameof(Active)); }
        [Column] public PartKind Kind { get => kind; set => SetFieldValue(ref kind, value, nameof(Kind), nameof(Kind)); }
        /// <summary>
        /// Parent and Tags carry no Column attribute and bypass SetFieldValue, so they are plain
        /// object relations.
        /// </summary>
        public Part Parent { get; set; }
        public List<int> Tags { get; set; }

        /// <summary>
        /// Builds new instances on each call, so a test may change them without affecting other
        /// tests.
        /// </summary>
        public static List<Part> Sample()
        {
            // Kind is left at Sheet and Active at false wherever they are not set; part 2 has a
            // quote in its name and a null price, part 3 a null name, parts 2 and 3 share this
            // parent, and part 4 has an empty tag list.
            var a = new Part { Id = 1, Name = "alpha", Qty = 1, Price = 2.5m, Made = new DateTime(2023, 5, 1), Active = true, Tags = new List<int> { 7 } };
            return new List<Part>
            {
                a,
                new Part { Id = 2, Name = "b'c", Qty = 6, Price = null, Made = new DateTime(2024, 2, 1), Kind = PartKind.Edge, Parent = a, Tags = new List<int> { 8 } },
                new Part { Id = 3, Name = null, Qty = 4, Price = 1m, Made = new DateTime(2024, 6, 1), Active = true, Parent = a, Tags = new List<int> { 7, 9 } },
                new Part { Id = 4, Name = "xyz", Qty = 9, Price = 3m, Made = new DateTime(2022, 1, 1), Kind = PartKind.Edge, Tags = new List<int>() },
            };
        }
    }

    public class PartView
    {
        [Column] public string Name { get; set; }
        /// <summary>
        /// A nullable int here, against Part's non-nullable Qty.
        /// </summary>
        public int? Qty { get; set; }
        /// <summary>
        /// Filled by following the Parent.Name path rather than by matching a property name.
        /// </summary>
        [Sydevan.Data.Dynamic.Path("Parent.Name")] public string ParentName { get; set; }
    }
}
