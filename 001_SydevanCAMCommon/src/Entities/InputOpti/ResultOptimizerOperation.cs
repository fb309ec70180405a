/*
 * Extends the part result with a drawing operation, its edge and a calculated operation. The base
 * classes copy shallowly, but the copy constructor here clones these three records.
 */
using System;

namespace Sydevan.CAM.Common.Entities.InputOpti
{
	/// <summary>
	/// operation calculated for part, item to be written if exist
	/// </summary>
	public class ResultOptimizerOperation : ResultOptimizerPart, ICloneable
	{
		public Sydevan.XML.SydevanOptimizerProjectResultPartDraw operation
		{
			get
			{
				return _operation;
			}

			// CalculatedOperation takes the operation that is assigned while it is still null.
			// Later changes to operation leave it as it is.
			set
			{
				_operation = value;
				if (CalculatedOperation == null)
					CalculatedOperation = value;

			}
		}
		Sydevan.XML.SydevanOptimizerProjectResultPartDraw _operation { get; set; }
		public Sydevan.XML.SydevanOptimizerProjectResultPartDraw CalculatedOperation { get; set; }
		public Sydevan.XML.SydevanOptimizerProjectResultEdge operationEdge { get; set; }

		public ResultOptimizerOperation() : base()
		{

		}

		public ResultOptimizerOperation(ResultOptimizerOperation resultOptimzer) : base(resultOptimzer)
		{
			// Assigning operation through the setter also sets CalculatedOperation to the same
			// clone. The next line must therefore run after this one, to replace it with a clone
			// of the source's CalculatedOperation.
			operation = (resultOptimzer?.operation == null ? null : resultOptimzer?.operation.Clone()) as Sydevan.XML.SydevanOptimizerProjectResultPartDraw;
			CalculatedOperation = (resultOptimzer?.CalculatedOperation == null ? null : resultOptimzer?.CalculatedOperation.Clone()) as Sydevan.XML.SydevanOptimizerProjectResultPartDraw;
			operationEdge = (resultOptimzer?.operationEdge == null ? null : resultOptimzer.operationEdge.Clone()) as Sydevan.XML.SydevanOptimizerProjectResultEdge;
		}

		/// <summary>
		/// Copies only the part-level and layout-level references. operation, operationEdge and
		/// CalculatedOperation stay null.
		/// </summary>
		public ResultOptimizerOperation(ResultOptimizerPart resultOptimizer) : base(resultOptimizer)
		{

		}

		public override ResultOptimizerLayout getBaseObject()
		{
			base.getBaseObject();
			// CalculatedOperation is still null on a fresh instance, so the setter also sets it to
			// this same empty record.
			operation = new Sydevan.XML.SydevanOptimizerProjectResultPartDraw();
			operationEdge = new Sydevan.XML.SydevanOptimizerProjectResultEdge();
			return this;
		}
		public static ResultOptimizerOperation Copy(ResultOptimizerOperation resultOptimzer)
		{
			return new ResultOptimizerOperation(resultOptimzer);
		}
		public static ResultOptimizerOperation CopyPartProperties(ResultOptimizerPart resultOptimzer)
		{
			return new ResultOptimizerOperation(resultOptimzer);
		}
		public override object Clone()
		{
			return new ResultOptimizerOperation(this);
		}
	}
}
