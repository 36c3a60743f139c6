/*
 * Keyed collection of status effects, indexed by StatusEffectId.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CydeNo.Core
{
	public sealed class StatusEffectCollection : KeyedCollection<string, StatusEffect>
	{
		#region <Constructors>

		public StatusEffectCollection() {}
		#endregion

		#region <Methods>

		protected override string GetKeyForItem(StatusEffect item)
		{
			return item.StatusEffectId;
		}

		/// <summary>
		/// Items are added one at a time. A duplicate id throws partway through, and the items
		/// added before it stay in the collection.
		/// </summary>
		public void AddRange(IEnumerable<StatusEffect> items)
		{
			foreach (var item in items)
			{
				Add(item);
			}
		}
		#endregion
	}
}
