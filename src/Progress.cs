using System.Collections.Generic;
using System.Linq;

namespace LoG
{
	/// <summary>
	/// Progress of a task from 0 to 1. A task split into parts adds a child for each part, and its value
	/// is then the average of its children's values.
	/// </summary>
	public class Progress
	{
		private readonly List<Progress> _children = new();
		private float _value;

		/// <summary>
		/// The progress from 0 to 1. While there are children it follows them, and a value set is kept for
		/// when there are none.
		/// </summary>
		public float Value
		{
			get => _children.Count == 0 ? _value : _children.Average(child => child.Value);
			set => _value = value;
		}

		/// <summary>
		/// Adds a child for one part of the task and returns it.
		/// </summary>
		public Progress Add()
		{
			Progress child = new();
			_children.Add(child);
			return child;
		}
	}
}
