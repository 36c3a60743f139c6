/*
 * Holds fixed data shared across the game; here, the credits list, where each entry pairs a
 * display heading with the lines listed under it.
 */
namespace CydeNo.Core
{
    using System;

    /// <summary>
    /// The Constants class.
    /// </summary>
    public static class Constants
    {

        /// <summary>
        /// Gets the credits.
        /// </summary>
        /// <value>
        /// The credits.
        /// </value>
        public static Tuple<String, String[]>[] Credits
        {
            // Each read builds a new array, so a caller that reorders or overwrites entries
            // changes only its own copy.
            get
            {
                // Item1 is the heading shown for an entry and Item2 the roles or notes listed
                // under it, in display order.
                return new Tuple<String, String[]>[] {
                    new Tuple<String, String[]>("Alex Norton", new[] { "Design", "Project Management" }),
                    new Tuple<String, String[]>("Sam Whitfield", new[] { "Programming", "Design", "Development", "UI Art" }), 
                    new Tuple<String, String[]>("Jordan Whitfield", new[] { "Design", "Creative Design" }), 
                    new Tuple<String, String[]>("Casey Lindqvist", new[] { "Environment Art" }),
                    new Tuple<String, String[]>("Robin Okafor", new[] { "Title Art" }),
                    new Tuple<String, String[]>("Taylor Brandt", new[] { "Background Music" }),
                    new Tuple<String, String[]>("Special Thanks To", new[] { "Dana K. Rivers (portfolio.example) - Character Art" })
                };
            }
        }
    }
}
