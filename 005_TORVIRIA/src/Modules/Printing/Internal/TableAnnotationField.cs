/*
 * Names the field kinds a table annotation can refer to: date and time values, page numbers and
 * the table title.
 */
using System;

namespace TORVIRIA.Modules.Printing.Internal
{
    public enum TableAnnotationField
    {
        Date,
        Time,
        DateTime,
        PageCount,
        CurrentPage,
        TableTitle
    }
}
