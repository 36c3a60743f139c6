using System;

namespace SolnoLix.Core.Pattern
{
	/// <summary>
	/// Represents an instance of a disposable data type and marks its
	/// status of being managed or unmanaged.
	/// </summary>
	/// <typeparam name="TData">The type of the disposable data.</typeparam>
	public sealed class OwnableDisposable<TData> : IDisposable
		where TData : IDisposable
	{
		/// <summary>
		/// Gets or sets the packaged value.
		/// </summary>
		/// 
		/// <value>The value.</value>
		public TData Value { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="OwnableDisposable{TData}"/> is managed.
		/// </summary>
		/// 
		/// <value><c>true</c> if managed; otherwise, <c>false</c>.</value>
		public bool IsManaged { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="OwnableDisposable{TData}"/> is disposed.
		/// </summary>
		/// 
		/// <value><c>true</c> if disposed; otherwise, <c>false</c>.</value>
		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="OwnableDisposable{TData}"/> class.
		/// </summary>
		/// 
		/// <param name="value">The instance being packaged that requires <see cref="IDisposable"/> management.</param>
		/// <param name="isManaged">if set to <c>true</c> the instance is managed by this instance so that its <see cref="IDisposable.Dispose"/> method is called when this instance is also disposed of.</param>
		public OwnableDisposable(TData value, bool isManaged)
		{
			this.Value = value;
			// When isManaged is false, the caller keeps ownership of value and this wrapper never
			// disposes it.
			this.IsManaged = isManaged;
		}
		
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		void IDisposable.Dispose()
		{
			// Dispose is implemented explicitly, so code holding the concrete type calls
			// AttemptDispose or casts to IDisposable.
			AttemptDispose();
		}

		/// <summary>
		/// If this <see cref="IDisposable"/> instance has not been disposed, determines if it is managed and, if so,
		/// executes <see cref="IDisposable.Dispose"/> on the packaged value.
		/// </summary>
		public void AttemptDispose()
		{
			// The IsDisposed check makes repeated calls harmless: the packaged value is disposed
			// at most once, and only when this wrapper owns it.
			if ((!IsDisposed) && (IsManaged) && (Value != null))
			{
				Value.Dispose();
			}

			// Release instance and mark this as disposed.
			Value = default(TData);
			// Value is cleared even when not managed, so the wrapper drops its reference either
			// way. The implicit conversion afterwards yields default(TData).
			IsDisposed = true;
		}

		/// <summary>
		/// Performs an implicit conversion from a <see cref="OwnableDisposable{TData}"/> to <typeparamref name="TData"/>.
		/// </summary>
		/// 
		/// <param name="instance">The instance supplied to the given type.</param>
		/// 
		/// <returns>
		/// The resulting conversion.
		/// </returns>
		public static implicit operator TData(OwnableDisposable<TData> instance)
		{
			// A null instance throws here, since there is no null check before reading Value.
			return instance.Value;
		}
	}
}
