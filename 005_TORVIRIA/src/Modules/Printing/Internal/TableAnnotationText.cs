/*
 * Holds a sequence of text parts and renders them into one line, such as a page header or footer.
 * Strings are copied as they are. TableAnnotationField values are replaced by the page number,
 * page count, title, or a date or time in German format. Parts of any other type add nothing.
 */
using System;
using System.Globalization;

namespace TORVIRIA.Modules.Printing.Internal
{
    public class TableAnnotationText
    {
        public TableAnnotationText(params object[] _TextParts)
        {
            TextParts = _TextParts;
        }

        public object[] TextParts { get; internal set; }
        /// <summary>
        /// Fügt die angegebenen Seiteninformationen ein und formatiert den Text. Null für den Parameter Date bedeutet die aktuelle Zeit.
        /// </summary>
        public string RenderString(long CurrentPage, long PageCount, string TableTitle, DateTime? Date = null)
        {
            string result = string.Empty;

            // Filled once, so every date and time field in one call shows the same instant.
            if (Date == null) { Date = DateTime.Now; }
            // For example, the parts "Seite ", CurrentPage, " von ", PageCount with page 2 of 5
            // render "Seite 2 von 5".
            foreach (object objpart in TextParts)
            {
                if (objpart is string)
                {
                    result += objpart as string;
                }
                if (objpart is TableAnnotationField)
                {
                    switch ((TableAnnotationField)objpart)
                    {
                        case TableAnnotationField.CurrentPage:
                            result += CurrentPage.ToString();
                            break;
                        case TableAnnotationField.PageCount:
                            result += PageCount.ToString();
                            break;
                        case TableAnnotationField.TableTitle:
                            result += TableTitle;
                            break;
                        case TableAnnotationField.DateTime:
                            // "s" is the sortable year-month-day T hour:minute:second pattern. "d"
                            // and "t" with de-DE give day.month.year with dots and hours:minutes.
                            result += Date.Value.ToString("s", new CultureInfo("de-DE"));
                            break;
                        case TableAnnotationField.Date:
                            result += Date.Value.ToString("d", new CultureInfo("de-DE"));
                            break;
                        case TableAnnotationField.Time:
                            result += Date.Value.ToString("t", new CultureInfo("de-DE"));
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }
    }
}
