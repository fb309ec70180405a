/*
 * Counts of entities deleted and of deletions that threw, filled by DeleteExecution.GetResult.
 */
using System.ComponentModel;
using Sydevan.Data.Business;

namespace Sydevan.Asms2.Delete
{
    public class DeleteResult : BusinessEntity
    {
        [ReadOnly(true)]
        public int Deleted { get; set; }
        [ReadOnly(true)]
        public int Errors { get; set; }

    }
}
