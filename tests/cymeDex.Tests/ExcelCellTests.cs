/*
 * Checks the add-in's cell readers against real workbooks. Each test lays out rows with ClosedXML,
 * saves them to a temp .xlsx unique to the test instance, reopens that file through Excel interop
 * and calls the helpers cell by cell. Sheet keeps the opened workbook in a field so Dispose can
 * close it without saving and then delete the file. The flooring and lighting tests fill a
 * dictionary across successive row calls, so later rows can add to or overwrite what earlier rows
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;
using Microsoft.Office.Interop.Excel;
using utilities;
using Xunit;

namespace cymeDex.Tests
{
    /// <summary>
    /// The add-in's cell helpers on workbooks written here with ClosedXML and read back through
    /// the Excel replacement. Rows are 1-based; a null leaves the cell blank. The quantity is
    /// column 7, the type column 3, the room column 5.
    /// </summary>
    public class ExcelCellTests : IDisposable
    {
        /// <summary>
        /// Column passed to the flooring and lighting helpers; it matches index 6 of the array Row
        /// builds, which lands in sheet column 7.
        /// </summary>
        const int Qty = 7;
        /// <summary>
        /// The Guid keeps the file unique, so tests never share or overwrite one another's
        /// workbook.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), "excel-cells-" + Guid.NewGuid() + ".xlsx");
        /// <summary>
        /// Stays null until Sheet runs, which is why Dispose closes it with the null-conditional
        /// call.
        /// </summary>
        Workbook workbook;

        public void Dispose()
        {
            // Closed without saving before the delete, so the file is no longer open when it is
            // removed.
            workbook?.Close(false);
            File.Delete(path);
        }

        /// <summary>
        /// Array row r becomes sheet row r + 1 and element c becomes column c + 1. Null elements
        /// are skipped, so those cells stay blank.
        /// </summary>
        Worksheet Sheet(params object[][] rows)
        {
            using (var book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Index");
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        if (rows[r][c] != null)
                            sheet.Cell(r + 1, c + 1).Value = rows[r][c] is string s ? (XLCellValue)s : Convert.ToDouble(rows[r][c]);
                // The ClosedXML book is saved and disposed before interop opens the same path.
                book.SaveAs(path);
            }
            workbook = new ApplicationClass().Workbooks.Open(path);
            return (Worksheet)workbook.Sheets["Index"];
        }

        // One row: type (column 3), room (column 5), quantity (column 7).
        static object[] Row(object type, object room, object qty) => new[] { null, null, type, null, room, null, qty };

        [Fact]
        public void GetStringAtCell_BlankIsEmpty_NumberAndTextAsWritten()
        {
            // A1 is blank, B1 holds the number 2 and C1 holds the text Kitchen.
            Worksheet sheet = Sheet(new object[] { null, 2, "Kitchen" });
            // Both helper classes take (row, column, sheet), so the same expectations are run
            // against each of them.
            Func<int, int, Worksheet, string>[] helpers =
                { new quariTorUtilitiesS().getStringAtCell, new quariTorUtilitiesG().getStringAtCell };
            foreach (var get in helpers)
            {
                Assert.Equal("", get(1, 1, sheet));
                // The number stored as 2.0 is expected back as "2", with no decimal part.
                Assert.Equal("2", get(1, 2, sheet));
                Assert.Equal("Kitchen", get(1, 3, sheet));
            }
        }

        [Fact]
        public void GetFlooringAtCell_TakesMarkedRowsWithListedTypes_LaterRowWins()
        {
            Worksheet sheet = Sheet(
                Row("Type", "Room", "Qty"),
                Row("LVT", "Kitchen", "y"),
                Row("Carp", "Bed 1", "Y"),
                Row("Tile", "Bath", "n"),        // not marked
                Row("lvt", "Hall", "y"),         // keyword case matters
                Row("Marble", "Den", "y"),       // not a keyword
                Row("Vinyl Sheet", "Kitchen", "y"));
            var flooring = new Dictionary<string, string>();
            var g = new quariTorUtilitiesG();
            // The header row is included, and it is not taken because its quantity cell holds
            // "Qty" rather than a mark.
            for (int row = 1; row <= 7; row++)
                g.getFlooringAtCell(row, Qty, sheet, flooring);

            // Row 2 maps Kitchen to LVT, and row 3 maps Bed 1 to Carp because uppercase Y also
            // counts. Rows 4 to 6 are rejected. Row 7 then replaces Kitchen's LVT with Vinyl
            // Sheet.
            Assert.Equal(new Dictionary<string, string> { ["Kitchen"] = "Vinyl Sheet", ["Bed 1"] = "Carp" }, flooring);
        }

        [Fact]
        public void GetLightingAtCell_GroupsRowsByRoom_WarnsOnBadRows()
        {
            Worksheet sheet = Sheet(
                Row("Type", "Room", "Qty"),
                Row("CL100-Floor", "Kitchen", 2),
                Row("PD200-Floor", "Kitchen", 1),
                Row("WS300-Floor", "Bath #01", 3), // room loses its last 3 characters
                Row(null, "Hall", 0),              // no lighting wanted: silent
                Row("CL100-Floor", "Den", "two"),
                Row("CL100-Floor", "Porch", null), // blank quantity: silent
                Row(null, "Office", 1));
            // Maps each room to (quantity, type) pairs in row order. Quantities stay strings.
            var lighting = new Dictionary<string, List<Tuple<string, string>>>();
            var g = new quariTorUtilitiesG();
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Warnings go to the console, so output is captured here and restored in finally even
            // if a helper throws.
            Console.SetOut(output);
            try
            {
                // Starts at row 2, so the header is never read as data.
                for (int row = 2; row <= 8; row++)
                    g.getLightingAtCell(row, Qty, sheet, lighting);
            }
            finally
            {
                Console.SetOut(console);
            }

            // Kitchen gathers rows 2 and 3. "Bath #01" loses its last three characters and becomes
            // "Bath ". The type keeps only the text before the hyphen, so CL100-Floor becomes
            // CL100.
            Assert.Equal(new[] { "Kitchen", "Bath " }, lighting.Keys);
            Assert.Equal(new[] { Tuple.Create("2", "CL100"), Tuple.Create("1", "PD200") }, lighting["Kitchen"]);
            Assert.Equal(new[] { Tuple.Create("3", "WS300") }, lighting["Bath "]);
            // Only Den (non-numeric quantity) and Office (quantity without a type) warn. The
            // second message has a bare \n inside it, followed by the line end.
            Assert.Equal(
                "TB-Warning: QTY cell at row[6] for \"Den\" has to be a numeric value!" + Environment.NewLine +
                "TB-Warning: There is no light type selected for this room: \"Office\"\nat row[8] and column[3]" + Environment.NewLine,
                output.ToString());
        }
    }
}
