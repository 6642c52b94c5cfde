using UnityEngine;

namespace Lanes {
	/// <summary>
	/// A note shown with a field in the inspector.
	/// </summary>
	public class CommentAttribute : PropertyAttribute {
		public readonly string comment;

		public CommentAttribute(string comment) {
			this.comment = comment;
		}
	}
}
