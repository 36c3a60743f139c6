using Microsoft.Xna.Framework;
using System.Collections.Generic;


namespace Lust {
	/// <summary>
	/// Defines a special type of SpriteBatch that has a hard-coded texture and is used to process strings.
	/// </summary>
	public sealed class StringBatch {
		string m_string;
		Rectangle m_bounds;
		List<StringBatchNode> m_nodes;

		/// <summary>
		/// Gets the string associated with this StringBatch.
		/// </summary>
		public string String {
			get { return m_string; }
			// The string is fixed once the batch is constructed, and a null value is not rejected.
			private set { m_string = value; }
		}

		/// <summary>
		/// Gets or sets the bounding box that defines the maximum area the 
		/// characters in this batch are allowed to occupy.
		/// Used for justification and word wrapping.
		/// </summary>
		public Rectangle Bounds {
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		/// <summary>
		/// Gets a list of StringBatchNode objects that compose the string.
		/// </summary>
		public List<StringBatchNode> Nodes {
			get { return m_nodes; }
			private set { m_nodes = value; }
		}

		/// <summary>
		/// Initializes a new instance of the StringBatch class.
		/// </summary>
		/// <param name="value"></param>
		public StringBatch(string value) {
			String = value;
			// The batch starts with no nodes, so Draw renders nothing until callers add nodes
			// through the Nodes list.
			Nodes = new List<StringBatchNode>();
		}

		/// <summary>
		/// Updates all the string batch nodes for animations or effect tracking.
		/// </summary>
		/// <param name="delta"></param>
		public void Update(float delta) {

		}

		/// <summary>
		/// Draws all nodes of this string batch with the specified renderer.
		/// </summary>
		/// <param name="renderer"></param>
		public void Draw(Renderer renderer) {
			// Nodes are drawn in list order. A node that changes this list while being drawn makes
			// the enumeration throw.
			foreach(var node in Nodes) {
				node.Draw(renderer);
			}
		}
	}
}
