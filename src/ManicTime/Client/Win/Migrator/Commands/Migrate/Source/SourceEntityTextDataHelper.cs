/*
 * Turns an activity's XML text data into name and value pairs, one for each direct child of the
 * root, and rewrites related-activity ids through a map. Because it is a lazy iterator, parsing
 * happens on the first MoveNext, so malformed XML throws XmlException there and not at the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Oblatix.ManicTime.Shared.Helpers;
// ReSharper disable PossibleNullReferenceException

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public static class SourceEntityTextDataHelper
    {
        public static IEnumerable<KeyValuePair<string, object>> GetMappedValuesFromTextData(string textData, Dictionary<int, int> relatedActivityIdMap)
        {
            // Drops a leading byte order mark character so the parser sees the markup first.
            if (!textData.IsNullOrEmpty() && textData[0] == '\uFEFF')
            {
                textData = textData.Substring(1);
            }

            var xElement = textData.IsNullOrEmpty() ? null : XDocument.Parse(textData).Root;

            if (xElement == null)
            {
                yield break;
            }

            foreach (var element in xElement.Elements())
            {
                // Skips empty elements and any element whose name contains the TimeSpanValue key.
                if (element.IsEmpty || element.Name.ToString().Contains(Keys.TimeSpanValue()))
                {
                    continue;
                }
                else
                {
                    int newRelatedActivityId;

                    if (element.Name.ToString().Contains(Keys.RelatedActivityIdKey()))
                    {
                        if (!int.TryParse(element.Value, out newRelatedActivityId))
                        {
                            continue;
                        }

                        // Only ids found in the map are yielded, as the mapped int. With a map
                        // holding 5→42, the value 5 yields 42, while 7 or text such as abc yields
                        // nothing.
                        if (!relatedActivityIdMap.ContainsKey(newRelatedActivityId))
                        {
                            continue;
                        }

                        var relatedActivityId = relatedActivityIdMap.GetValueOrDefault(newRelatedActivityId);
                        yield return new KeyValuePair<string, object>(element.Name.ToString(), relatedActivityId);
                        continue;
                    }

                    yield return new KeyValuePair<string, object>(element.Name.ToString(), element.Value);
                }
            }
        }
    }
}
