// Stand-in for FlexFramework's Excel reader (FlexFramework.Excel): an .xlsx workbook read through ExcelDataReader.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class WorkBook : IEnumerable<WorkSheet>
    {
        static WorkBook()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        readonly List<WorkSheet> _sheets = new List<WorkSheet>();

        public WorkBook(byte[] bytes)
        {
            using var reader = ExcelReaderFactory.CreateReader(new MemoryStream(bytes));
            do
            {
                var sheet = new WorkSheet { Name = reader.Name };
                while (reader.Read())
                {
                    var row = new Row();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row.Cells.Add(new Cell { Value = reader.GetValue(i) });
                    sheet.Rows.Add(row);
                }
                _sheets.Add(sheet);
            }
            while (reader.NextResult());
        }

        public WorkSheet this[string name] => _sheets.Find(s => s.Name == name);

        public IEnumerator<WorkSheet> GetEnumerator() => _sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WorkSheet : IEnumerable<Row>
    {
        public string Name;
        public List<Row> Rows = new List<Row>();

        public IEnumerator<Row> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Row : IEnumerable<Cell>
    {
        public List<Cell> Cells = new List<Cell>();

        public Cell this[int index] => index >= 0 && index < Cells.Count ? Cells[index] : new Cell();
        public int Count => Cells.Count;

        public IEnumerator<Cell> GetEnumerator() => Cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Cell
    {
        public object Value;

        public string Text => Value == null ? "" : System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
}
