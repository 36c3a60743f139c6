using System;
using System.IO;
using Lust;
using Yggdrasil.Core;
using Yggdrasil.Utilities;

namespace Yggdrasil.Components
{
  /// <summary>
  /// Represents the base class for components that can be attached to <see cref="Entity"/> objects.
  /// </summary>
  public abstract class ComponentBase : AnimatedObjectBase<ComponentBase>, ICloneable
  {
    /// <summary>
    /// Components write only their own data. Entity writes each component's type name before it,
    /// and Deserialize must read exactly what Serialize wrote.
    /// </summary>
    private Entity parent = null;

    /// <summary>
    /// Gets or sets the <see cref="Entity"/> to which this component belongs.
    /// </summary>
    public Entity Parent
    {
			get
			{
				return parent;
			}
      // Reassigning calls OnRemove for the old owner and OnAdd for the new one. Setting the same
      // entity again fires both, and setting null fires only OnRemove.
      set
      {
        // Call OnRemove if we are being removed from an entity
        if (parent != null)
          OnRemove();

        // The field changes between the two hooks, so OnRemove still sees the old Parent and OnAdd
        // sees the new one.
        parent = value;

        if (parent != null)
          OnAdd();
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ComponentBase"/> class.
    /// </summary>
    protected ComponentBase()
      : base()
    {
    }

    /// <summary>
    /// This explicit interface member forwards to the typed Clone, so direct callers get a
    /// ComponentBase without a cast.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>
    /// Serializes this object to a specified <see cref="BinaryWriter"/>.
    /// </summary>
    /// <param name="writer"></param>
    public abstract void Serialize(BinaryWriter writer);

    /// <summary>
    /// Deserializes this object from a specified <see cref="BinaryReader"/>.
    /// </summary>
    /// <param name="reader">The Binary Reader.</param>
    /// <param name="gameEngine">The current game engine.</param>
    public abstract void Deserialize(BinaryReader reader, GameEngineBase gameEngine);

    /// <summary>
    /// Called when this <see cref="ComponentBase" /> is added to an <see cref="Entity"/>.
    /// </summary>
    protected virtual void OnAdd()
    {
    }

    /// <summary>
    /// Called when this <see cref="ComponentBase" /> is removed from an <see cref="Entity" />.
    /// </summary>
    protected virtual void OnRemove()
    {
    }

    /// <summary>
    /// Clones this <see cref="ComponentBase" />.
    /// </summary>
    public abstract ComponentBase Clone();

		#region Graphics Methods
    /// <summary>
    /// Draws this component.
    /// </summary>
    /// <param name="renderer">The renderer.</param>
		public virtual void Draw(Renderer renderer)
		{
    }

		#endregion
  }
}
