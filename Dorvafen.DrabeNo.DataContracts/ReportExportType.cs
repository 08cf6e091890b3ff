/*
 * Report export formats; Excel is the default 0 and PDF is 1.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    public enum ReportExportType
    {
        Excel,
        PDF
    }
}
