/*
 * Keyed collection of animations, looked up by each animation's Name.
 */
using System.Collections.ObjectModel;

namespace Lust
{
	public sealed class AnimationCollection : KeyedCollection<string, Animation>
	{
		protected override string GetKeyForItem(Animation item)
		{
			return item.Name;
		}
	}
}
