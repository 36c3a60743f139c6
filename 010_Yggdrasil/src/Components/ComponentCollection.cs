using System;
using System.Collections.Generic;

namespace Yggdrasil.Components {
	/// <summary>
	/// A collection of entity components.
	/// </summary>
	public sealed class ComponentCollection : System.Collections.ObjectModel.Collection<ComponentBase> {
		/// <summary>
		/// Initializes a new instance of the <see cref="Yggdrasil.Components.ComponentCollection"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public ComponentCollection(Entity owner) {
			// The owner is fixed here, and every component that enters the collection is
			// re-parented to it.
			this.Owner = owner;
		}

		/// <summary>
		/// Gets the owning entity.
		/// </summary>
		/// <value>The owner.</value>
		public Entity Owner {
			get;
			private set;
		}

		/// <see cref="System.Collections.ObjectModel.Collection`1.InsertItem(Int32, T)" />
		protected override void InsertItem(int index, ComponentBase item) {
			// Add and Insert both reach this override, so Parent is always set before the item is
			// stored. A null item throws here before anything is stored.
			item.Parent = this.Owner;
			base.InsertItem(index, item);
		}

		/// <see cref="System.Collections.ObjectModel.Collection`1.SetItem(Int32, T)" />
		protected override void SetItem(int index, ComponentBase item) {
			// The outgoing component is detached first. If the same instance is set back at its
			// own index, it ends with Owner as its Parent.
			if(this[index] != null)
				this[index].Parent = null;

			item.Parent = this.Owner;
			base.SetItem(index, item);
		}

		/// <see cref="System.Collections.ObjectModel.Collection`1.RemoveItem(Int32)" />
		protected override void RemoveItem(int index) {
			// Remove, RemoveAt and RemoveByType all come through here, so the component loses its
			// Parent before it leaves the list.
			if(this[index] != null)
				this[index].Parent = null;

			base.RemoveItem(index);
		}

		/// <summary>
		/// Determines whether a component of a specified type exists in the collection.
		/// </summary>
		/// <returns><c>true</c> if a component of a specified type exists in the collection; otherwise, <c>false</c>.</returns>
		/// <param name="type">The type to check.</param>
		public bool ContainsComponentType(Type type) {
			for(int i = 0; i < this.Items.Count; i++) {
				// IsAssignableFrom also matches subclasses and interfaces, so a base type finds
				// the first derived component in insertion order.
				if(type.IsAssignableFrom(this[i].GetType()))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a component of the specified type if it exists in the collection.
		/// </summary>
		/// <returns>The specified component if it exists; otherwise, the default value for this type.</returns>
		/// <typeparam name="TComponent">The type of the component.</typeparam>
		public TComponent GetComponent<TComponent>() where TComponent : ComponentBase {
			// Returns the first component assignable to TComponent, or null when none matches.
			Type type = typeof(TComponent);
			for(int i = 0; i < this.Items.Count; i++) {
				if(type.IsAssignableFrom(this[i].GetType()))
					return this[i] as TComponent;
			}

			return default(TComponent);
		}

		public ComponentBase GetComponent(Type componentType) {
			for(int i = 0; i < this.Items.Count; i++) {
				if(componentType.IsAssignableFrom(this[i].GetType()))
					return this[i];
			}

			return null;
		}

		/// <summary>
		/// Determines whether a component of the specified type exists in the collection.
		/// </summary>
		/// <returns><c>true</c>, if a component of the specified type exists in the collection; otherwise, <c>false</c>.</returns>
		/// <typeparam name="TComponent">Type type of component to check.</typeparam>
		public bool HasComponent<TComponent>() where TComponent : ComponentBase {
			// Delegates to the Type overload, which uses the same first-match rule.
			return this.HasComponent(typeof(TComponent));
		}

		/// <summary>
		/// Determines whether a component of the specified type exists in the collection.
		/// </summary>
		/// <returns><c>true</c>, if a component of the specified type exists in the collection; otherwise, <c>false</c>.</returns>
		/// <param name="componentType">Type type of component to check.</param>
		public bool HasComponent(Type componentType) {
			for(int i = 0; i < this.Items.Count; i++) {
				if(componentType.IsAssignableFrom(this[i].GetType()))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Removes a component of the specified type from the collection.
		/// </summary>
		/// <returns><c>true</c>, if component of the specified type was removed, <c>false</c> otherwise.</returns>
		/// <param name="componentType">Type type of component to remove.</param>
		public bool RemoveByType(Type componentType) {
			// Only the first matching component is removed, even if several match the type.
			ComponentBase component = this.GetComponent(componentType);
			if(component == null)
				return false;
			return this.Remove(component);
		}
	}
}
