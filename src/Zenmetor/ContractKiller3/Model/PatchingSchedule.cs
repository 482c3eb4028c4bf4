/*
 * Time-scheduled property overrides read from XML. Parse turns each patch element into a Patch
 * with its timing ranges and set properties. Find returns the first patch, in file order, whose id
 * matches, which sets the requested property and has a range covering the given time, paired with
 * that range; otherwise it returns null. A missing start or end time becomes an open bound.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class PatchingSchedule
    {
        public List<Patch> patches = new List<Patch>();

        public class TimeRange
        {
            public DateTime start;
            public DateTime end;

            /// <summary>
            /// Returns this range while time is before end, whatever start is, and null once end is
            /// reached.
            /// </summary>
            public TimeRange GetCloseRange(DateTime time)
            {
                return time < end ? this : null;
            }
        }

        public class Patch
        {
            public string id;
            public List<TimeRange> timings = new List<TimeRange>();
            public Dictionary<string, string> properties = new Dictionary<string, string>();

            public TimeRange GetActiveRange(DateTime time)
            {
                // Start is inclusive and end exclusive; when several ranges match, the first one
                // listed wins.
                return timings.Find(t => t.start <= time && time < t.end);
            }
        }

        public class OngoingPatch
        {
            public Patch patch;
            public TimeRange timeRange;
        }

        public OngoingPatch Find(string id, string propertyName, DateTime time)
        {
            foreach (Patch patch in patches)
            {
                // A patch with another id or without the property is skipped, so a later patch for
                // the same id can still supply that property.
                if (patch.id != id || !patch.properties.ContainsKey(propertyName))
                {
                    continue;
                }
                TimeRange range = patch.GetActiveRange(time);
                if (range != null)
                {
                    return new OngoingPatch { patch = patch, timeRange = range };
                }
            }
            return null;
        }

        public static PatchingSchedule Parse(Stream stream)
        {
            PatchingSchedule schedule = new PatchingSchedule();
            foreach (XElement element in XDocument.Load(stream).Root.Elements("patch"))
            {
                Patch patch = new Patch { id = (string)element.Attribute("id") };
                foreach (XElement timing in element.Elements("timing"))
                {
                    // A missing start becomes DateTime.MinValue and a missing end
                    // DateTime.MaxValue, so a timing with neither attribute covers every time
                    // before MaxValue.
                    patch.timings.Add(new TimeRange { start = ParseTime((string)timing.Attribute("start"), DateTime.MinValue), end = ParseTime((string)timing.Attribute("end"), DateTime.MaxValue) });
                }
                foreach (XElement set in element.Elements("set"))
                {
                    // A later set for the same property overwrites an earlier one, and the value
                    // attribute takes precedence over the element text.
                    patch.properties[(string)set.Attribute("property")] = (string)set.Attribute("value") ?? set.Value;
                }
                schedule.patches.Add(patch);
            }
            return schedule;
        }

        private static DateTime ParseTime(string text, DateTime missing)
        {
            // Parses with the invariant culture; a time with no offset is taken as UTC, and every
            // result is converted to UTC.
            return text == null ? missing : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
