// Stand-in for Microsoft Excel's interop assembly (not Microsoft's code): a worksheet of a
// workbook read through ClosedXML.
using System;
using System.Reflection;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
            Range = new RangeIndexer(this);
        }

        internal IXLWorksheet Sheet { get; }

        /// <summary>Every cell of the sheet; index it 1-based as Cells[row, column].</summary>
        public Range Cells => new Range(Sheet, 1, 1, MaxRows, MaxColumns);

        /// <summary>
        /// Lets callers write Range[cell1, cell2] as they do against Excel, where Range is an
        /// indexed property. Same as get_Range.
        /// </summary>
        public RangeIndexer Range { get; }

        /// <summary>
        /// The smallest block holding both arguments. Each is a Range of this sheet or an address
        /// string such as "A1" or "B2:D4"; Cell2 may be left out.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range first = Resolve(Cell1);
            if (Cell2 == null || Cell2 is Missing)
            {
                return first;
            }
            Range second = Resolve(Cell2);
            return new Range(Sheet,
                Math.Min(first.FirstRow, second.FirstRow), Math.Min(first.FirstColumn, second.FirstColumn),
                Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
        }

        private Range Resolve(object cell)
        {
            if (cell is Range range)
            {
                if (range.Sheet != Sheet)
                {
                    throw new ArgumentException("The range belongs to another sheet.");
                }
                return range;
            }
            if (cell is string address)
            {
                IXLRangeAddress block = Sheet.Range(address).RangeAddress;
                return new Range(Sheet, block.FirstAddress.RowNumber, block.FirstAddress.ColumnNumber,
                    block.LastAddress.RowNumber, block.LastAddress.ColumnNumber);
            }
            throw new ArgumentException("A cell must be given as a Range or an address string.");
        }

        public sealed class RangeIndexer
        {
            private readonly Worksheet sheet;

            internal RangeIndexer(Worksheet sheet)
            {
                this.sheet = sheet;
            }

            public Range this[object Cell1, object Cell2 = null] => sheet.get_Range(Cell1, Cell2);
        }
    }
}
