/*
 * Holds a named item's data as a DataTable and converts it to and from a plain column-and-row form
 * that XmlSerializer can handle. Every read of Data builds a fresh SerializableDataTable from
 * FeatureData. Assigning Data replaces FeatureData with a new DataTable named after ItemName, so
 * ItemName should be set first. The smaller classes store column names, type names and row value
 * arrays, each with a copy constructor.
 */
namespace FeatureGenerics.DataHandler
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Serialization;

    public class FeatureItemData
    {
        public FeatureItemData()
        {
        }

        public FeatureItemData(FeatureItemData featureItemData)
        {
            this.ItemName = featureItemData.ItemName;
            // ItemName is copied first because the Data setter names the new table from it.
            // Reading the source's Data yields a fresh snapshot, which is copied again and rebuilt
            // into a separate DataTable. When the source has no table, FeatureData stays null.
            if (featureItemData.FeatureData != null)
            {
                this.Data = new SerializableDataTable(featureItemData.Data);
            }
        }

        public string ItemName { get; set; }

        public SerializableDataTable Data
        {
            get => this.BuildSerializableDataTable();
            set => this.FeatureData = this.BuildDataTable(value);
        }

        [XmlIgnore]
        public DataTable FeatureData { get; set; }

        private SerializableDataTable BuildSerializableDataTable()
        {
            if (this.FeatureData == null)
            {
                return null;
            }

            var dataTable = new SerializableDataTable();

            dataTable.Columns = new List<SerializeDataColumn>();

            foreach (DataColumn column in this.FeatureData.Columns)
            {
                // DataType.ToString() gives the full type name, e.g. "System.Int32", which
                // BuildDataTable later resolves again.
                var col = new SerializeDataColumn
                              {
                                  Name = column.ColumnName, Type = column.DataType.ToString()
                              };
                dataTable.Columns.Add(col);
            }

            foreach (DataRow row in this.FeatureData.Rows)
            {
                // ItemArray holds DBNull.Value for empty cells; that is not null, so the filter
                // keeps such cells.
                var newRow = new SerializeDataRow
                                 {
                                     Values = row.ItemArray.Where(x => x != null).ToArray()
                                 };
                dataTable.Rows.Add(newRow);
            }

            return dataTable;
        }

        private DataTable BuildDataTable(SerializableDataTable dataTable)
        {
            var newTable = new DataTable(this.ItemName);

            foreach (var sdataColumn in dataTable.Columns)
            {
                var column = new DataColumn(sdataColumn.Name);
                // Without an assembly qualifier, Type.GetType resolves only core library types and
                // types from the calling assembly; for any other name it returns null.
                column.DataType = Type.GetType(sdataColumn.Type);
                newTable.Columns.Add(column);
            }

            foreach (var row in dataTable.Rows)
            {
                // Values are matched to columns by position, in the order the columns were added
                // above.
                newTable.Rows.Add(row.Values);
            }

            return newTable;
        }
    }

    public class SerializableDataTable
    {
        public SerializableDataTable()
        {
            this.Columns = new List<SerializeDataColumn>();
            this.Rows = new List<SerializeDataRow>();
        }

        public SerializableDataTable(SerializableDataTable serializableDataTable)
            : this()
        {
            // Each column and row is copied, so neither list shares entries with the source.
            this.Columns.AddRange(serializableDataTable.Columns.Select(c => new SerializeDataColumn(c)));
            this.Rows.AddRange(serializableDataTable.Rows.Select(r => new SerializeDataRow(r)));
        }

        public List<SerializeDataColumn> Columns { get; set; }

        public List<SerializeDataRow> Rows { get; set; }
    }

    public class SerializeDataColumn
    {
        public SerializeDataColumn()
        {
        }

        public SerializeDataColumn(SerializeDataColumn serializeDataColumn)
        {
            this.Name = serializeDataColumn.Name;
            this.Type = serializeDataColumn.Type;
        }

        public string Name { get; set; }

        public string Type { get; set; }
    }

    public class SerializeDataRow
    {
        public SerializeDataRow()
        {
        }

        public SerializeDataRow(SerializeDataRow serializeDataRow)
        {
            // The array is new, but the value objects inside it are shared with the source row.
            this.Values = new object[serializeDataRow.Values.Length];
            serializeDataRow.Values.CopyTo(this.Values, 0);
        }

        public object[] Values { get; set; }
    }
}
