// Stand-in for the LINQtoCSV package, which the NuGet registry here does not serve:
// only CsvFileDescription and CsvContext.Write, as MainWindow.SaveToCsv calls them.
// It hands on to CsvHelper.
using CsvHelper;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LINQtoCSV
{
    /// <summary>
    /// The callers only create it; it carries no options.
    /// </summary>
    public class CsvFileDescription
    {
    }

    public class CsvContext
    {
        /// <summary>
        /// Writes a CSV file with a header row of the property names and one row per item.
        /// </summary>
        public void Write<T>(IEnumerable<T> values, string fileName, CsvFileDescription fileDescription)
        {
            using (var writer = new StreamWriter(fileName))
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
            {
                csv.WriteRecords(values);
            }
        }
    }
}
