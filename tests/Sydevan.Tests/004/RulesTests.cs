/*
 * Registers validation, visibility, read-only and trigger rules for Job in its static constructor.
 * The tests then ask Context how those rules react as Job's fields change. They also check change
 * tracking with SaveState and RestoreState, and adding a new row through EditList. The static
 * constructor runs before the first Job is created, so the rules are in place for every test.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Editing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Xunit;

namespace Sydevan.Tests.SydevanData
{
    public class Job : BusinessEntity
    {
        int id; string name; int qty; bool locked;

        [Key] public int Id { get => id; set => SetFieldValue(ref id, value, nameof(Id), nameof(Id)); }
        public string Name { get => name; set => SetFieldValue(ref name, value, nameof(Name), nameof(Name)); }
        public int Qty { get => qty; set => SetFieldValue(ref qty, value, nameof(Qty), nameof(Qty)); }
        public bool Locked { get => locked; set => SetFieldValue(ref locked, value, nameof(Locked), nameof(Locked)); }

        static Job()
        {
            // A negative Qty fails with "Negative", which GetError reports as "Qty: Negative".
            Context.AddValidationRule<Job>(x => x.Qty, x => x.Qty >= 0, "Negative");
            // With Qty at -1 only the Qty error is reported; at Qty 2 with Name null the null
            // message becomes "Invalid Value".
            Context.AddValidationRule<Job>(x => x.Name, x => x.Qty > 0, x => x.Name != null, null);
            Context.AddVisibilityRule<Job>(x => x.Name, x => x.Qty < 100, x => !x.Locked);
            // Qty becomes read-only while Locked is true.
            Context.AddReadOnlyRule<Job>(x => x.Qty, x => x.Locked);
            // The trigger runs when Qty is set, so setting Qty to 200 also changes Name to "big".
            Context.AddTrigger<Job>(x => x.Qty > 10, x => x.Name = "big");
        }
    }

    public class RulesTests
    {
        [Fact]
        public void ValidationRulesReportPerProperty()
        {
            var job = new Job { Id = 5, Qty = -1 };
            Assert.Equal("Qty: Negative", Context.GetError(job));
            // Validate throws a plain Exception whose message has the form "Property: text".
            Assert.Equal("Negative", Assert.Throws<Exception>(() => Context.Validate(job)).Message.Split(": ")[1]);

            job.Qty = 2;
            Assert.Equal("Invalid Value", Context.GetError(job, "Name"));
            job.Name = "n";
            Context.Validate(job);
        }

        [Fact]
        public void VisibilityReadOnlyAndTriggersFollowTheEntity()
        {
            var job = new Job { Id = 5, Qty = 1, Name = "n" };
            job.SaveState();
            Assert.False(Context.IsReadOnly(job, "Qty"));
            // At Qty 200 and unlocked, Name is hidden; once Locked is set it shows again and Qty
            // turns read-only.
            job.Qty = 200;
            Assert.Equal("big", job.Name);
            Assert.False(Context.IsVisible(job, "Name"));
            job.Locked = true;
            Assert.True(Context.IsVisible(job, "Name"));
            Assert.True(Context.IsReadOnly(job, "Qty"));
        }

        [Fact]
        public void StateTracksChangesAndRestores()
        {
            var job = new Job { Id = 5, Name = "a" };
            var list = new EditList<Job>(new List<Job> { job });
            Assert.False(job.HasChanges);
            // " b" counts as a change, but "a " does not differ from "a", so surrounding spaces
            // are ignored when comparing.
            job.Name = " b";
            Assert.True(job.HasChanges);
            job.Name = "a ";
            Assert.False(job.HasChanges);
            job.Name = "c";
            // Brings back "a", the value before the edits.
            job.RestoreState();
            Assert.Equal("a", job.Name);

            // AddNew through the binding list interface creates a Job marked IsNew and adds it to
            // the list.
            var added = (Job)((System.ComponentModel.IBindingList)list).AddNew();
            Assert.True(added.IsNew);
            Assert.Equal(2, list.Count);
        }
    }
}
