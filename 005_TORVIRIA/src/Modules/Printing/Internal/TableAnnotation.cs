/*
 * Holds the text and cell style for the left, centered and right parts of a table annotation, as
 * plain settable properties with no logic of their own.
 */
namespace TORVIRIA.Modules.Printing.Internal {
    public class TableAnnotation {
        /// <summary>
        /// Left rundere displayname
        /// default: tbDisplayName ( { 0 } ) 0-Based
        /// </summary>
        public TableAnnotationText   LeftContent     {get;        set;}
        public TableAnnotationText   CenteredContent {get;        set;}
        public TableAnnotationText   RightContent    {get;        set;}

        /// <summary>
        /// Each style goes with the content property of the same position by name only; nothing
        /// here links or checks the two.
        /// </summary>
        public TableCellStyle   LeftStyle     { get; set; }
        public TableCellStyle   CenteredStyle { get; set; }
        public TableCellStyle   RightStyle    { get; set; }
    }
}
