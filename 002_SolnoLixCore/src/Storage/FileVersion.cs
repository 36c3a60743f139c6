using System;

namespace SolnoLix.Core.Storage
{
    /// <summary>
    /// Holds information about a file's version.
    /// </summary>
    public sealed class FileVersion
    {
        /// <summary>
        /// An empty file version (0.0).
        /// </summary>
        private static readonly FileVersion empty = new FileVersion();

        /// <summary>
        /// Gets an empty file version (0.0).
        /// </summary>
        public static FileVersion Empty { get { return empty; } }

        /// <summary>
        /// Gets or sets the major version.
        /// </summary>
        /// <value>The major.</value>
        public int Major { get; private set; }

        /// <summary>
        /// Gets or sets the minor version.
        /// </summary>
        /// <value>The minor.</value>
        public int Minor { get; private set; }

        /// <summary>
        /// Prevents a default instance of the <see cref="FileVersion"/> class from being created.
        /// </summary>
        private FileVersion()
            : this(0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileVersion"/> class.
        /// </summary>
        /// <param name="major">The major version.</param>
        /// <param name="minor">The minor version.</param>
        public FileVersion(int major, int minor)
        {
            // Any ints are accepted, including negative values.
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileVersion"/> class.
        /// </summary>
        /// <param name="version">A version string in the format of: Major.Minor</param>
        public FileVersion(string version)
        {
            // A null string throws here. Only the first two components count, so "1.2.3" becomes
            // 1.2 and "3" becomes 3.0 with Minor left at 0.
            string[] versionComponents = version.Split(new char[] { '.' });

            // Split always returns at least one element, so Major is always parsed. An empty or
            // non-numeric part makes int.Parse throw FormatException.
            if (versionComponents.Length > 0)
                Major = int.Parse(versionComponents[0].Trim());

            if (versionComponents.Length > 1)
                Minor = int.Parse(versionComponents[1].Trim());
        }

        /// <summary>
        /// Returns the string representation of the version.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the version.
        /// </returns>
        public override string ToString()
        {
            // new FileVersion(1, 5) prints "1.5". "1.05" also parses to 1.5, so the original text
            // is not preserved.
            return string.Format("{0}.{1}", Major, Minor);
        }

        #region Equality Methods
        /// <summary>
        /// Determines whether the versions are equal.
        /// </summary>
        /// <param name="version">The version to compare with this instance.</param>
        /// <returns><c>true</c> if the versions are equal; otherwise, <c>false</c>.</returns>
        public bool Equals(FileVersion version)
        {
            // ReferenceEquals is used instead of == to avoid re-entering the operator overload.
            if (object.ReferenceEquals(version, null))
                return false;

            if (object.ReferenceEquals(version, this))
                return true;

            return Major == version.Major && Minor == version.Minor;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The type test is false for null, so Equals(null) returns false.
            if(obj is FileVersion)
                return Equals(obj as FileVersion);

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal versions always give equal hashes, as Equals requires. For example, 1.2 gives
            // 1 ^ 2 = 3.
            return Major.GetHashCode() ^ Minor.GetHashCode();
        }

        //-- Operators

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(FileVersion versionA, FileVersion versionB)
        {
            //Reference check
            if (object.ReferenceEquals(versionA, versionB))
                return true;

            if (object.ReferenceEquals(versionA, null) && object.ReferenceEquals(versionB, null))
                return true;

            // Past the reference check, exactly one null side makes the versions unequal.
            if (object.ReferenceEquals(versionA, null) || object.ReferenceEquals(versionB, null))
                return false;

            // This is the same Major and Minor comparison as Equals, so == and Equals agree.
            return versionA.Major == versionB.Major && versionA.Minor == versionB.Minor;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(FileVersion versionA, FileVersion versionB)
        {
            // Defining != through == keeps the two operators from ever disagreeing.
            return !(versionA == versionB);
        }

        /// <summary>
        /// Implements the operator &gt;.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator >(FileVersion versionA, FileVersion versionB)
        {
            //Reference check
            if (object.ReferenceEquals(versionA, versionB))
                return false;

            // With a null on either side, > is false, and so is <. A null is neither greater nor
            // less than a version.
            if (object.ReferenceEquals(versionA, null) || object.ReferenceEquals(versionB, null))
                return false;

            // Major decides first and Minor only breaks ties, so 2.0 > 1.9. Minor compares as an
            // integer, so 1.10 > 1.9.
            if (versionA.Major > versionB.Major)
                return true;
            else if (versionA.Major < versionB.Major)
                return false;

            return versionA.Minor > versionB.Minor;
        }

        /// <summary>
        /// Implements the operator &gt;=.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator >=(FileVersion versionA, FileVersion versionB)
        {
            //Reference check
            if (object.ReferenceEquals(versionA, versionB))
                return true;

            // Two nulls count as equal, so >= is true for them, consistent with ==.
            if (object.ReferenceEquals(versionA, null) && object.ReferenceEquals(versionB, null))
                return true;

            // One null side makes >= false, matching > and ==.
            if (object.ReferenceEquals(versionA, null) || object.ReferenceEquals(versionB, null))
                return false;

            if (versionA.Major > versionB.Major)
                return true;
            else if (versionA.Major < versionB.Major)
                return false;

            // When Major ties, this compares Minor inclusively, so 1.4 >= 1.4 is true.
            return versionA.Minor >= versionB.Minor;
        }

        /// <summary>
        /// Implements the operator &lt;.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator <(FileVersion versionA, FileVersion versionB)
        {
            //Reference check
            if (object.ReferenceEquals(versionA, versionB))
                return false;

            // A null on either side makes < false, mirroring >.
            if (object.ReferenceEquals(versionA, null) || object.ReferenceEquals(versionB, null))
                return false;

            // This mirrors >: 1.9 < 2.0 is true regardless of Minor.
            if (versionA.Major < versionB.Major)
                return true;
            else if (versionA.Major > versionB.Major)
                return false;

            return versionA.Minor < versionB.Minor;
        }

        /// <summary>
        /// Implements the operator &lt;=.
        /// </summary>
        /// <param name="versionA">The version a.</param>
        /// <param name="versionB">The version b.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator <=(FileVersion versionA, FileVersion versionB)
        {
            //Reference check
            if (object.ReferenceEquals(versionA, versionB))
                return true;

            // Two nulls count as equal, so <= is true for them.
            if (object.ReferenceEquals(versionA, null) && object.ReferenceEquals(versionB, null))
                return true;

            if (object.ReferenceEquals(versionA, null) || object.ReferenceEquals(versionB, null))
                return false;

            // Major decides first, and Minor is compared only when Major ties.
            if (versionA.Major < versionB.Major)
                return true;
            else if (versionA.Major > versionB.Major)
                return false;

            // The inclusive comparison makes equal versions satisfy <=.
            return versionA.Minor <= versionB.Minor;
        }
        #endregion
    }
}
