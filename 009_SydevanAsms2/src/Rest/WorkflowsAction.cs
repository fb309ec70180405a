/*
 * Returns the names of all registered workflows, the keys of Workflow.All.
 */
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Workflows;
using Sydevan.Data.Interfaces;
using Sydevan.Asms2.Rest;

namespace Sydevan.Asms2.Rest
{
	public class WorkflowsAction : RestAction
	{
		public WorkflowsAction() { }

		public override void Execute()
			=> Result = Workflow.All.Keys;
	}
}
