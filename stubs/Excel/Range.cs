// Stand-in for Microsoft Excel's interop assembly (not Microsoft's code): a block of cells of a
// sheet read through ClosedXML. Cells are read when asked for, never cached.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        internal Range(IXLWorksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            Sheet = sheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal IXLWorksheet Sheet { get; }
        internal int FirstRow { get; }
        internal int FirstColumn { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }

        private int RowCount => LastRow - FirstRow + 1;
        private int ColumnCount => LastColumn - FirstColumn + 1;

        /// <summary>
        /// The single cell at a 1-based row and column counted from this range's top-left cell (a
        /// column may also be given by its letters). Like Excel this gives an object, a Range.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = FirstRow + ToIndex(RowIndex, false) - 1;
                int column = FirstColumn + ToIndex(ColumnIndex, true) - 1;
                if (row < 1 || row > Worksheet.MaxRows || column < 1 || column > Worksheet.MaxColumns)
                {
                    throw new ArgumentOutOfRangeException(nameof(RowIndex), "Cell (" + row + ", " + column + ") is outside the sheet.");
                }
                return new Range(Sheet, row, column, row, column);
            }
        }

        public object Value => get_Value();

        /// <summary>
        /// For one cell: null when blank, double for a number, string for text, bool, DateTime for
        /// a date or time, and Excel's int error code (such as -2146826281 for #DIV/0!) for an
        /// error. For several cells: a 1-based object[rows, columns] of those values.
        /// </summary>
        public object get_Value(object RangeValueDataType = null)
        {
            if (RowCount == 1 && ColumnCount == 1)
            {
                return ToExcelValue(Sheet.Cell(FirstRow, FirstColumn).Value);
            }
            object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (int row = 1; row <= RowCount; row++)
            {
                for (int column = 1; column <= ColumnCount; column++)
                {
                    values[row, column] = ToExcelValue(Sheet.Cell(FirstRow + row - 1, FirstColumn + column - 1).Value);
                }
            }
            return values;
        }

        /// <summary>
        /// The first cell whose displayed text matches What, or null. As in Excel, * and ? are
        /// wildcards (~ escapes them), the search starts after the After cell (by default the
        /// top-left cell, which is so looked at last) and wraps around. Left out, LookIn is
        /// xlValues, LookAt xlPart, SearchOrder xlByRows and MatchCase false. Only xlValues is
        /// supported for LookIn; MatchByte and SearchFormat are ignored.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null,
            object SearchOrder = null, XlSearchDirection SearchDirection = XlSearchDirection.xlNext,
            object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            if (IsMissing(What))
            {
                throw new ArgumentNullException(nameof(What));
            }
            if (!IsMissing(LookIn) && (XlFindLookIn)Convert.ToInt32(LookIn) != XlFindLookIn.xlValues)
            {
                throw new NotSupportedException("Find looks only in values (xlValues).");
            }
            bool whole = !IsMissing(LookAt) && (XlLookAt)Convert.ToInt32(LookAt) == XlLookAt.xlWhole;
            bool byColumns = !IsMissing(SearchOrder) && (XlSearchOrder)Convert.ToInt32(SearchOrder) == XlSearchOrder.xlByColumns;
            Regex pattern = WildcardPattern(Convert.ToString(What, CultureInfo.CurrentCulture), whole, Flag(MatchCase, false));

            Range start = IsMissing(After) ? this : (Range)After;
            long count = (long)RowCount * ColumnCount;
            long startKey = OrderKey(start.FirstRow, start.FirstColumn, byColumns);
            bool forward = SearchDirection == XlSearchDirection.xlNext;

            Range found = null;
            long bestDistance = long.MaxValue;
            foreach (IXLCell cell in Sheet.Range(FirstRow, FirstColumn, LastRow, LastColumn).CellsUsed())
            {
                if (!pattern.IsMatch(cell.GetFormattedString()))
                {
                    continue;
                }
                int row = cell.Address.RowNumber;
                int column = cell.Address.ColumnNumber;
                long key = OrderKey(row, column, byColumns);
                long distance = (((forward ? key - startKey : startKey - key) % count) + count) % count;
                if (distance == 0)
                {
                    distance = count;
                }
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    found = new Range(Sheet, row, column, row, column);
                }
            }
            return found;
        }

        /// <summary>
        /// The range's address as Excel writes it: "$A$1" style, or with xlR1C1 "R3C8" when
        /// absolute and "RC", "RC[8]", "R[1]C[-2]" when relative to the top-left cell of
        /// RelativeTo. External references are not supported.
        /// </summary>
        public string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null,
            XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            bool rowAbsolute = Flag(RowAbsolute, true);
            bool columnAbsolute = Flag(ColumnAbsolute, true);
            if (Flag(External, false))
            {
                throw new NotSupportedException("External addresses are not supported.");
            }

            bool r1c1 = ReferenceStyle == XlReferenceStyle.xlR1C1;
            int originRow = 1;
            int originColumn = 1;
            if (r1c1 && (!rowAbsolute || !columnAbsolute))
            {
                if (!(RelativeTo is Range origin))
                {
                    throw new ArgumentException("A relative R1C1 address needs a RelativeTo cell.", nameof(RelativeTo));
                }
                originRow = origin.FirstRow;
                originColumn = origin.FirstColumn;
            }

            string first;
            string last;
            if (FirstColumn == 1 && LastColumn == Worksheet.MaxColumns)
            {
                // Whole rows, written as "$1:$3" or "R1:R3".
                first = r1c1 ? RowPart(FirstRow, rowAbsolute, originRow) : (rowAbsolute ? "$" : "") + FirstRow.ToString(CultureInfo.InvariantCulture);
                last = r1c1 ? RowPart(LastRow, rowAbsolute, originRow) : (rowAbsolute ? "$" : "") + LastRow.ToString(CultureInfo.InvariantCulture);
                return r1c1 && first == last ? first : first + ":" + last;
            }
            if (FirstRow == 1 && LastRow == Worksheet.MaxRows)
            {
                // Whole columns, written as "$A:$C" or "C1:C3".
                first = r1c1 ? ColumnPart(FirstColumn, columnAbsolute, originColumn) : (columnAbsolute ? "$" : "") + XLHelper.GetColumnLetterFromNumber(FirstColumn);
                last = r1c1 ? ColumnPart(LastColumn, columnAbsolute, originColumn) : (columnAbsolute ? "$" : "") + XLHelper.GetColumnLetterFromNumber(LastColumn);
                return r1c1 && first == last ? first : first + ":" + last;
            }

            first = r1c1
                ? RowPart(FirstRow, rowAbsolute, originRow) + ColumnPart(FirstColumn, columnAbsolute, originColumn)
                : A1Part(FirstRow, FirstColumn, rowAbsolute, columnAbsolute);
            if (RowCount == 1 && ColumnCount == 1)
            {
                return first;
            }
            last = r1c1
                ? RowPart(LastRow, rowAbsolute, originRow) + ColumnPart(LastColumn, columnAbsolute, originColumn)
                : A1Part(LastRow, LastColumn, rowAbsolute, columnAbsolute);
            return first + ":" + last;
        }

        internal static bool IsMissing(object value)
        {
            return value == null || value is Missing;
        }

        private static bool Flag(object value, bool whenMissing)
        {
            return IsMissing(value) ? whenMissing : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static int ToIndex(object value, bool column)
        {
            if (column && value is string letters && letters.Length > 0 && char.IsLetter(letters[0]))
            {
                return XLHelper.GetColumnNumberFromLetter(letters);
            }
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static object ToExcelValue(XLCellValue value)
        {
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.Text:
                    return value.GetText();
                case XLDataType.DateTime:
                    return value.GetDateTime();
                case XLDataType.TimeSpan:
                    return DateTime.FromOADate(value.GetUnifiedNumber());
                default:
                    return ErrorCode(value.GetError());
            }
        }

        // Excel hands a cell error to .NET as the int 0x800A0000 plus the error's CVErr number.
        private static int ErrorCode(XLError error)
        {
            int number;
            switch (error)
            {
                case XLError.NullValue: number = 2000; break;
                case XLError.DivisionByZero: number = 2007; break;
                case XLError.IncompatibleValue: number = 2015; break;
                case XLError.CellReference: number = 2023; break;
                case XLError.NameNotRecognized: number = 2029; break;
                case XLError.NumberInvalid: number = 2036; break;
                default: number = 2042; break;
            }
            return unchecked((int)0x800A0000) + number;
        }

        private long OrderKey(int row, int column, bool byColumns)
        {
            return byColumns
                ? (long)(column - FirstColumn) * RowCount + (row - FirstRow)
                : (long)(row - FirstRow) * ColumnCount + (column - FirstColumn);
        }

        private static Regex WildcardPattern(string what, bool whole, bool matchCase)
        {
            StringBuilder pattern = new StringBuilder();
            for (int i = 0; i < what.Length; i++)
            {
                char ch = what[i];
                if (ch == '~' && i + 1 < what.Length && "*?~".IndexOf(what[i + 1]) >= 0)
                {
                    i++;
                    pattern.Append(Regex.Escape(what[i].ToString()));
                }
                else if (ch == '*')
                {
                    pattern.Append(".*");
                }
                else if (ch == '?')
                {
                    pattern.Append('.');
                }
                else
                {
                    pattern.Append(Regex.Escape(ch.ToString()));
                }
            }
            string text = whole ? @"\A" + pattern + @"\z" : pattern.ToString();
            RegexOptions options = RegexOptions.Singleline | RegexOptions.CultureInvariant;
            if (!matchCase)
            {
                options |= RegexOptions.IgnoreCase;
            }
            return new Regex(text, options);
        }

        private static string A1Part(int row, int column, bool rowAbsolute, bool columnAbsolute)
        {
            return (columnAbsolute ? "$" : "") + XLHelper.GetColumnLetterFromNumber(column)
                + (rowAbsolute ? "$" : "") + row.ToString(CultureInfo.InvariantCulture);
        }

        private static string RowPart(int row, bool absolute, int originRow)
        {
            return "R" + Offset(row, absolute, originRow);
        }

        private static string ColumnPart(int column, bool absolute, int originColumn)
        {
            return "C" + Offset(column, absolute, originColumn);
        }

        private static string Offset(int index, bool absolute, int origin)
        {
            if (absolute)
            {
                return index.ToString(CultureInfo.InvariantCulture);
            }
            return index == origin ? "" : "[" + (index - origin).ToString(CultureInfo.InvariantCulture) + "]";
        }
    }
}
