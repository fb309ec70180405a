using System.Collections.Generic;

namespace ASMS2.BO
{
	/// <summary>One node of a type tree; Level 0 is the root it was built from.</summary>
	public class TreeNode<T>
	{
		public T Value { get; set; }
		public int Level { get; set; }
		public List<TreeNode<T>> Children { get; } = new List<TreeNode<T>>();

		public TreeNode(T value, int level)
		{
			Value = value;
			Level = level;
		}
	}
}
