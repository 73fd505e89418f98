/*
 * Loads a manager subclass's tables either from an .xlsx workbook or from JSON. The binary path
 * wraps the bytes in a WorkBook and passes it to ImportExcelDatas. The JSON path deserializes a
 * fresh object of the runtime subclass and passes it to CloneDataInfos. Both public paths then
 * call OnLoad, so it sees filled tables. LoadExcelSheet is the reflection helper that turns one
 * sheet's rows into row objects for ImportExcelDatas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using FlexFramework.Excel;
using GameFramework.Excel;
using Newtonsoft.Json;
using Zensator;

namespace GameFramework.DataInfo
{
    /// <summary>
    /// Base of the game's table manager: loads the tables from the data workbook or from JSON.
    /// </summary>
    [Serializable]
    public abstract class JDataInfoManager
    {
        /// <summary>
        /// One static slot shared by every subclass; FmDataInfoManager creates it and reads it back
        /// through its Instance property.
        /// </summary>
        protected static JDataInfoManager _instance;

        /// <summary>
        /// The base holds no tables, so subclasses override this to reset their own.
        /// </summary>
        public virtual void Clear()
        {
        }

        public abstract void ImportExcelDatas(WorkBook workBook);

        public abstract void OnLoad();

        public abstract void CloneDataInfos(JDataInfoManager src);

        /// <summary>
        /// The bytes are the data workbook (.xlsx).
        /// </summary>
        public void ReadAllBinaryDataInfos(byte[] bytes)
        {
            ImportExcelDatas(new WorkBook(bytes));
            // Runs only after the import has filled the tables.
            OnLoad();
        }

        public void ReadAllJsonText(string json)
        {
            // Needed because subclasses such as FmDataInfoManager have only a protected
            // constructor.
            var settings = new JsonSerializerSettings { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor };
            // GetType() gives the runtime subclass, so the JSON fills that subclass's fields
            // before CloneDataInfos takes them over.
            CloneDataInfos((JDataInfoManager)JsonConvert.DeserializeObject(json, GetType(), settings));
            OnLoad();
        }

        /// <summary>
        /// One T per non-blank row after T's [Table] header row; each [Column(i)] field (inherited
        /// ones too) is set from cell i, and an empty cell leaves the field's default.
        /// </summary>
        protected static List<T> LoadExcelSheet<T>(WorkBook workBook, string sheet) where T : new()
        {
            var datas = new List<T>();
            WorkSheet workSheet = workBook[sheet];
            // A missing sheet is logged and yields an empty list rather than an exception.
            if (workSheet == null)
            {
                JLogger.WriteError("Excel sheet {0} not found", sheet);
                return datas;
            }

            // Without [Table] the header is row 0, so data starts at row 1.
            int headerRow = typeof(T).GetCustomAttribute<TableAttribute>(true)?.HeaderRow ?? 0;
            var columns = new List<(FieldInfo field, int index)>();
            // DeclaredOnly returns only each type's own fields, so this walks up the bases:
            // FmDataInfo_QuestTable yields Grade, EnglishWord and KoreaWord, then Key from
            // FmDataInfo.
            for (Type type = typeof(T); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var column = field.GetCustomAttribute<ColumnAttribute>();
                    if (column != null)
                        columns.Add((field, column.Index));
                }
            }

            for (int r = headerRow + 1; r < workSheet.Rows.Count; r++)
            {
                Row row = workSheet.Rows[r];
                // A row whose cells are all empty is skipped, not turned into a default T.
                if (row.Cells.All(c => c.Text.Length == 0))
                    continue;

                T data = new T();
                foreach (var (field, index) in columns)
                {
                    Cell cell = row[index];
                    if (cell.Text.Length == 0)
                        continue;
                    try
                    {
                        // Numbers arrive as double; string fields take the cell's invariant text.
                        object value = field.FieldType == typeof(string) ? cell.Text : Convert.ChangeType(cell.Value, field.FieldType, CultureInfo.InvariantCulture);
                        field.SetValue(data, value);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                        // r is 0-based, so r + 1 is the row number a spreadsheet shows.
                        throw new InvalidDataException($"Sheet {sheet}, row {r + 1}, column {index}: '{cell.Text}' is not a {field.FieldType.Name}", e);
                    }
                }
                datas.Add(data);
            }
            return datas;
        }
    }
}
