namespace CalvoLin.POS.Focus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    using NLog;

    public class FocusXmlCleaner
    {
        /// <summary>
        /// Drops every whole Modifier element that contains a PLU or MenuItemPLU value ending in
        /// -Sub, -Extra or -No, then reparses and reformats the result.
        /// </summary>
        public string CleanFocusXml(string xml)
        {
            // Remove any RS (record separator?) characters lying around.
            xml = Regex.Replace(xml, "\u001e", string.Empty);

            // This function will remove child elements of MenuItemPLU and PLU when attached directly
            // to a modifier.  The child element will be named the same as a modifier, but with a 
            // -Extra, -Sub or -No Appended to the modifier's name
            var mods = new List<string> { "Sub", "Extra", "No" };
            var tags = new List<string> { "PLU", "MenuItemPLU" };

            var xmlEnclosings = new List<Tuple<int, int>>();

            foreach (var mod in mods)
            {
                foreach (var tag in tags)
                {
                    var closingTag = "</" + tag + ">";
                    var replaceIdentifier = "-" + mod + closingTag;

                    var curIndex = 0;

                    while (true)
                    {
                        var index = xml.IndexOf(replaceIdentifier, curIndex, StringComparison.Ordinal);

                        if(index == -1)
                            break;

                        var nextModEnding = xml.IndexOf("</Modifier>", index, StringComparison.Ordinal);
                        // The span runs from the nearest preceding <Modifier> that is still open
                        // to its own </Modifier>; a match outside any modifier gives no span.
                        var lastModStart = xml.LastIndexOf("<Modifier>", index, StringComparison.Ordinal);
                        if (xml.LastIndexOf("</Modifier>", index, StringComparison.Ordinal) > lastModStart)
                            lastModStart = -1;
                        // Each modifier opened inside this one closes first, which moves the end
                        // on by one closing tag.
                        for (var open = xml.IndexOf("<Modifier>", index, StringComparison.Ordinal); lastModStart != -1 && open != -1 && open < nextModEnding; open = xml.IndexOf("<Modifier>", open + 1, StringComparison.Ordinal))
                            nextModEnding = xml.IndexOf("</Modifier>", nextModEnding + 1, StringComparison.Ordinal);

                        if (nextModEnding != -1 && lastModStart != -1 && nextModEnding > lastModStart) 
                            xmlEnclosings.Add(new Tuple<int, int>(lastModStart, nextModEnding));

                        if (nextModEnding == -1)
                            break;

                        // Searching resumes after this modifier, so several matches inside one
                        // modifier produce one span; after a match outside any modifier it
                        // resumes right behind the match.
                        curIndex = lastModStart == -1 ? index + 1 : nextModEnding;
                    }
                }
            }

            if (!xmlEnclosings.Any())
                return xml;

            // The same modifier can be found by different suffix/tag pairs; duplicates and spans
            // inside another span are removed, and spans sorted so the text between them can be
            // copied in order.
            xmlEnclosings = xmlEnclosings.Distinct().Where(t => !xmlEnclosings.Any(o => o.Item1 < t.Item1 && o.Item2 > t.Item2)).OrderBy(t => t.Item1).ToList();

            // Go through the xmlEnclosings and remove the characters we want to remove
            var ret = new StringBuilder();

            ret.Append(xml.Substring(0, xmlEnclosings.First().Item1));

            for (var i = 0; i < xmlEnclosings.Count; i++)
            {
                // Skipping past the closing tag removes the modifier element completely, including
                // both tags.
                var skipInd = xmlEnclosings[i].Item2 + "</Modifier>".Length;

                if (xmlEnclosings.Count > i + 1)
                {
                    ret.Append(xml.Substring(skipInd, xmlEnclosings[i + 1].Item1 - skipInd));
                }
                else
                {
                    ret.Append(xml.Substring(skipInd));
                }
            }

            // Parsing fails with an exception if the removal leaves malformed XML.
            return XDocument.Parse(ret.ToString()).ToString();
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
