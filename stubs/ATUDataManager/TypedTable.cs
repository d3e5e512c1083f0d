// Stand-in for the maker's data layer (BelneLia.ATUDataManager): the base of the typed tables
// in DemandData and ProfileData. Rows come back as the table's row type, from foreach and from
// Select alike.
using System;
using System.Collections;
using System.Data;

namespace BelneLia.ATUDataManager
{
    public abstract class TypedTable<TRow> : DataTable, IEnumerable where TRow : DataRow
    {
        protected TypedTable(string name) : base(name)
        {
        }

        /// <summary>The table's key, which SaveDemandData matches rows by.</summary>
        protected void Key(string name, Type type = null)
        {
            Column(name, type);
            PrimaryKey = new DataColumn[] { Columns[name] };
        }

        protected void Column(string name, Type type = null)
        {
            Columns.Add(name, type ?? typeof(string));
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        public IEnumerator GetEnumerator()
        {
            return Rows.GetEnumerator();
        }
    }
}
