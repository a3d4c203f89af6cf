// Stand-in for Microsoft Excel's interop assembly (not Microsoft's code): no Excel process is
// started, workbooks are read through ClosedXML. Only the members the add-in calls are here.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Excel's application object. As in the real interop assembly this is an interface and
    /// ApplicationClass is the class that implements it.
    /// </summary>
    public interface Application
    {
        Workbooks Workbooks { get; }
        bool Visible { get; set; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            Workbooks = new Workbooks();
        }

        public Workbooks Workbooks { get; }

        /// <summary>Only kept; there is no window to show or hide.</summary>
        public bool Visible { get; set; }

        /// <summary>Closes every workbook still open, without saving.</summary>
        public void Quit()
        {
            Workbooks.CloseAll();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        internal Workbooks() { }

        /// <summary>
        /// Reads the file with ClosedXML, so only the Open XML formats (.xlsx, .xlsm) open. The
        /// optional arguments are accepted for the call's shape and otherwise ignored: the file
        /// is only read, never written back.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            Workbook workbook = new Workbook(this, new XLWorkbook(Filename));
            open.Add(workbook);
            return workbook;
        }

        internal void Closed(Workbook workbook)
        {
            open.Remove(workbook);
        }

        internal void CloseAll()
        {
            foreach (Workbook workbook in open.ToArray())
            {
                workbook.Close(false);
            }
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        private XLWorkbook book;

        internal Workbook(Workbooks owner, XLWorkbook book)
        {
            this.owner = owner;
            this.book = book;
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; }

        /// <summary>
        /// Releases the workbook. Nothing is ever saved, since nothing in it can be changed through
        /// this stand-in, so the arguments are ignored.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (book == null)
            {
                return;
            }
            book.Dispose();
            book = null;
            owner.Closed(this);
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        /// <summary>
        /// A sheet by name (not case-sensitive, as in Excel) or by 1-based position. The result is
        /// an object, as Excel gives it, for the caller to cast to Worksheet.
        /// </summary>
        public object this[object Index]
        {
            get
            {
                if (Index is string name)
                {
                    if (book.Worksheets.TryGetWorksheet(name, out IXLWorksheet named))
                    {
                        return new Worksheet(named);
                    }
                    throw new ArgumentException("The workbook has no sheet named \"" + name + "\".", nameof(Index));
                }

                int position = Convert.ToInt32(Index);
                if (position < 1 || position > book.Worksheets.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(Index), position, "The workbook has " + book.Worksheets.Count + " sheet(s).");
                }
                return new Worksheet(book.Worksheet(position));
            }
        }
    }
}
