/*
 * Holds up to three cells for one row; BlankLine fills only Col1 with a single space and leaves
 * Col2 and Col3 null.
 */
namespace Quamero.SkiaUI.Reporting
{
    public class FormattedRow
    {
        public static FormattedRow BlankLine()
        {
            return new FormattedRow { Col1 = new SkCell(" ") };
        }

        public FormattedRow()
        {
        }

        public SkCell Col1 { get; set; }

        public SkCell Col2 { get; set; }

        public SkCell Col3 { get; set; }
    }
}
