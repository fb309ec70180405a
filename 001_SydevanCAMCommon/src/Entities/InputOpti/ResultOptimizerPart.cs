/*
 * Extends the layout result with one placed part: its part record, strip, part file properties,
 * lay part and four edges. Copying is shallow, so a copy shares these records with its source.
 */
using Sydevan.XML;
using System.Linq;
using System.Text.Json.Serialization;
namespace Sydevan.CAM.Common.Entities.InputOpti
{
	/// <summary>
	/// the input of the process
	/// the item serialized in the xml output file of optimizer
	/// </summary>
	public class ResultOptimizerPart : ResultOptimizerLayout
	{
		/// <summary>
		/// readed if a part is cutted from my input project
		/// </summary>
		public SydevanOptimizerProjectResultPart part { get; set; }
		public SydevanOptimizerProjectResultLayoutStrip strip { get; set; }
		public SydevanOptimizerProjectResultPartFileProperties partFileProperties { get; set; }
		public SydevanOptimizerProjectResultLayoutLayPart layPart { get; set; }
		public SydevanOptimizerProjectResultEdge edge1 { get; set; }
		public SydevanOptimizerProjectResultEdge edge2 { get; set; }
		public SydevanOptimizerProjectResultEdge edge3 { get; set; }
		public SydevanOptimizerProjectResultEdge edge4 { get; set; }
		public ResultOptimizerPart() : base()
		{

		}
		/// <summary>
		/// Copies only the layout-level references. The part-level fields stay null.
		/// </summary>
		public ResultOptimizerPart(ResultOptimizerLayout resultOptimzer) : base(resultOptimzer)
		{
		}
		public ResultOptimizerPart(ResultOptimizerPart resultOptimzer) : base(resultOptimzer)
		{
			part = resultOptimzer?.part;
			strip = resultOptimzer?.strip;
			partFileProperties = resultOptimzer?.partFileProperties;
			layPart = resultOptimzer?.layPart;
			edge1 = resultOptimzer?.edge1;
			edge2 = resultOptimzer?.edge2;
			edge3 = resultOptimzer?.edge3;
			edge4 = resultOptimzer?.edge4;
		}

		public override ResultOptimizerLayout getBaseObject()
		{
			base.getBaseObject();
			// The part links to the empty project that the base call has just created. Its file
			// number, record number and key are all 1, which matches the key of the sample part in
			// that project.
			part = new SydevanOptimizerProjectResultPart { Project = project, PartFNo = 1, PartFRecNo = 1, Key = 1, KeySpecified = true };
			partFileProperties = new SydevanOptimizerProjectResultPartFileProperties();

			strip = new SydevanOptimizerProjectResultLayoutStrip();
			layPart = new SydevanOptimizerProjectResultLayoutLayPart();
			edge1 = new SydevanOptimizerProjectResultEdge();
			edge2 = new SydevanOptimizerProjectResultEdge();
			edge3 = new SydevanOptimizerProjectResultEdge();
			edge4 = new SydevanOptimizerProjectResultEdge();
			return this;
		}
		/// <summary>
		/// Runs the copy constructor, which shares every record with the source, including the
		/// edges and Root.
		/// </summary>
		public static ResultOptimizerPart Copy(ResultOptimizerPart resultOptimzer)
		{
			return new ResultOptimizerPart(resultOptimzer);
		}
		/// <summary>
		/// Copies references like Copy but leaves edge1 to edge4 and Root null. A null argument
		/// yields an object with every field null.
		/// </summary>
		public static ResultOptimizerPart Clone(ResultOptimizerPart resultOptimzer)
		{
			return new ResultOptimizerPart
			{
				layout = resultOptimzer == null ? null : resultOptimzer.layout,
				sheet = resultOptimzer == null ? null : resultOptimzer.sheet,
				sheetFileProperties = resultOptimzer == null ? null : resultOptimzer.sheetFileProperties,
				part = resultOptimzer == null ? null : resultOptimzer.part,
				partFileProperties = resultOptimzer == null ? null : resultOptimzer.partFileProperties,
				project = resultOptimzer == null ? null : resultOptimzer.project,
				strip = resultOptimzer == null ? null : resultOptimzer.strip,
				layPart = resultOptimzer?.layPart
			};
		}

		/// <summary>
		/// Uses the copy constructor, so, unlike the static Clone, the copy keeps the edges and
		/// Root.
		/// </summary>
		public override object Clone()
		{
			return new ResultOptimizerPart(this);
		}

	}
}
