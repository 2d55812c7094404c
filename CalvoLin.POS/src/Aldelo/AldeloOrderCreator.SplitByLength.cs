using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CalvoLin.Core;

namespace CalvoLin.POS.Aldelo
{
    public partial class AldeloOrderCreator : IOrderCreator
    {
        static IEnumerable<string> SplitByLength(string text, int length)
        {

            text = Regex.Replace(text, @"\s{2,}", " ");
            for (int i = 0; i < text.Length; )
            {
                int nextLength = text.Length - i;
                if (nextLength <= length)
                {
                    yield return text.Substring(i, nextLength);
                    yield break;
                }
                else
                {
                    // Searching backward from i + length includes a space exactly at the width,
                    // e.g. width 10 from 0 checks index 10, so the chunk can be a full 10
                    // characters.
                    int spaceIndex = text.LastIndexOf(" ", Math.Min(text.Length, i + length));
                    // With no space inside the window the word is cut at the width.
                    string section = text.Substring(i, (spaceIndex - i <= 0 ? i + length : spaceIndex) - i);
                    // The +1 steps past a space at the cut, so no chunk starts with a space; the
                    // Regex.Replace above makes sure only one space sits there.
                    i += section.Length + (text[i + section.Length] == ' ' ? 1 : 0);
                    yield return section;
                }
            }
        }
    }
}
