// Stand-in for Microsoft Excel's interop assembly (not Microsoft's code): the enumerations the
// add-in passes, with Excel's own values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlFindLookIn
    {
        xlFormulas = -4123,
        xlComments = -4144,
        xlValues = -4163,
    }

    public enum XlLookAt
    {
        xlWhole = 1,
        xlPart = 2,
    }

    public enum XlSearchOrder
    {
        xlByRows = 1,
        xlByColumns = 2,
    }

    public enum XlSearchDirection
    {
        xlNext = 1,
        xlPrevious = 2,
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150,
    }
}
