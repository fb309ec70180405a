/*
 * Runs a script sent as the request body. Execute parses and runs it, then blocks until the
 * workflow finishes and returns the workflow's Args.
 */
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Workflows;
using ASMS2.Common;
using Sydevan.Data.Business;
using Newtonsoft.Json;
using Sydevan.Asms2.Rest;
using Sydevan.Data.Interfaces;

namespace Sydevan.Asms2.Rest
{
	public class ScriptParameters
	{
		[JsonIgnore]
		public string Body { get; set; }
	}

	public class ScriptAction : RestAction
	{
		public ScriptParameters Args { get; } = new ScriptParameters();

		public ScriptAction()
		{
			Parameters = Args;
		}

		public override void Execute()
		{
			var wf = Script.Parse(Args.Body).Execute();
			// Execute blocks here until the workflow ends, so Result holds its final Args.
			wf.Wait();
			Result = wf.Args;
		}
	}
}
