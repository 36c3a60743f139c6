/*
 * Builds a Profiles element with one Profile per name from the manager's Items, giving min, max
 * and average durations in seconds followed by each entry's id and time.
 */
using System.Linq;
using System.Xml.Linq;

namespace Yggdrasil.Utilities.Profiling
{
    internal sealed class XmlProfileReportGenerator : SolnoLix.Core.Utilities.Reporting.XmlReportGeneratorBase
    {
        private ProfileManager profileManager = null;

        public XmlProfileReportGenerator(ProfileManager profileManager)
        {
            this.profileManager = profileManager;
        }

        protected override XElement GenerateRoot()
        {
            var element = new XElement("Profiles");

            foreach (var profileEntriesPair in this.profileManager.Items)
            {
                var name = profileEntriesPair.Key;
                var profileEntryCollection = profileEntriesPair.Value;
                // Starting at float.MaxValue and float.MinValue lets the first entry set both
                // bounds; an empty list would leave these extremes in the output.
                var minimum = float.MaxValue;
                var maximum = float.MinValue;
                var average = 0F;

                foreach (var profileEntry in profileEntryCollection)
                {
                    var timeSpan = (float)profileEntry.TimeSpan.TotalSeconds;

                    minimum = System.Math.Min(minimum, timeSpan);
                    maximum = System.Math.Max(maximum, timeSpan);

                    average += timeSpan;
                }

                // The divisor falls back to 1 for an empty list so the average stays 0; with times
                // 0.2 and 0.4 the sum 0.6 becomes 0.3, with min 0.2 and max 0.4.
                average /= (profileEntryCollection.Count == 0) ? 1 : profileEntryCollection.Count;

                var elementProfile = new XElement("Profile",
                                                  new XElement("name", name),
                                                  new XElement("min", minimum),
                                                  new XElement("max", maximum),
                                                  new XElement("average", average));
                var elementProfileEntries = new XElement("ProfileEntries");

                foreach (var entry in profileEntryCollection)
                {
                    // Per-entry times are written from the double TotalSeconds, while the summary
                    // values above were narrowed to float.
                    elementProfileEntries.Add(new XElement("ProfileEntry",
                                                           new XElement("id", entry.Id),
                                                           new XElement("time", entry.TimeSpan.TotalSeconds)));
                }

                elementProfile.Add(elementProfileEntries);

                element.Add(elementProfile);
            }

            return element;
        }
    }
}
