/*
 * Lists Outlook's category colour codes as an embedded interop enum. The TypeIdentifier scope and
 * name let the runtime treat it as equivalent to the same enum from the Outlook type library.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlCategoryColor")]
    public enum OlCategoryColor
    {
        /// <summary>
        /// Members are in alphabetical order, not by value, and together they fill 0 to 25 with no
        /// gaps. The dark shades 16 to 25 follow the base colours 1 to 10 in the same order, for
        /// example Red 1 and DarkRed 16.
        /// </summary>
        olCategoryColorBlack = 15,
        olCategoryColorBlue = 8,
        olCategoryColorDarkBlue = 0x17,
        olCategoryColorDarkGray = 14,
        olCategoryColorDarkGreen = 20,
        olCategoryColorDarkMaroon = 0x19,
        olCategoryColorDarkOlive = 0x16,
        olCategoryColorDarkOrange = 0x11,
        olCategoryColorDarkPeach = 0x12,
        olCategoryColorDarkPurple = 0x18,
        olCategoryColorDarkRed = 0x10,
        olCategoryColorDarkSteel = 12,
        olCategoryColorDarkTeal = 0x15,
        olCategoryColorDarkYellow = 0x13,
        olCategoryColorGray = 13,
        olCategoryColorGreen = 5,
        olCategoryColorMaroon = 10,
        /// <summary>
        /// None is 0, so a default-initialised value means no colour.
        /// </summary>
        olCategoryColorNone = 0,
        olCategoryColorOlive = 7,
        olCategoryColorOrange = 2,
        olCategoryColorPeach = 3,
        olCategoryColorPurple = 9,
        olCategoryColorRed = 1,
        olCategoryColorSteel = 11,
        olCategoryColorTeal = 6,
        olCategoryColorYellow = 4
    }
}
