using System;

namespace GameFramework.Excel
{
    /// <summary>
    /// Index of a row class's header row in its sheet (0 = first row); data rows follow it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public int HeaderRow { get; }

        public TableAttribute(int headerRow)
        {
            HeaderRow = headerRow;
        }
    }

    /// <summary>
    /// Index of the cell that fills the field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnAttribute : Attribute
    {
        public int Index { get; }

        public ColumnAttribute(int index)
        {
            Index = index;
        }
    }
}
