// Stand-in for the maker's data layer (BelneLia.ATUDataManager): the typed DataSet of the profile
// tables that the editor reads.
using System.Data;

namespace BelneLia.ATUDataManager
{
    public class ProfileData : DataSet
    {
        public ProfileData() : base("ProfileData")
        {
            Tables.Add(tblEquipmentProperties = new tblEquipmentPropertiesDataTable());
            Tables.Add(tblDemandVarMap = new tblDemandVarMapDataTable());
        }

        public tblEquipmentPropertiesDataTable tblEquipmentProperties { get; private set; }
        public tblDemandVarMapDataTable tblDemandVarMap { get; private set; }

        public class tblEquipmentPropertiesDataTable : TypedTable<tblEquipmentPropertiesRow>
        {
            public tblEquipmentPropertiesDataTable() : base("tblEquipmentProperties")
            {
                Key("ID");
                Column("UnitsId", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblEquipmentPropertiesRow(builder);
            }
        }

        public class tblEquipmentPropertiesRow : DataRow
        {
            internal tblEquipmentPropertiesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int UnitsId { get { return (int)this["UnitsId"]; } set { this["UnitsId"] = value; } }
        }

        public class tblDemandVarMapDataTable : TypedTable<tblDemandVarMapRow>
        {
            public tblDemandVarMapDataTable() : base("tblDemandVarMap")
            {
                Key("ID", typeof(int));
                Column("DemandProfileId");
                Column("EquipmentPropId");
                Column("SortOrder", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new tblDemandVarMapRow(builder);
            }
        }

        public class tblDemandVarMapRow : DataRow
        {
            internal tblDemandVarMapRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
