/*
 * Collects ProfileEntry objects grouped by name in one lazily created shared instance and turns
 * them into an XML report. StartProfile creates an entry bound to that instance and stores it
 * before returning it. CreateXmlReport has XmlProfileReportGenerator build a document from Items,
 * then appends two comment nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Yggdrasil.Utilities.Profiling
{
    public sealed class ProfileManager
    {
        private sealed class ProfileEntryCollection
        {
            public void Add(ProfileEntry entry)
            {
                List<ProfileEntry> list = null;
                
                // The first entry under a name creates its list; later entries with the same name
                // append to it, so profiles of one name stay together in call order.
                if (!this.items.TryGetValue(entry.Name, out list))
                {
                    list = new List<ProfileEntry>();
                    this.items.Add(entry.Name, list);
                }

                list.Add(entry);
            }

            public Dictionary<string, List<ProfileEntry>> items = new Dictionary<string, List<ProfileEntry>>();
        }

        private static ProfileManager instance = null;
        private static ProfileManager Instance { get { return ProfileManager.instance ?? (ProfileManager.instance = new ProfileManager()); } }

        private readonly ProfileEntryCollection profiles = new ProfileEntryCollection();

        /// <summary>
        /// The array copies the pairs, but each pair still refers to the live list held here.
        /// </summary>
        public KeyValuePair<string, List<ProfileEntry>>[] Items { get { return this.profiles.items.ToArray(); } }

        #region Profiling

        public static ProfileEntry StartProfile(string name)
        {
            var entry = new ProfileEntry(Instance, name);

            Instance.profiles.Add(entry);

            return entry;
        }

        #endregion

        public static XDocument CreateXmlReport()
        {
            var generator = new XmlProfileReportGenerator(Instance);
            var document = generator.GenerateXmlDocument();

            // Add comment
            document.Add(new XComment("Generated using SolnoLix's Yggdrasil.ProfileManager."));
            document.Add(new XComment("Copyright © SolnoLix 2013"));

            return document;
        }
    }
}
