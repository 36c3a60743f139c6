namespace Yggdrasil.Mechanics.Dialogue
{
    /// <summary>
    /// Represents a dialogue node which contains two branches, either of which may be followed.
    /// </summary>
    public abstract class ForkNodeBase : DialogueNodeBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the left branch of the dialogue.
        /// </summary>
        public IDialogueNode LeftBranch { get; protected set; }

        /// <summary>
        /// Gets the right branch of the dialogue.
        /// </summary>
        public IDialogueNode RightBranch { get; protected set; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new <see cref="ForkNodeBase"/>.
        /// </summary>
        /// <param name="speaker">The character delivering the content of the node.</param>
        /// <param name="leftBranch">The left branch.</param>
        /// <param name="rightBranch">The right branch.</param>
        protected ForkNodeBase( string speaker, IDialogueNode leftBranch, IDialogueNode rightBranch )
            : base( speaker )
        {
            // Stored as given; a null branch is handed back unchanged by GetNext.
            LeftBranch = leftBranch;
            RightBranch = rightBranch;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the next child node to follow in the dialogue based on user input.
        /// </summary>
        /// <param name="data">The object containing data describing the input from the user.</param>
        /// <returns>The next dialogue node to follow.</returns>
        /// <exception cref="System.ArgumentException">Thrown if the data is not a supported value.</exception>
        public override IDialogueNode GetNext( object data )
        {
            // True follows the left branch and false the right.
            if( data is bool )
                return ( ( bool )data ) ? LeftBranch : RightBranch;
            // Any non-zero value follows the left branch, so -1 and 5 both go left and only 0 goes
            // right. Only a boxed int matches here; a boxed long or byte falls through to the
            // exception.
            if( data is int )
                return ( ( int )data != 0 ) ? LeftBranch : RightBranch;

            // Any other type, such as a string, is rejected.
            throw new System.ArgumentException( string.Format( "{0} is not a supported type for data; must be boolean or integer.", data.GetType().Name ), "data" );
        }

        #endregion
    }
}
