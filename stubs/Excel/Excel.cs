// Stand-in for Microsoft Excel's interop assembly (not Microsoft's code): no Excel process is
// started; workbooks are read through ClosedXML. Only the members the add-in calls are here.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFindLookIn { xlValues = -4163 }
    public enum XlLookAt { xlWhole = 1 }
    public enum XlSearchOrder { xlByRows = 1 }
    public enum XlSearchDirection { xlNext = 1 }
    public enum XlReferenceStyle { xlR1C1 = -4150 }

    /// <summary>As in the interop assembly, Application is an interface and ApplicationClass implements it.</summary>
    public interface Application
    {
        Workbooks Workbooks { get; }
        bool Visible { get; set; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>Only kept; there is no window.</summary>
        public bool Visible { get; set; }

        public void Quit() { }
    }

    public class Workbooks
    {
        internal Workbooks() { }

        /// <summary>Reads the file (.xlsx, .xlsm) with ClosedXML; the other arguments are ignored.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            return new Workbook(new XLWorkbook(Filename));
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook book;
        internal Workbook(XLWorkbook book) { this.book = book; }

        /// <summary>Sheets["name"]: the sheet of that name, as an object for the caller to cast.</summary>
        public Sheets Sheets => new Sheets(book);

        /// <summary>Releases the workbook; nothing can be changed through the stand-in, so nothing is saved.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null) => book.Dispose();
    }

    public class Sheets
    {
        private readonly XLWorkbook book;
        internal Sheets(XLWorkbook book) { this.book = book; }
        public object this[object Index] => new Worksheet(book.Worksheet((string)Index));
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
            Range = new RangeIndexer(this);
        }

        internal IXLWorksheet Sheet { get; }

        /// <summary>Every cell of the sheet; Cells[row, column] is 1-based.</summary>
        public Range Cells => new Range(Sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber);

        /// <summary>Range[cell1, cell2], an indexed property in Excel; the same as get_Range.</summary>
        public RangeIndexer Range { get; }

        /// <summary>The block from one cell to the other.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            var first = (Range)Cell1;
            var last = (Range)Cell2;
            return new Range(Sheet, first.FirstRow, first.FirstColumn, last.FirstRow, last.FirstColumn);
        }

        public class RangeIndexer
        {
            private readonly Worksheet sheet;
            internal RangeIndexer(Worksheet sheet) { this.sheet = sheet; }
            public Range this[object Cell1, object Cell2] => sheet.get_Range(Cell1, Cell2);
        }
    }

    public class Range
    {
        internal Range(IXLWorksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            Sheet = sheet; FirstRow = firstRow; FirstColumn = firstColumn; LastRow = lastRow; LastColumn = lastColumn;
        }

        internal IXLWorksheet Sheet { get; }
        internal int FirstRow { get; }
        internal int FirstColumn { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }

        /// <summary>The cell at a 1-based row and column from this range's top-left cell; an object, as Excel gives it.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = FirstRow + Convert.ToInt32(RowIndex) - 1;
                int column = FirstColumn + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, row, column, row, column);
            }
        }

        public object Value => get_Value();

        /// <summary>The top-left cell's value: null when blank, double for a number, string for text, bool.</summary>
        public object get_Value(object RangeValueDataType = null)
        {
            XLCellValue value = Sheet.Cell(FirstRow, FirstColumn).Value;
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.Text: return value.GetText();
                default: return value.ToString();
            }
        }

        /// <summary>
        /// The first cell, row by row, whose displayed value is the whole of What in any case, or
        /// null. The add-in always searches that way, so the other arguments are not read.
        /// </summary>
        public Range Find(object What, object After, object LookIn, object LookAt, object SearchOrder,
            XlSearchDirection SearchDirection, object MatchCase, object MatchByte = null, object SearchFormat = null)
        {
            string what = Convert.ToString(What, CultureInfo.CurrentCulture);
            IXLCell cell = Sheet.Range(FirstRow, FirstColumn, LastRow, LastColumn).CellsUsed()
                .FirstOrDefault(c => string.Equals(c.GetFormattedString(), what, StringComparison.CurrentCultureIgnoreCase));
            return cell == null ? null : new Range(Sheet, cell.Address.RowNumber, cell.Address.ColumnNumber, cell.Address.RowNumber, cell.Address.ColumnNumber);
        }

        /// <summary>The relative R1C1 address from RelativeTo's top-left cell, as Excel writes it: "RC", "RC[8]", "R[1]C[-2]".</summary>
        public string get_AddressLocal(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            if (Convert.ToBoolean(RowAbsolute) || Convert.ToBoolean(ColumnAbsolute))
                throw new NotSupportedException("The Excel stand-in writes relative R1C1 addresses only.");
            var origin = (Range)RelativeTo;
            return "R" + Offset(FirstRow - origin.FirstRow) + "C" + Offset(FirstColumn - origin.FirstColumn);
        }

        private static string Offset(int offset) => offset == 0 ? "" : "[" + offset.ToString(CultureInfo.InvariantCulture) + "]";
    }
}
