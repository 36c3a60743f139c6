/*
 * Contract for a timed effect applied to a StringBatch.
 */
using Microsoft.Xna.Framework;

namespace Lust
{
	public interface IStringEffect
	{
		void Update(float delta);
		void Apply(StringBatch batch);
		void Reset();
	}
}
