/*
 * Keeps lobby clients unique by Id in a keyed collection, while still allowing lookup by position
 * and enumeration in insertion order. Adding a client with an Id already present replaces the old
 * entry. SortByTeam returns a copy ordered by team, then name, and leaves the stored order
 * unchanged.
 */
#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

namespace CydeNo.Core
{
	public sealed class LobbyClientList : IEnumerable<LobbyClient>
	{
		#region Types

		/// <summary>
		/// Keys each client by its Id; KeyedCollection rejects a second item with the same key,
		/// which is why Add removes before adding.
		/// </summary>
		sealed class PlayerCollection : KeyedCollection<string, LobbyClient>
		{
			protected override string GetKeyForItem(LobbyClient item)
			{
				return item.Id;
			}
		}

		#endregion Types

		#region Fields

		PlayerCollection items;

		#endregion Fields

		#region Indexers

		public LobbyClient this[int index]
		{
			get
			{
				return this.items[index];
			}
		}

		public LobbyClient this[string key]
		{
			get
			{
				return this.items[key];
			}
		}

		#endregion

		#region Properties

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		#endregion

		#region Constructors

		public LobbyClientList()
		{
			this.items = new PlayerCollection();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region Public Methods

		public void Add(LobbyClient item)
		{
			this.items.Remove(item.Id); // in case it already exists
			// The replacing client is appended, so it moves to the end of the positional order.
			this.items.Add(item);
		}

		public void Remove(LobbyClient item)
		{
			this.items.Remove(item.Id);
		}

		internal void Clear()
		{
			this.items.Clear();
		}

		public LobbyClient[] ToArray()
		{
			return this.items.ToArray();
		}

		/// <summary>
		/// Orders by the team's integer value, then by ordinal, case-sensitive name. For example,
		/// on the same team "B" sorts before "b".
		/// </summary>
		static readonly Comparison<LobbyClient> clientComparison = (playerA, playerB) =>
			{
				int result = ((int)playerA.Team).CompareTo((int)playerB.Team);
				return result != 0 ? result : string.CompareOrdinal(playerA.Name, playerB.Name);
			};

		public LobbyClient[] SortByTeam()
		{
			var list = this.items.ToList();
			list.Sort(clientComparison);
			return list.ToArray();
		}

		public bool Contains(string key)
		{
			return this.items.Contains(key);
		}

		/// <summary>
		/// Checks Contains before indexing, so a missing key yields null and false instead of the
		/// KeyNotFoundException the string indexer throws.
		/// </summary>
		public bool TryGetValue(string key, out LobbyClient output)
		{
			if (this.items.Contains(key))
			{
				output = this.items[key];
				return true;
			}

			output = null;
			return false;
		}

		public IEnumerator<LobbyClient> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		#endregion
	}
}
