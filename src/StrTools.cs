using System;

namespace TaldeTia
{
    /// <summary>
    /// Helpers that split text at the first occurrence of a marker.
    /// </summary>
    public static class StrTools
    {
        /// <summary>
        /// Return the text that preceded the first instance of a given item
        /// </summary>
        /// <param name="Text">Text to be returned from</param>
        /// <param name="Item">Item used as the marker for the end of the text to be returned</param>
        /// <param name="ReturnAllIfItemNotFound">If the item isn't found, return all the text</param>
        /// <returns>Text that preceded the first instance of the item</returns>
        public static string TextBeforeItem(string Text, string Item, bool ReturnAllIfItemNotFound = false)
        {
            // Ordinal, so the marker is found exactly as written, whatever the culture.
            int I = Text.IndexOf(Item, StringComparison.Ordinal);
            if (I < 0)
            {
                if (ReturnAllIfItemNotFound)
                {
                    return Text;
                }
                else
                {
                    return string.Empty;
                }
            }

            // Text before the first marker, so "a=b=c" with "=" gives "a".
            return Left(Text, I);
        }

        /// <summary>
        /// Return the text after the first instance of an item
        /// </summary>
        /// <param name="Text">Text to be taken from</param>
        /// <param name="Item">Item used as the marker for the beginning of the text to be taken</param>
        /// <param name="ReturnAllIfItemNotFound">Return all the text if the item isn't found</param>
        /// <returns>Text that follows the first instance of the item</returns>
        public static string TextAfterItem(string Text, string Item, bool ReturnAllIfItemNotFound = false)
        {
            int I = Text.IndexOf(Item, StringComparison.Ordinal);
            if (I < 0)
            {
                if (ReturnAllIfItemNotFound)
                {
                    return Text;
                }
                else
                {
                    return string.Empty;
                }
            }

            // Skips past the marker, so "a=b=c" with "=" gives "b=c".
            I += Item.Length;

            return Text.Substring(I, Text.Length - I);
        }

        public static string Left(string Text, int Count)
        {
            // A Count past the end returns the whole text; a negative Count still throws.
            if (Count > Text.Length)
            {
                Count = Text.Length;
            }

            return Text.Substring(0, Count);
        }
    }
}
