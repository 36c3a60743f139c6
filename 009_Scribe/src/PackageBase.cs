namespace Scribe {
	/// <summary>
	/// Base class for all custom packages which contain script commands.
	/// </summary>
	public abstract class PackageBase {
		/// <summary>
		/// <see cref="Scribe.VirtualMachine"/> The VirtualMachine this package is attached to.
		/// </summary>
		public VirtualMachine VirtualMachine { get; private set; }
		/// <summary>
		/// Creates a new package and initializes it using the given virtual machine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The VirtualMachine this package is attached to.</param>
		protected PackageBase(VirtualMachine virtualMachine) {
			// The machine is bound once here. The private setter keeps subclasses from rebinding
			// it, and null is not rejected.
			this.VirtualMachine = virtualMachine;
		}
	}
}
