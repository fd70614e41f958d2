// Stand-in for the ArrayToExcel package, which the NuGet registry here does not serve:
// only the ToExcel() extension that MainWindow.SaveToXLS calls. It hands on to MiniExcel.
using MiniExcelLibs;
using System.Collections.Generic;
using System.IO;

namespace ArrayToExcel
{
    public static class ExcelExtensions
    {
        /// <summary>
        /// Returns the bytes of an .xlsx workbook with a header row of the property names
        /// and one row per item.
        /// </summary>
        public static byte[] ToExcel<T>(this IEnumerable<T> items)
        {
            using (var stream = new MemoryStream())
            {
                stream.SaveAs(items);
                return stream.ToArray();
            }
        }
    }
}
